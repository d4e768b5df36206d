/*
 * Fetches a URL in a coroutine and stores the body or the error text in msg, with hasError set to
 * match. It then sets hasLoaded and fires the stored callback.
 */
using System;
using UnityScript.Lang;
using UnityEngine;
using System.Collections;


#pragma warning disable 0219
#pragma warning disable 0162

// the IEnumerator we get back from the URL we load who its text and do the callback
public class RenroLixNetworkSelectBehavior : MonoBehaviour
{
	
	private Callback _callback; 
	public string msg;
	public bool hasLoaded;
	public bool hasError;
	
	public   void  Start (   ) {
		this.hasLoaded = false;
		this.hasError = false;
	}
	
	public virtual   IEnumerator  LoadUrl ( string url , Callback c ) {
		this._callback = c;
		WWW www;		
		www = new UnityEngine.WWW( url );
		yield return www;
		
		// A non-empty error takes precedence, so msg then holds the error text instead of a body.
		if( !string.IsNullOrEmpty( www.error ) ){
			this.msg = www.error;
			this.hasError = true;
		}
		else{
			this.msg = www.text;
			this.hasError = false;
		}
		
		www.Dispose(  );
		this.hasLoaded = true;
		this._callback.DoCallback(  );
	}
	
	public virtual   void  DisposeMe (   ) {
		UnityEngine.Object.Destroy( this.gameObject );
	}
}
