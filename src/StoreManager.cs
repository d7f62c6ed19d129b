/*
 * Wraps Android in-app billing for the registered products, of which only no-ads is added here.
 * Start registers the product, passes its Android id to the billing client and connects. A
 * successful billing setup requests product details, and the end of that request marks the store
 * as initialized. Purchases go through only after initialization; each successful one is reported
 * through OnProductPurchased and then consumed. Listeners also receive OnProductPurchased(null,
 * true) as a general refresh after a failed purchase, a restore and the details load.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class StoreManager: MonoBehaviourSingleton<StoreManager>
{
    /// <summary>
    /// Passed to the billing client's Connect call.
    /// </summary>
    private const string ANDROID_KEY = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

    [Serializable]
    public class ProductKeyWithId
    {
        public string productKey;
        public string iosProductId;
        public string androidProductId;

        public ProductKeyWithId(string pk, string iosId, string androidId)
        {
            this.productKey = pk;
            this.iosProductId = iosId;
            this.androidProductId = androidId;
        }
    }

    public const string NO_ADS_KEY = "noAds";

    private List<ProductKeyWithId> products = new List<ProductKeyWithId>();

    /// <summary>
    /// Carries the product, or null when no specific product applies, and a flag that every raise
    /// here sets to true.
    /// </summary>
    public static event Action<ProductKeyWithId, bool> OnProductPurchased;

    public bool androidStoreInited { get; set; }

    public bool IsStoreInited
    {
        get
        {
            return androidStoreInited;
        }
    }

    void Awake()
    {
        MonoBehaviourSingleton<StoreManager>.Instance = this;
    }

    void Start()
    {
        AddProduct(new ProductKeyWithId(NO_ADS_KEY, IdsManager.NoAdsIOS, IdsManager.NoAdsAndroid));
        
        for (int i = 0; i < products.Count; i++)
        {
            AndroidInAppPurchaseManager.Client.AddProduct(products[i].androidProductId);
        }

        LoadStoreAndroid();
    }

    void OnEnable()
    {
        AndroidInAppPurchaseManager.ActionProductPurchased += AndroidInAppPurchaseManager_ActionProductPurchased;
        AndroidInAppPurchaseManager.ActionProductConsumed += AndroidInAppPurchaseManager_ActionProductConsumed;
        AndroidInAppPurchaseManager.ActionBillingSetupFinished += AndroidInAppPurchaseManager_ActionBillingSetupFinished;
        AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += AndroidInAppPurchaseManager_ActionRetrieveProducsFinished;
    }

    void OnDisable()
    {
        AndroidInAppPurchaseManager.ActionProductPurchased -= AndroidInAppPurchaseManager_ActionProductPurchased;
        AndroidInAppPurchaseManager.ActionProductConsumed -= AndroidInAppPurchaseManager_ActionProductConsumed;
        AndroidInAppPurchaseManager.ActionBillingSetupFinished -= AndroidInAppPurchaseManager_ActionBillingSetupFinished;
        AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= AndroidInAppPurchaseManager_ActionRetrieveProducsFinished;
    }

    /// <summary>
    /// A product whose productKey is already registered is ignored, so the first registration wins.
    /// </summary>
    private void AddProduct(ProductKeyWithId newProduct)
    {
        ProductKeyWithId item = products.Find(x => x.productKey.Equals(newProduct.productKey));
        if (item == null)
            products.Add(newProduct);
    }

    private void AndroidInAppPurchaseManager_ActionProductPurchased(BillingResult result)
    {
        if (result.IsSuccess)
        {
            AndroidProductPurchasedComplete(result.Purchase);
        }
        else
        {
            // A failed purchase still raises the event, with a null product.
            if (OnProductPurchased != null)
                OnProductPurchased(null, true);
        }
    }

    private void AndroidInAppPurchaseManager_ActionProductConsumed(BillingResult obj)
    {
    }

    private void AndroidInAppPurchaseManager_ActionBillingSetupFinished(BillingResult result)
    {
        // The handler unsubscribes before checking the result, so it runs once per enable even
        // when setup fails.
        AndroidInAppPurchaseManager.ActionBillingSetupFinished -= AndroidInAppPurchaseManager_ActionBillingSetupFinished;
        if (result.IsSuccess)
        {
            AndroidInAppPurchaseManager.Client.RetrieveProducDetails();
        }
    }

    private void AndroidInAppPurchaseManager_ActionRetrieveProducsFinished(BillingResult result)
    {
        AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= AndroidInAppPurchaseManager_ActionRetrieveProducsFinished;
        // Raised whatever the result, so listeners refresh once the details request finishes.
        if(OnProductPurchased != null)
            OnProductPurchased(null, true);

        if (result.IsSuccess)
        {
            androidStoreInited = true;
        }
    }

    private void AndroidProductPurchasedComplete(GooglePurchaseTemplate template)
    {
        // The purchase is matched by Android SKU, and an unregistered SKU is ignored.
        ProductKeyWithId id = products.Find(x => x.androidProductId.Equals(template.SKU));
        if (id != null)
        {
            if(OnProductPurchased != null)
                OnProductPurchased(id, true);
            
            // The product is consumed right after the purchase; the no-ads state is then carried
            // by the flag set just below.
            AndroidInAppPurchaseManager.Client.Consume(id.androidProductId);

            if (id.productKey.Equals(NO_ADS_KEY))
            {
                MonoBehaviourSingleton<HeyzapManager>.Instance.IsNoAdsBought = true;
				MonoBehaviourSingleton<GameAnalyticsManager>.Instance.LogEvent("No_ads_bought", 1f);
            }
        }
    }

    public void RestoreClicked()
    {
        RestorePurchasesAndroid();
    }

    public void NoAdsClicked()
    {
        BuyProductWithKeyAndroid(NO_ADS_KEY);
    }

    /// <summary>
    /// Looks up the localized price for the key's Android id in the billing inventory. A key that
    /// is not registered returns the fixed fallback string.
    /// </summary>
    public string GetLocalizePriceAndroid(string key)
    {
        ProductKeyWithId item = products.Find(x => x.productKey.Equals(key));
        if (item != null)
        {
            GoogleProductTemplate getTemplate = AndroidInAppPurchaseManager.Client.Inventory.Products.Find(x => x.SKU == item.androidProductId);
            return getTemplate.LocalizedPrice;
        }
		
		return "$1.99";
    }

    public void BuyProductWithKeyAndroid(string key)
    {
        ProductKeyWithId item = products.Find(x => x.productKey.Equals(key));
        // Does nothing, with no callback, before initialization or for an unknown key.
        if (item != null && androidStoreInited)
        {
            AndroidInAppPurchaseManager.Client.Purchase(item.androidProductId);
        }
    }

    public void LoadStoreAndroid()
    {
        AndroidInAppPurchaseManager.Client.Connect(ANDROID_KEY);
    }

    /// <summary>
    /// When the store is initialized and the inventory shows no-ads as owned, this sets the no-ads
    /// flag and consumes the product, then shows the translated success message. Otherwise it shows
    /// the failure message. The event is raised in both cases.
    /// </summary>
    public void RestorePurchasesAndroid()
    {
        ProductKeyWithId item = products.Find(x => x.productKey.Equals(NO_ADS_KEY));
        if (item != null && androidStoreInited)
        {
            if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(item.androidProductId))
            {
                MonoBehaviourSingleton<HeyzapManager>.Instance.IsNoAdsBought = true;
                AndroidInAppPurchaseManager.Client.Consume(item.androidProductId);
            }
            AndroidMessage.Create("restoreTitle".Translate(), "restoreMessageOK".Translate());
        }
        else
        {
            AndroidMessage.Create("restoreTitle".Translate(), "restoreMessageNotOk".Translate());
        }

        if (OnProductPurchased != null)
            OnProductPurchased(null, true);
    }
}
