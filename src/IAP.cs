/*
 * Runs an in-app purchase screen. Its public methods request the product list, buy a product or
 * restore purchases through NPBinding.Billing, and each one shows a blocking loading overlay
 * first. The billing events subscribed in OnEnable deliver the results to the OnDid handlers.
 * These hide the overlay, report errors in alert dialogs and record purchases through
 * AppController.SaveIAP. BuyItem only works after OnDidFinishProductsRequest has filled
 * _billingProducts, so RequestBillingProducts has to finish first. Start caches both canvas
 * groups, and every show or hide helper needs them.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using VoxelBusters.NativePlugins;
using VoxelBusters.NativePlugins.UI;
using System.Collections.Generic;
using TMPro;


public class IAP : MonoBehaviour {

    /// <summary>
    /// Canvas group of the child "UI" that holds the product panel; Start hides it by setting alpha
    /// to zero, and it stays hidden until a product request finishes.
    /// </summary>
    private CanvasGroup _UI;
    private CanvasGroup _LoadingScreen;
    /// <summary>
    /// Products keyed by store identifier, refilled on every product request; while it is empty,
    /// BuyItem rejects every identifier with the generic alert.
    /// </summary>
    private Dictionary<string, BillingProduct> _billingProducts = new Dictionary<string, BillingProduct>();

    void Start() {
        _UI = transform.Find("UI").GetComponent<CanvasGroup>();
        _UI.alpha = 0.0f;

        _LoadingScreen = transform.Find("LoadingScreen").GetComponent<CanvasGroup>();
        _LoadingScreen.alpha = 0.0f;
    }

    /// <summary>
    /// These subscriptions pair with the removals in OnDisable, so a disabled screen gets no
    /// billing callbacks.
    /// </summary>
    void OnEnable() {
        Billing.DidFinishRequestForBillingProductsEvent += OnDidFinishProductsRequest;
        Billing.DidFinishProductPurchaseEvent += OnDidFinishTransaction;
        Billing.DidFinishRestoringPurchasesEvent += OnDidFinishRestoringPurchases;
	}

    void OnDisable() {
        Billing.DidFinishRequestForBillingProductsEvent -= OnDidFinishProductsRequest;
        Billing.DidFinishProductPurchaseEvent -= OnDidFinishTransaction;
        Billing.DidFinishRestoringPurchasesEvent -= OnDidFinishRestoringPurchases;
    }

    /// <summary>
    /// Making the overlay interactable and raycast-blocking stops taps from reaching the purchase
    /// buttons while a billing request is pending.
    /// </summary>
    private void ShowLoading() {
        _LoadingScreen.alpha = 1.0f;
        _LoadingScreen.interactable = true;
        _LoadingScreen.blocksRaycasts = true;
    }

	System.Collections.IEnumerator HideLoadingAfterTime() {
		// hide the loading screen after 10 seconds
		yield return new WaitForSeconds(10);
		HideLoading();
		NPBinding.UI.ShowAlertDialogWithSingleButton("Something Went Wrong", "Please try again later", "Whoops", (string buttonPressed) => {});
	}

    private void HideLoading() { 
        _LoadingScreen.alpha = 0.0f;
        _LoadingScreen.interactable = false;
        _LoadingScreen.blocksRaycasts = false;
    }

    private void ShowIAP() {
        _UI.alpha = 1.0f;
        _UI.interactable = true;
        _UI.blocksRaycasts = true;
	}

    private void HideIAP() {
        _UI.alpha = 0.0f;
        _UI.interactable = false;
        _UI.blocksRaycasts = false;
    }

    /// <summary>
    /// The product identifiers come from the plugin settings; the overlay stays up until
    /// OnDidFinishProductsRequest runs, and that handler reveals the purchase UI even when the
    /// request fails.
    /// </summary>
    public void RequestBillingProducts() {
		ShowLoading();
        NPBinding.Billing.RequestForBillingProducts(NPSettings.Billing.Products);
	}

    /// <summary>
    /// productIdentifier has to match a product from the last successful request, or the generic
    /// error alert is shown and nothing is bought.
    /// </summary>
    public void BuyItem(string productIdentifier) {
		
        // Get product from products list
        BillingProduct product = _billingProducts.ContainsKey(productIdentifier) ? _billingProducts[productIdentifier] : null;
		
        if (product == null) {
            NPBinding.UI.ShowAlertDialogWithSingleButton("Something Went Wrong", "Please try again later", "Whoops", (string buttonPressed) => {});
            return;
        }

        // If the store already reports the product as owned, it is recorded locally and its label
        // updated instead of starting a second purchase.
        if (NPBinding.Billing.IsProductPurchased(productIdentifier)) {
            AppController.SaveIAP(productIdentifier);
            SetProductPurchased(productIdentifier);
            NPBinding.UI.ShowAlertDialogWithSingleButton("Already Purchased", "You have already purchased this upgrade.", "Neat!", (string buttonPressed) => {});
            return;
        }
		
        // Buy product
        ShowLoading();
        // The result arrives asynchronously in OnDidFinishTransaction, which hides the overlay
        // again.
        NPBinding.Billing.BuyProduct(product);
    }

    public void RestorePurchases() {
		ShowLoading();
        NPBinding.Billing.RestorePurchases();
    }

    /// <summary>
    /// A null transaction array ends quietly with no dialog; otherwise the "Purchases Restored"
    /// alert is shown even if every entry was skipped as invalid.
    /// </summary>
    void OnDidFinishRestoringPurchases(BillingTransaction[] transactions, string error) {
		Debug.Log("Finished restoring purchases");

        // Hide loading indicator
        HideLoading();
        if (error != null) {
            NPBinding.UI.ShowAlertDialogWithSingleButton("Something Went Wrong", "Please try again later", "Whoops", (string buttonPressed) => {});
        } else {
            if (transactions == null) {
                // purchased nothing
                return;
            }

            foreach (var transaction in transactions) {
                // Unverified, failed and refunded entries are skipped; an entry in any other state
                // counts as owned.
                if (transaction == null ||
                    transaction.VerificationState != eBillingTransactionVerificationState.SUCCESS ||
                    transaction.TransactionState == eBillingTransactionState.FAILED ||
                    transaction.TransactionState == eBillingTransactionState.REFUNDED)
                {
                    // This purchase was not valid
                    continue;
                }
                AppController.SaveIAP(transaction.ProductIdentifier);
                SetProductPurchased(transaction.ProductIdentifier);
            }
            NPBinding.UI.ShowAlertDialogWithSingleButton("Purchases Restored", "Your purchases have been restored!", "Neat!", (string buttonPressed) => {});
        }
    }

    void OnDidFinishProductsRequest(BillingProduct[] regProductsList, string error) {
        HideLoading();
		ShowIAP();

		// Clearing before the error check means a failed request leaves the dictionary empty, so
		// BuyItem rejects every product until a later request succeeds.
		_billingProducts.Clear();
        if (error != null) {
            NPBinding.UI.ShowAlertDialogWithSingleButton("Something Went Wrong", "Please try again later", "Whoops", (string buttonPressed) => {});
        } else {
            // Show products
            foreach (var regProduct in regProductsList) {
				// Dictionary.Add throws if the same identifier appears twice in one list.
				_billingProducts.Add(regProduct.ProductIdentifier, regProduct);

                // Items already recorded locally show "Purchased", and the others show the store's
                // localized price, so Panel needs a child named after each product identifier with
                // a "price" text under it.
                if (AppController.HasIAP(regProduct.ProductIdentifier)) {
                    SetProductPurchased(regProduct.ProductIdentifier);
                } else {
                    _UI.transform.Find("Panel").Find(regProduct.ProductIdentifier).Find("price").GetComponent<TextMeshProUGUI>().SetText(regProduct.LocalizedPrice);
                }
            }
        }
    }

    void OnDidFinishTransaction(BillingTransaction transaction) {
        // Notifies that the async buy product operation has been finished
        HideLoading();
		Debug.Log(transaction);
		// A null transaction returns right after the overlay is hidden, with no alert.
		if (transaction == null) {
			return;
		}

		if (transaction.VerificationState != eBillingTransactionVerificationState.SUCCESS) {
			NPBinding.UI.ShowAlertDialogWithSingleButton("Something Went Wrong", "Please try again later", "Whoops", (string buttonPressed) => {});
			return;
		}

		// Only the PURCHASED state is treated as a completed purchase; every other state gets the
		// generic alert.
		if (transaction.TransactionState != eBillingTransactionState.PURCHASED) {
			NPBinding.UI.ShowAlertDialogWithSingleButton("Something Went Wrong", "Please try again later", "Whoops", (string buttonPressed) => {});
			return;
		}
        
        AppController.SaveIAP(transaction.ProductIdentifier);
		NPBinding.UI.ShowAlertDialogWithSingleButton("Purchase Successfull", "No more ads!", "Neat!", (string buttonPressed) => {});
        SetProductPurchased(transaction.ProductIdentifier);
	}

    /// <summary>
    /// Any product other than "remove_ads" also marks "remove_ads", and the recursion stops there.
    /// For example, SetProductPurchased("x") labels x, then calls itself with "remove_ads", which
    /// labels that item and makes no further call.
    /// </summary>
    private void SetProductPurchased(string productIdentifier) {
        _UI.transform.Find("Panel").Find(productIdentifier).Find("price").GetComponent<TextMeshProUGUI>().SetText("Purchased");
        if (productIdentifier != "remove_ads") {
            SetProductPurchased("remove_ads");
        }
    }
}
