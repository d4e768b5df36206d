/*
 * Declares the state of a partial StoreKit store controller: plugin components, pending and last
 * sold items, purchase and login callbacks, a request flag and a price list.
 */
using System;
using Prime31;

[System.Serializable]
public partial class Prime31StoreKit : IPremiumAPIController
{
	private StoreKitManager _storeKitManager;
	private StoreKitEventListener _storeKitEventListener;
	private MetaExternalPremiumItem _lastSoldItem;
	private MetaExternalPremiumItem _pendingItem;
	
	private Callback _onPurchaseComplete;
	private Callback _onPurchaseFailed;
	
	private	Callback _onLogin;
	private	Callback _onLoginFailed;
			
	private bool _receivedRequest;
	private UnityScript.Lang.Array _priceArray;

	public Prime31StoreKit()
	{
	}
}
