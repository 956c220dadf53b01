/*
 * Exercises ads and the store through the test host's ad stub and the NPBinding.Billing slot. The
 * default store is replaced by TestStore wherever a case needs purchases, errors or restores
 * answered on demand. Cases open the trophy room's IAP object and read its loading screen alpha,
 * price labels and Host's dialog titles, and they check ownership through AppController.HasIAP. A
 * product request must come before a purchase, and owning the paid product is expected to grant
 * remove_ads as well. The ad frequency starts at 15 from Restart and is changed through
 * Host.RemoteValues followed by RemoteSettings.ForceUpdate.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Advertisements;
using VoxelBusters.NativePlugins;
using Xunit;
using static VoxelBusters.NativePlugins.eBillingTransactionState;
using static VoxelBusters.NativePlugins.eBillingTransactionVerificationState;

public class StoreTests : GameTest
{
    // A store that answers as the test says, paid answers included: only tests may hand one in.
    class TestStore : Billing
    {
        /// <summary>
        /// Error makes both the product request and the restore fail. Owned answers every ownership
        /// check. A null Answer leaves a purchase unfinished.
        /// </summary>
        public string Error;
        public bool Owned;
        public BillingTransaction Answer;
        public BillingTransaction[] Restored;

        public override void RequestForBillingProducts(BillingProduct[] products) => FinishProductsRequest(Error == null ? products : null, Error);
        public override bool IsProductPurchased(string productIdentifier) => Owned;

        public override void BuyProduct(BillingProduct product)
        {
            if (Answer != null) FinishPurchase(Answer);
        }

        public override void RestorePurchases()
        {
            // With neither field set, the restore never finishes, which leaves the loading screen
            // up.
            if (Restored != null || Error != null) FinishRestoringPurchases(Restored, Error);
        }
    }

    static BillingTransaction Transaction(string product, eBillingTransactionState state, eBillingTransactionVerificationState verified = SUCCESS) =>
        new BillingTransaction { ProductIdentifier = product, TransactionState = state, VerificationState = verified };

    static string LastDialog => Host.Dialogs.Last().Title;
    static float Loading => Find<IAP>().transform.Find("LoadingScreen").GetComponent<CanvasGroup>().alpha;
    static string Price(string product) => Find<IAP>().transform.Find("UI").Find("Panel").Find(product).Find("price").GetComponent<TextMeshProUGUI>().text;

    static IAP OpenStore()
    {
        Load("TrophyRoom");
        var iap = Find<IAP>();
        iap.RequestBillingProducts();
        return iap;
    }

    [Fact]
    public void AnAdShowsOnEveryAdFrequencyThEntryUntilAdsAreRemoved()
    {
        Load("MainMenu");
        Load("Section1");
        AppController.EnterLevel("Level1");
        // The default frequency is 15: the first 14 level entries show no ad, and the 15th shows
        // one while Play stays active.
        for (var i = 1; i < 15; i++)
        {
            Load("Level1");
            AppController.LevelStarted = true;
        }
        Assert.Equal(0, Advertisement.shownCount);
        Load("Level1");
        Assert.Equal(1, Advertisement.shownCount);
        Assert.True(Find<Player>().PlayButton.gameObject.activeSelf);
        Host.CloseAd();

        // A frequency of 2 shows the next ad on the second load after the change, and a frequency
        // of 1 shows one on the very next load.
        Host.RemoteValues["AdFrequency"] = 2;
        RemoteSettings.ForceUpdate();
        Load("Level1");
        Assert.Equal(1, Advertisement.shownCount);
        Load("Level1");
        Assert.Equal(2, Advertisement.shownCount);
        Host.CloseAd();

        Load("Level1");
        Host.RemoteValues["AdFrequency"] = 1;
        RemoteSettings.ForceUpdate();
        Load("Level1");
        Assert.Equal(3, Advertisement.shownCount);
        Host.CloseAd();

        // Once ads are removed, no more ads are shown and the result screen hides its remove-ads
        // button.
        AppController.SaveIAP("remove_ads");
        Load("Level1");
        Load("Level1");
        Assert.Equal(3, Advertisement.shownCount);
        Assert.False(Find<Player>().RemoveAdsButton.gameObject.activeSelf);
    }

    [Fact]
    public void TheShopListsPricesMarksOwnedProductsAndReportsErrors()
    {
        OpenStore();
        // After the request, the loading screen is hidden and the store UI is shown with the
        // default store's prices.
        Assert.Equal((0f, 1f), (Loading, Find<IAP>().transform.Find("UI").GetComponent<CanvasGroup>().alpha));
        Assert.Equal(("$0.99", "$1.99"), (Price("remove_ads"), Price(Scenes.PaidProduct)));

        AppController.SaveIAP("remove_ads");
        Find<IAP>().RequestBillingProducts();
        Assert.Equal(("Purchased", "$1.99"), (Price("remove_ads"), Price(Scenes.PaidProduct)));
        Assert.Empty(Host.Dialogs);

        NPBinding.Billing = new TestStore { Error = "offline" };
        Find<IAP>().RequestBillingProducts();
        Assert.Equal("Something Went Wrong", LastDialog);
    }

    [Fact]
    public void BuyingSavesOnlyWhatTheStoreSaysIsPaid()
    {
        Load("TrophyRoom");
        var iap = Find<IAP>();
        // Buying before products are requested fails, and so does a purchase the default store
        // refuses. Section2 stays locked in both cases.
        iap.BuyItem("remove_ads");
        Assert.Equal("Something Went Wrong", LastDialog);

        iap.RequestBillingProducts();
        iap.BuyItem(Scenes.PaidProduct);
        Assert.Equal(("Something Went Wrong", 0f, "$1.99"), (LastDialog, Loading, Price(Scenes.PaidProduct)));
        Assert.False(AppController.HasIAP(Scenes.PaidProduct));
        Find<Trophy>("Section2").EnterSection();
        Host.Frame();
        Assert.Equal("TrophyRoom", Scene);

        var store = new TestStore { Owned = true };
        NPBinding.Billing = store;
        // A product the store reports as owned is saved without a purchase, together with
        // remove_ads.
        iap.BuyItem(Scenes.PaidProduct);
        Assert.Equal(("Already Purchased", "Purchased", "Purchased"), (LastDialog, Price(Scenes.PaidProduct), Price("remove_ads")));
        Assert.True(AppController.HasIAP(Scenes.PaidProduct) && AppController.HasIAP("remove_ads"));
        Find<Trophy>("Section2").EnterSection();
        Host.Frame();
        Assert.Equal("Section2", Scene);

        // Clearing PlayerPrefs forgets the saved ownership. A transaction that is purchased but
        // whose verification is NOT_CHECKED is still rejected.
        PlayerPrefs.DeleteAll();
        iap = OpenStore();
        store.Owned = false;
        iap.BuyItem(Scenes.PaidProduct);
        Assert.Equal(1f, Loading);
        store.Answer = Transaction(Scenes.PaidProduct, PURCHASED, NOT_CHECKED);
        iap.BuyItem(Scenes.PaidProduct);
        Assert.Equal("Something Went Wrong", LastDialog);
        Assert.False(AppController.HasIAP(Scenes.PaidProduct));

        store.Answer = Transaction(Scenes.PaidProduct, PURCHASED);
        iap.BuyItem(Scenes.PaidProduct);
        Assert.Equal(("Purchase Successfull", "Purchased", "Purchased"), (LastDialog, Price(Scenes.PaidProduct), Price("remove_ads")));
        Assert.True(AppController.HasIAP(Scenes.PaidProduct) && AppController.HasIAP("remove_ads"));
    }

    [Fact]
    public void RestoringSavesOnlyValidTransactions()
    {
        var iap = OpenStore();
        iap.RestorePurchases();
        Assert.Equal("Purchases Restored", LastDialog);

        var store = new TestStore();
        NPBinding.Billing = store;
        iap.RestorePurchases();
        Assert.Equal(1f, Loading);
        // Of these five entries, only the restored remove_ads counts. The refunded, failed and
        // unverified transactions and the null entry are skipped.
        store.Restored = new[] { Transaction(Scenes.PaidProduct, REFUNDED), Transaction(Scenes.PaidProduct, eBillingTransactionState.FAILED), Transaction(Scenes.PaidProduct, PURCHASED, eBillingTransactionVerificationState.FAILED), null, Transaction("remove_ads", RESTORED) };
        iap.RestorePurchases();
        Assert.Equal(("Purchases Restored", 0f, "Purchased", "$1.99"), (LastDialog, Loading, Price("remove_ads"), Price(Scenes.PaidProduct)));
        Assert.Equal((true, false), (AppController.HasIAP("remove_ads"), AppController.HasIAP(Scenes.PaidProduct)));

        store.Error = "offline";
        store.Restored = null;
        Host.Dialogs.Clear();
        iap.RestorePurchases();
        Assert.Equal("Something Went Wrong", LastDialog);
    }
}
