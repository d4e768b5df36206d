/*
 * Wraps the Prime31 Amazon in-app purchase plugin behind IPremiumAPIController. The constructor
 * creates a GameObject that carries the plugin's manager and listener components, then subscribes
 * to the purchase events. Connect requests item data for the five gold items. ShowItem starts a
 * purchase and records it as the pending item; the failure or success event clears that item and
 * runs the callback set through setonPurchaseCallbackError or setonPurchaseCallback. Only one
 * purchase can be pending at a time, and the currency and inventory queries return fixed empty
 * values.
 */
using System;
using UnityEngine;
using Prime31;

[System.Serializable]
public class Prime31AmazonIAP : IPremiumAPIController
{
	private AmazonIAPManager _amazonIAPManager;
	private AmazonIAPEventListener _amazonIAPEventListener;
	/// <summary>
	/// Item from the most recent successful purchase, compared by reference in IsLastItemPurchased.
	/// </summary>
	private MetaExternalPremiumItem _lastSoldItem;
	/// <summary>
	/// Non-null while a purchase is in flight; ShowItem refuses new purchases until a success or
	/// failure event resets it.
	/// </summary>
	private MetaExternalPremiumItem _pendingItem;
	
	private Callback _onPurchaseComplete;
	private Callback _onPurchaseFailed;
	private Callback _onLogin;
	private Callback _onLoginFailed;
	/// <summary>
	/// Product ids sent in the item data request, filled by Connect in the fixed order of the five
	/// gold items.
	/// </summary>
	private string[] _allItemsAvailable;
	
	public Prime31AmazonIAP()
	{
		_allItemsAvailable = new string[5];
		
		GameObject o = new GameObject("AmazonIAPManager");
		
		_amazonIAPManager = o.AddComponent<AmazonIAPManager>();
		_amazonIAPEventListener = o.AddComponent<AmazonIAPEventListener>();
		
		AmazonIAPManager.purchaseFailedEvent += onPurchaseFailed;
		// The receipt is dropped, so success is matched to whatever item is pending rather than
		// read from the receipt.
		AmazonIAPManager.purchaseSuccessfulEvent += receipt => onPurchaseSuccess();
	}

	public virtual void Connect(MovieClip root, Callback success, Callback error)
	{
		//First, do a request to get the prices list
		_allItemsAvailable[0] = MetaExternalItemEnum.META_GOLD1.idAmazonIAP;
		_allItemsAvailable[1] = MetaExternalItemEnum.META_GOLD2.idAmazonIAP;
		_allItemsAvailable[2] = MetaExternalItemEnum.META_GOLD3.idAmazonIAP;
		_allItemsAvailable[3] = MetaExternalItemEnum.META_GOLD4.idAmazonIAP;
		_allItemsAvailable[4] = MetaExternalItemEnum.META_GOLD5.idAmazonIAP;
		
		AmazonIAP.initiateItemDataRequest(_allItemsAvailable);
		
		_onLogin = success;
		_onLoginFailed = error;
	}
	
	public virtual void onPurchaseFailed()
	{
		_pendingItem = null;
		if(_onPurchaseFailed != null)_onPurchaseFailed.DoCallback();
	}
	
	public virtual void onPurchaseSuccess()
	{
		// Copied before the pending item is cleared so that IsLastItemPurchased can still answer
		// after the callback runs.
		_lastSoldItem = _pendingItem;

		Debug.Log("PURCHASE COMPLETE "+_lastSoldItem.idAmazonIAP);
		if(_onPurchaseComplete != null)_onPurchaseComplete.DoCallback();
		_pendingItem = null;
	}
		
	/// <summary>
	/// Reports connected and logged in unconditionally, whether or not Connect has run.
	/// </summary>
	public virtual bool getconnected(){	return true;}
	public virtual bool getloggedIn(){	return true;}

	//item methods
	public virtual string getnameOfSystem(){	return "prime31";}
	public virtual void ShowBar(object o){}
	public virtual void ShowLogin(object o){}
	public virtual void ShowItem(MetaExternalPremiumItem m)
	{
		//Make sure that we aren't trying to buy something while we're already trying to buy something
		if(_pendingItem != null)return;
		
		_pendingItem = m;
		
		Debug.Log("m.idAmazonIAP "+m.idAmazonIAP);
		AmazonIAP.initiatePurchaseRequest(m.idAmazonIAP);
	}
	public virtual void ShowStore(object o){	}
	public virtual void HideBar(){}
	public virtual void FlashBar(){}
	
	//NOT IMPLEMENTED, just ignore.
	public virtual bool InUse(){	return false;}
	
	//Do we have a certain item?
	public virtual bool HasItem(MetaExternalPremiumItem m){	return GetItemNumBought(m) > 0;}
	
	//Was the last thing we got from a microtransaction action this item?
	public virtual bool IsLastItemPurchased(MetaExternalPremiumItem m){	return _lastSoldItem == m;}
	
	//When this API receives word the purchase was or wasn't successful, let's trigger a single trigger.
	public virtual void setonPurchaseCallback(Callback c){_onPurchaseComplete = c;}
	public virtual void setonPurchaseCallbackError(Callback c){_onPurchaseFailed = c;}
	public virtual void setonLogInCallback(Callback c){}
	/// <summary>
	/// Always zero, so HasItem is always false for this store.
	/// </summary>
	public virtual int GetItemNumBought(MetaExternalPremiumItem m){	return 0;}
	public virtual int GetItemCostGold(MetaExternalPremiumItem m){	return 0;}
	public virtual int GetItemCostPoint(MetaExternalPremiumItem m){	return 0;}
	public virtual void ConsumeItem(MetaExternalPremiumItem m, int numToConsume, Callback callback){}

	public virtual string getgoldCurrencyName(){ return string.Empty; }
	public virtual string getpointCurrencyName(){ return string.Empty; }
	public virtual string getgoldAcronym(){ return string.Empty; }
	public virtual string getpointAcronym(){ return string.Empty; }
	public virtual string getaccountName(){ return string.Empty; }
	public virtual int getmyGold(){ return 0; }
	public virtual int getmyPoint(){ return 0; }
	public virtual bool getcanShowMyMoney(){  return false;}
	public virtual bool getmustShowPurchasePopup(){ return false; }
}
