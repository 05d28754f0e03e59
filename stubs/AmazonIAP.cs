// Stand-in for the Amazon in-app purchasing plug-in (a billing service, not rebuilt here), used
// only by the Amazon build. It answers unpaid: the purchase updates hold no receipt and a purchase
// fails through purchaseFailedEvent.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AmazonReceipt
{
    public string sku;
}

public static class AmazonIAPManager
{
    public static event Action<string> purchaseFailedEvent;
    public static event Action<AmazonReceipt> purchaseSuccessfulEvent;
    public static event Action<List<string>, List<AmazonReceipt>> purchaseUpdatesRequestSuccessfulEvent;
    public static event Action<bool> onSdkAvailableEvent;

    internal static void sdkAvailable()
    {
        if (onSdkAvailableEvent != null) onSdkAvailableEvent(false);
        if (purchaseUpdatesRequestSuccessfulEvent != null) purchaseUpdatesRequestSuccessfulEvent(new List<string>(), new List<AmazonReceipt>());
    }

    internal static void purchaseFailed(string reason)
    {
        if (purchaseFailedEvent != null) purchaseFailedEvent(reason);
    }
}

public static class AmazonIAP
{
    public static void initiateItemDataRequest(string[] items)
    {
        Engine.Report("Amazon billing: item data asked: " + string.Join(", ", items));
        AmazonIAPManager.sdkAvailable();
    }

    public static void initiatePurchaseRequest(string sku)
    {
        Engine.Report("Amazon billing: purchase asked: " + sku);
        AmazonIAPManager.purchaseFailed("Failed");
    }

    public static void Log(string message)
    {
        Engine.Report("Amazon billing: " + message);
    }
}
