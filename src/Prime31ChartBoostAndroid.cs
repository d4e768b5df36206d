/*
 * Shows a ChartBoost interstitial on Android through the Prime31 plugin. The constructor attaches
 * the plugin components to a new GameObject and initialises the plugin with the app id and
 * signature, and each Showinterstitial call subscribes to the fail and finish events for one
 * showing.
 */
using UnityEngine;
using Prime31;

[System.Serializable]
public class Prime31ChartBoostAndroid
{
	private ChartBoostAndroidManager _chartBoostManager;
	private ChartBoostAndroidEventListener _chartBoostEventListener;
	private Callback _interstitialFail;
	private Callback _interstitialFinish;
	public Prime31ChartBoostAndroid(string appID, string appSignature)
	{
		GameObject o = new GameObject("ChartBoostAndroidManager");
		_chartBoostManager = o.AddComponent<ChartBoostAndroidManager>();
		_chartBoostEventListener = o.AddComponent<ChartBoostAndroidEventListener>();
		
		ChartBoostAndroid.init(appID, appSignature);
	}
	
	public virtual void Showinterstitial(Callback interstitialFail, Callback interstitialFinish)
	{
Debug.Log("Show Interstitial");
		// Handlers are added on each call, and whichever event fires first removes both, so one
		// call produces one callback.
		ChartBoostAndroidManager.didFailToLoadInterstitialEvent += onFailInterstitial;
		ChartBoostAndroidManager.didFinishInterstitialEvent += onFinishInterstitial;
	
		_interstitialFail = interstitialFail;
		_interstitialFinish = interstitialFinish;
		
		ChartBoostAndroid.showInterstitial(null);
	}
	
	private void onFailInterstitial()
	{
Debug.Log("Fail to load interstitial");

		if(_interstitialFail != null)_interstitialFail.DoCallback();
		// Unsubscribing after the callback keeps a later showing from firing this showing's
		// handlers again.
		ChartBoostAndroidManager.didFailToLoadInterstitialEvent -= onFailInterstitial;
		ChartBoostAndroidManager.didFinishInterstitialEvent -= onFinishInterstitial;
	}
	
	private void onFinishInterstitial(string location)
	{
Debug.Log("Finish Interstitial");
		if(_interstitialFinish != null)_interstitialFinish.DoCallback();
		ChartBoostAndroidManager.didFailToLoadInterstitialEvent -= onFailInterstitial;
		ChartBoostAndroidManager.didFinishInterstitialEvent -= onFinishInterstitial;
	}
	
}
