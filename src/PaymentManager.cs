/*
 * Handles purchase of the single full-version product for two stores, chosen by
 * GlobalData.isAmazonStore. On the Amazon side, init subscribes to the IAP events. Otherwise it
 * registers the product and the billing listeners once and loads the store. A successful billing
 * setup requests product details, and their success copies an owned purchase into the
 * fullVersionUnlocked preference. buyFullVersion and restore unlock through Map when the inventory
 * already owns the product. Purchase callbacks either unlock or re-enable Map touch input, so the
 * screen responds again after a failure.
 */
using System.Collections.Generic;

using UnityEngine;

public class PaymentManager
{
	/// <summary>
	/// Guards only the non-Amazon branch of init.
	/// </summary>
	static bool ListnersAdded = false;
	
	public const string FULL_VERSION = "com.brilaro.bots.fullversion";
	public const string base64EncodedPublicKey = "YOUR_GOOGLE_PLAY_LICENSE_PUBLIC_KEY";
		
	private static string[] amazonSkus = new string[] 
	{
		"com.brilaro.bots.fullversion"
	};
	
	public static void init(){
		if(GlobalData.isAmazonStore){
			AmazonIAPManager.purchaseFailedEvent += purchaseFailedEvent;
			AmazonIAPManager.purchaseSuccessfulEvent += purchaseSuccessfulEvent;
			AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent += purchaseUpdatesRequestSuccessfulEvent;
			AmazonIAPManager.onSdkAvailableEvent += onSdkAvailableEvent;
			AmazonIAP.initiateItemDataRequest(amazonSkus);
		} else{
			if(ListnersAdded){
				return;
			}
			
			AndroidInAppPurchaseManager.instance.addProduct(FULL_VERSION);
			AndroidInAppPurchaseManager.instance.addEventListener("on_product_purchased", new DataEventHandlerFunction(onProductBought));
			AndroidInAppPurchaseManager.instance.addEventListener("on_billing_setup_finished", new DataEventHandlerFunction(OnBillingConnected));
			AndroidInAppPurchaseManager.instance.loadStore(base64EncodedPublicKey);
			
			ListnersAdded = true;
		}
	}

	private static void OnBillingConnected(CEvent e){
		BillingResult result = e.data as BillingResult;
		AndroidInAppPurchaseManager.instance.removeEventListener("on_billing_setup_finished", new DataEventHandlerFunction(OnBillingConnected));
		
		// Product details are requested only after a successful connection; the response is logged
		// either way.
		if(result.isSuccess)  {
			AndroidInAppPurchaseManager.instance.addEventListener("on_retrieve_produc_finished", new DataEventHandlerFunction(OnRetriveProductsFinished));
			AndroidInAppPurchaseManager.instance.retrieveProducDetails();
		} 
		
		Debug.Log("Connection Responce: " + result.response.ToString() + " " + result.message);
	}
	
	private static void OnRetriveProductsFinished(CEvent e){
		
		BillingResult result = e.data as BillingResult;
		AndroidInAppPurchaseManager.instance.removeEventListener("on_retrieve_produc_finished", new DataEventHandlerFunction(OnRetriveProductsFinished));
		
		if (result.isSuccess) {
			UpdateStoreData();
		} 
	}
	
	
	private static void UpdateStoreData() {
		
		
		// Only writes the preference, and never clears it when the product is not owned.
		if(AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased(FULL_VERSION)){
			PlayerPrefs.SetInt("fullVersionUnlocked", 1);	
		}
		
	}
	
	
	
	public static void buyFullVersion(){
		if(GlobalData.isAmazonStore){
			AmazonIAP.initiatePurchaseRequest(FULL_VERSION);
		} else {
			// An owned product unlocks at once without starting a new purchase.
			if(AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased(FULL_VERSION)){
				
				Map.instance.enableTouch();
				Map.unlockFullVersion();
			} else{
				AndroidInAppPurchaseManager.instance.purchase(FULL_VERSION);
			}
		}
	}
	
	public static void restore(){
		if(GlobalData.isAmazonStore){
		} else {
			
			if(AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased(FULL_VERSION)){
				Map.instance.enableTouch();
				Map.unlockFullVersion();
			} 
		}
	}
	
	private static void purchaseFailedEvent( string reason )
	{
		Debug.Log("purchaseFailedEvent: " + reason);
		// The reason "Already Entitled" is treated as owning the product, so it unlocks instead of
		// only restoring touch.
		if(reason == "Already Entitled"){
			Map.unlockFullVersion();
		} else {
			Map.instance.enableTouch();
		}
	}

	private static void purchaseSuccessfulEvent( AmazonReceipt receipt )
	{
		Debug.Log("purchaseSuccessfulEvent: " + (receipt != null ? receipt.sku : null));
		Map.unlockFullVersion();
	}

	private static void purchaseUpdatesRequestSuccessfulEvent( List<string> revokedSkus, List<AmazonReceipt> receipts )
	{
		// Any receipt for the product sets the preference; revokedSkus is not read.
		foreach(var r in receipts){
			if(r.sku == FULL_VERSION){
				PlayerPrefs.SetInt("fullVersionUnlocked", 1);
			}
		}
	}

	private static void onSdkAvailableEvent( bool isTestMode )
	{
		AmazonIAP.Log("onSdkAvailableEvent. isTestMode: " + isTestMode);
	}

	
	static void onProductBought (CEvent e) {
		
		BillingResult result = e.data as BillingResult;
		// A failed purchase only restores Map touch input; a success unlocks only for the
		// full-version SKU.
		if(result.isSuccess) {
			if(result.purchase.SKU == FULL_VERSION){
				Map.unlockFullVersion();
			}
		} else {
			Map.instance.enableTouch();
		}
	}
	
	private static void onRestoreTransactionFailed () {
	}
	
	void OnApplicationPause(bool pause) {
		if(!pause) {
			IOSInAppPurchaseManager.instance.loadStore();
		}
	}
	
	
	static void onTransactionFailed (CEvent e) {
	}
}
