/*
 * Has the same members as the Android ChartBoost wrapper, but here the constructor does nothing
 * and Showinterstitial only logs, so this class never invokes either stored callback.
 */
using System;
using UnityEngine;
using Prime31;

[System.Serializable]
public class Prime31ChartBoostIos
{
	private ChartBoostManager _chartBoostManager;
	private ChartBoostEventListener _chartBoostEventListener;
	private Callback _interstitialFail;
	private Callback _interstitialFinish;

	public Prime31ChartBoostIos(string appID, string appSignature)
	{
	}
	
	public virtual void Showinterstitial(Callback interstitialFail, Callback interstitialFinish)
	{
Debug.Log("Show Interstitial");
	}
	
	private void onFailInterstitial()
	{
Debug.Log("Fail to load interstitial");

		if(_interstitialFail != null)_interstitialFail.DoCallback();
	}
	
	private void onFinishInterstitial()
	{
Debug.Log("Finish Interstitial");
		if(_interstitialFinish != null)_interstitialFinish.DoCallback();
	}
	
}
