// Stand-in for the Google Play billing plug-in (a billing service, not rebuilt here). It answers
// unpaid: setup and the product query succeed, the inventory owns nothing, and a purchase ends in a
// failed BillingResult through "on_product_purchased". Only a test's own call
// (inventory.addPurchase) makes it own a product.
using System;
using System.Collections.Generic;
using UnityEngine;

public delegate void DataEventHandlerFunction(CEvent e);

public delegate void EventHandlerFunction();

public class CEvent
{
    public object data;
}

public class GooglePurchaseTemplate
{
    public string SKU;
}

public class BillingResult
{
    public bool isSuccess;
    public int response;
    public string message;
    public GooglePurchaseTemplate purchase;
}

public class AndroidInventory
{
    readonly List<string> owned = new List<string>();

    public bool IsProductPurchased(string sku) { return owned.Contains(sku); }

    /// <summary>For tests only: the store then holds this purchase.</summary>
    public void addPurchase(string sku) { owned.Add(sku); }
}

public class AndroidInAppPurchaseManager
{
    public static AndroidInAppPurchaseManager instance = new AndroidInAppPurchaseManager();

    public AndroidInventory inventory = new AndroidInventory();
    readonly List<string> products = new List<string>();
    readonly List<KeyValuePair<string, DataEventHandlerFunction>> listeners = new List<KeyValuePair<string, DataEventHandlerFunction>>();

    public void addProduct(string sku) { products.Add(sku); }

    public void addEventListener(string eventName, DataEventHandlerFunction handler)
    {
        listeners.Add(new KeyValuePair<string, DataEventHandlerFunction>(eventName, handler));
    }

    public void removeEventListener(string eventName, DataEventHandlerFunction handler)
    {
        listeners.RemoveAll(l => l.Key == eventName && l.Value.Equals(handler));
    }

    public void loadStore(string base64EncodedPublicKey)
    {
        Engine.Report("billing: store connected");
        dispatch("on_billing_setup_finished", new BillingResult { isSuccess = true, response = 0, message = "Setup successful." });
    }

    public void retrieveProducDetails()
    {
        dispatch("on_retrieve_produc_finished", new BillingResult { isSuccess = true, response = 0, message = products.Count + " products" });
    }

    public void purchase(string sku)
    {
        Engine.Report("billing: purchase asked: " + sku);
        BillingResult result = new BillingResult { isSuccess = false, response = 1, message = "Not paid.", purchase = new GooglePurchaseTemplate { SKU = sku } };
        Engine.Report("billing: purchase failed: " + result.message);
        dispatch("on_product_purchased", result);
    }

    void dispatch(string eventName, object data)
    {
        foreach (KeyValuePair<string, DataEventHandlerFunction> l in listeners.ToArray())
            if (l.Key == eventName) l.Value(new CEvent { data = data });
    }
}
