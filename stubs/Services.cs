// Stand-ins for the outside services the game calls: ads (UnityEngine.Advertisements), analytics
// (UnityEngine.Analytics), remote settings, and the native plugin's billing store and alert dialogs
// (VoxelBusters.NativePlugins) with the plugin's demo base classes. No service is reached: ads are
// always ready, analytics events go to the log, remote values come from the host, the store answers
// unpaid, and a dialog waits for the host to press one of its buttons (Host.Answer).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VoxelBusters.NativePlugins;
using VoxelBusters.NativePlugins.UI;

namespace UnityEngine
{
    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();

        public static event UpdatedEventHandler Updated;

        public static int GetInt(string key, int defaultValue) => Host.RemoteValues.TryGetValue(key, out var value) ? value : defaultValue;

        // The service sends its values: Updated is raised.
        public static void ForceUpdate() => Updated?.Invoke();

        internal static void Clear() => Updated = null;
    }
}

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static int shownCount { get; internal set; }
        public static bool isShowing { get; internal set; }

        public static bool IsReady() => true;

        // The ad shows until the player closes it (Host.CloseAd).
        public static void Show()
        {
            shownCount++;
            isShowing = true;
            Debug.Log("ad shown");
        }
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) =>
            Debug.Log($"analytics {customEventName}: " + string.Join(", ", eventData.Select(p => $"{p.Key}={p.Value}")));
    }
}

namespace VoxelBusters.NativePlugins
{
    public sealed class BillingProduct
    {
        public string ProductIdentifier { get; set; }
        public string LocalizedPrice { get; set; }
    }

    public enum eBillingTransactionState
    {
        PURCHASED,
        FAILED,
        RESTORED,
        REFUNDED
    }

    public enum eBillingTransactionVerificationState
    {
        NOT_CHECKED,
        SUCCESS,
        FAILED
    }

    public sealed class BillingTransaction
    {
        public string ProductIdentifier { get; set; }
        public eBillingTransactionState TransactionState { get; set; }
        public eBillingTransactionVerificationState VerificationState { get; set; }
        public override string ToString() => $"transaction {ProductIdentifier}: {TransactionState}, {VerificationState}";
    }

    // The store answers at once and unpaid: nothing is bought, owned or restored.
    public class Billing
    {
        public static event Action<BillingProduct[], string> DidFinishRequestForBillingProductsEvent;
        public static event Action<BillingTransaction> DidFinishProductPurchaseEvent;
        public static event Action<BillingTransaction[], string> DidFinishRestoringPurchasesEvent;

        public virtual void RequestForBillingProducts(BillingProduct[] products) => FinishProductsRequest(products, null);

        public virtual bool IsProductPurchased(string productIdentifier) => false;

        public virtual void BuyProduct(BillingProduct product) => FinishPurchase(new BillingTransaction
        {
            ProductIdentifier = product.ProductIdentifier,
            TransactionState = eBillingTransactionState.FAILED,
            VerificationState = eBillingTransactionVerificationState.NOT_CHECKED
        });

        public virtual void RestorePurchases() => FinishRestoringPurchases(new BillingTransaction[0], null);

        protected static void FinishProductsRequest(BillingProduct[] products, string error) =>
            DidFinishRequestForBillingProductsEvent?.Invoke(products, error);

        protected static void FinishPurchase(BillingTransaction transaction) => DidFinishProductPurchaseEvent?.Invoke(transaction);

        protected static void FinishRestoringPurchases(BillingTransaction[] transactions, string error) =>
            DidFinishRestoringPurchasesEvent?.Invoke(transactions, error);
    }

    public sealed class BillingSettings
    {
        public BillingProduct[] Products = new BillingProduct[0];
    }

    public sealed class UserInterface
    {
        public void ShowAlertDialogWithSingleButton(string title, string message, string button, AlertDialogCompletion onCompletion) =>
            ShowAlertDialogWithMultipleButtons(title, message, new[] { button }, onCompletion);

        public void ShowAlertDialogWithMultipleButtons(string title, string message, string[] buttons, AlertDialogCompletion onCompletion)
        {
            Debug.Log($"dialog \"{title}\": {message} [{string.Join(" | ", buttons)}]");
            Host.Dialogs.Add(new AlertDialog(title, message, buttons, onCompletion));
        }
    }

    public sealed class AddressBookContact { }
}

namespace VoxelBusters.NativePlugins.UI
{
    public delegate void AlertDialogCompletion(string buttonPressed);

    public sealed record AlertDialog(string Title, string Message, string[] Buttons, AlertDialogCompletion OnCompletion);
}

namespace VoxelBusters.NativePlugins.Demo
{
    // Base of the plugin's demos for features this game leaves off.
    public class NPDisabledFeatureDemo : MonoBehaviour { }
}

namespace VoxelBusters.Utility
{
    public sealed class GUIScrollView { }
}

namespace VoxelBusters.AssetStoreProductUtility
{
    public sealed class AssetStoreProduct { }
}

public static class NPBinding
{
    // Only test code may hand in another store.
    public static Billing Billing { get; internal set; } = new Billing();
    public static UserInterface UI { get; } = new UserInterface();
}

public static class NPSettings
{
    public static BillingSettings Billing { get; } = new BillingSettings();
}
