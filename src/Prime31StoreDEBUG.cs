/*
 * Simulates a store behind IPremiumAPIController without contacting any billing service. ShowItem
 * settles each purchase synchronously, calling either the success path or the failure path
 * according to the flag given to the constructor, and the parameterless constructor makes every
 * purchase succeed. As with the Prime31 stores, a pending item blocks a second purchase until it
 * is cleared. The outcome callbacks come from setonPurchaseCallback and
 * setonPurchaseCallbackError.
 */
using System;
using UnityEngine;
using Prime31;

[System.Serializable]
public class Prime31StoreDEBUG : IPremiumAPIController
{
	private MetaExternalPremiumItem _lastSoldItem;
	private MetaExternalPremiumItem _pendingItem;
	
	private Callback _onPurchaseComplete;
	private Callback _onPurchaseFailed;
	/// <summary>
	/// Decides the outcome of every ShowItem call; it is true unless the bool constructor passes
	/// false.
	/// </summary>
	private bool _callSuccess = true;
	public Prime31StoreDEBUG()
	{
		_pendingItem = null;
		_callSuccess = true;
	}
	
	public Prime31StoreDEBUG(bool callSuccess)
	{
		_pendingItem = null;
		_callSuccess = callSuccess;
	}

	public virtual void Connect(MovieClip root, Callback success, Callback error)
	{
		
	}
	
	public virtual void onPurchaseFailed()
	{
		// Cleared before the error callback runs, so that callback may start a new purchase.
		_pendingItem = null;
		if(_onPurchaseFailed != null)_onPurchaseFailed.DoCallback();
	}
	
	public virtual void onPurchaseSuccess()
	{
		_lastSoldItem = _pendingItem;
		// The callback runs before _pendingItem is cleared, so a ShowItem call made from inside it
		// is ignored.
		if(_onPurchaseComplete != null)_onPurchaseComplete.DoCallback();
		_pendingItem = null;
	}
		
	public virtual bool getconnected(){	return true;}
	public virtual bool getloggedIn(){	return true;}

	//item methods
	public virtual string getnameOfSystem(){	return "DEBUG";}
	public virtual void ShowBar(object o){}
	public virtual void ShowLogin(object o){}
	public virtual void ShowItem(MetaExternalPremiumItem m)
	{
Debug.Log("ShowItem");
		//Make sure that we aren't trying to buy something while we're already trying to buy something
		if(_pendingItem != null)return;
		
		// Set before the outcome so onPurchaseSuccess can copy it into _lastSoldItem; both paths
		// clear it again, so the guard above only blocks calls made from inside the success
		// callback.
		_pendingItem = m;
		if(_callSuccess)
		{
Debug.Log("onPurchaseSuccess");
			onPurchaseSuccess();
		}
		else
			onPurchaseFailed();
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
