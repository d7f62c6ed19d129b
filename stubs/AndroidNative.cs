// Stand-in for the Android Native plugin (Stan's Assets): billing, dialogs, sharing; no store or device behind it.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Billing entry point: the client and the events that report its answers.</summary>
public static class AndroidInAppPurchaseManager
{
    public static event Action<BillingResult> ActionBillingSetupFinished;
    public static event Action<BillingResult> ActionProductPurchased;
    public static event Action<BillingResult> ActionProductConsumed;
    public static event Action<BillingResult> ActionRetrieveProducsFinished;

    public static AN_InAppClient Client { get; } = new AN_InAppClient();

    internal static void SetupFinished(BillingResult result) => ActionBillingSetupFinished?.Invoke(result);

    internal static void ProductPurchased(BillingResult result) => ActionProductPurchased?.Invoke(result);

    internal static void ProductConsumed(BillingResult result) => ActionProductConsumed?.Invoke(result);

    internal static void RetrieveProducsFinished(BillingResult result) => ActionRetrieveProducsFinished?.Invoke(result);
}

/// <summary>The billing client: answers at once; a purchase is answered unpaid unless PurchasesSucceed.</summary>
public class AN_InAppClient
{
    /// <summary>Test switch: when true a purchase succeeds and is recorded.</summary>
    public bool PurchasesSucceed;

    public AndroidInventory Inventory { get; } = new AndroidInventory();

    public void AddProduct(string sku)
    {
        if (!Inventory.Products.Exists(x => x.SKU == sku))
        {
            Inventory.Products.Add(new GoogleProductTemplate(sku, Environment.GetEnvironmentVariable("BILLING_LOCALIZED_PRICE") ?? "$0.99"));
        }
    }

    public void Connect(string key) => AndroidInAppPurchaseManager.SetupFinished(new BillingResult(true, null));

    public void RetrieveProducDetails() => AndroidInAppPurchaseManager.RetrieveProducsFinished(new BillingResult(true, null));

    public void Purchase(string sku)
    {
        if (PurchasesSucceed)
        {
            Inventory.Purchased.Add(sku);
        }
        AndroidInAppPurchaseManager.ProductPurchased(new BillingResult(PurchasesSucceed, new GooglePurchaseTemplate(sku)));
    }

    public void Consume(string sku)
    {
        Inventory.Purchased.Remove(sku);
        AndroidInAppPurchaseManager.ProductConsumed(new BillingResult(true, new GooglePurchaseTemplate(sku)));
    }
}

/// <summary>Known products and purchased SKUs.</summary>
public class AndroidInventory
{
    internal readonly HashSet<string> Purchased = new HashSet<string>();

    public List<GoogleProductTemplate> Products { get; } = new List<GoogleProductTemplate>();

    public bool IsProductPurchased(string sku) => Purchased.Contains(sku);
}

/// <summary>The answer of a billing request.</summary>
public class BillingResult
{
    public BillingResult(bool isSuccess, GooglePurchaseTemplate purchase)
    {
        IsSuccess = isSuccess;
        Purchase = purchase;
    }

    public bool IsSuccess { get; private set; }

    public GooglePurchaseTemplate Purchase { get; private set; }
}

/// <summary>A purchase of one SKU.</summary>
public class GooglePurchaseTemplate
{
    public GooglePurchaseTemplate(string sku)
    {
        SKU = sku;
    }

    public string SKU { get; private set; }
}

/// <summary>A product of the store with its localized price.</summary>
public class GoogleProductTemplate
{
    public GoogleProductTemplate(string sku, string localizedPrice)
    {
        SKU = sku;
        LocalizedPrice = localizedPrice;
    }

    public string SKU { get; private set; }

    public string LocalizedPrice { get; private set; }
}

/// <summary>A native dialog; here it is printed.</summary>
public class AndroidMessage
{
    public static AndroidMessage Create(string title, string message)
    {
        Debug.Log("AndroidMessage: " + title + ": " + message);
        return new AndroidMessage();
    }
}

/// <summary>The native share sheet; here it is printed.</summary>
public static class AndroidSocialGate
{
    public static void StartShareIntent(string caption, string message, Texture2D texture, string packageNamePattern)
    {
        Debug.Log("Share: " + caption + " | " + message);
    }
}
