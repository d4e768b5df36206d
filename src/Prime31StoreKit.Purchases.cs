// Prime31StoreKit's store calls: the App Store product request and purchases, the same store
// surface as its siblings, over StoreKit.
using System.Collections.Generic;
using UnityEngine;
using Prime31;

public partial class Prime31StoreKit
{
	// Asks the store for the five gold products; its answer is kept in _priceArray.
	public virtual void Connect(MovieClip root, Callback success, Callback error)
	{
		_onLogin = success;
		_onLoginFailed = error;
		if (_storeKitManager == null)
		{
			GameObject o = new GameObject("StoreKitManager");
			_storeKitManager = o.AddComponent<StoreKitManager>();
			_storeKitEventListener = o.AddComponent<StoreKitEventListener>();
			StoreKitManager.productListReceivedEvent += onProductListReceived;
			StoreKitManager.purchaseFailedEvent += e => onPurchaseFailed();
			StoreKitManager.purchaseSuccessfulEvent += id => onPurchaseSuccess();
		}
		StoreKitBinding.requestProductData(new string[] {
			MetaExternalItemEnum.META_GOLD1.idAppStore, MetaExternalItemEnum.META_GOLD2.idAppStore, MetaExternalItemEnum.META_GOLD3.idAppStore,
			MetaExternalItemEnum.META_GOLD4.idAppStore, MetaExternalItemEnum.META_GOLD5.idAppStore });
	}

	public virtual void onProductListReceived(List<StoreKitProduct> products)
	{
		_receivedRequest = true;
		_priceArray = new UnityScript.Lang.Array();
		foreach (StoreKitProduct p in products)
			_priceArray.push(p.price);
		if (_onLogin != null) _onLogin.DoCallback();
	}

	public virtual void onPurchaseFailed()
	{
		_pendingItem = null;
		if (_onPurchaseFailed != null) _onPurchaseFailed.DoCallback();
	}

	public virtual void onPurchaseSuccess()
	{
		_lastSoldItem = _pendingItem;
		if (_onPurchaseComplete != null) _onPurchaseComplete.DoCallback();
		_pendingItem = null;
	}

	public virtual void ShowItem(MetaExternalPremiumItem m)
	{
		//Make sure that we aren't trying to buy something while we're already trying to buy something
		if (_pendingItem != null) return;

		_pendingItem = m;
		StoreKitBinding.purchaseProduct(m.idAppStore, 1);
	}

	public virtual bool IsLastItemPurchased(MetaExternalPremiumItem m) { return _lastSoldItem == m; }
	public virtual void setonPurchaseCallback(Callback c) { _onPurchaseComplete = c; }
	public virtual void setonPurchaseCallbackError(Callback c) { _onPurchaseFailed = c; }
}
