/*
 * Chooses which ad network to use by asking a remote service. The constructor creates a carrier
 * GameObject holding a RenroLixNetworkSelectBehavior, builds the request from the network and
 * device id, and starts LoadUrl with a callback that reaches onLoaded through OnLoadedCallable.
 * onLoaded then sets adNetwork from keywords in the response, falling back to ALL.
 */
using UnityEngine;

#pragma warning disable 0219
#pragma warning disable 0162

using System;
using UnityScript.Lang;

// URL: returns what should be banner network (heyzap/chartboost)

[System.Serializable]
public class RenroLixNetworkSelect: System.Object {
	
	public static string AMAZON = "amazon";
	public static string GOOGLE_PLAY = "googleplay";
	private string _packageName;
	private UnityEngine.GameObject _goSource;
	private RenroLixNetworkSelectBehavior _selectBehavior;
	private string _url;
	private bool _goCreated = false;
	static public int HEYZAP = 1;
	/// <summary>
	/// This has no initializer, so it holds 0, which keeps it apart from the other two selection
	/// values, 1 and 2.
	/// </summary>
	static public int CHARTBOOST;
	static public int ALL = 2;
	public int adNetwork = ALL;
	public int lastNetworkShown = HEYZAP;
	
	public RenroLixNetworkSelect(  string network , string packageName , string deviceId ) {
		UnityEngine.Debug.Log( "Timer Created" );
		this._packageName = packageName;
		this.adNetwork = ALL;
		if( !this._goCreated ){
			this._goSource = new UnityEngine.GameObject( "RenroLixNetworkSelectBehavior" );
			this._selectBehavior = (RenroLixNetworkSelectBehavior)this._goSource.AddComponent( typeof( RenroLixNetworkSelectBehavior ) );
			this._goCreated = true;
			this._url = "http://gamedata.adnetwork.example/api/network?c="+network+"&o=poratir&p=com.samplestudio.samplegame&d="+deviceId;
			UnityEngine.Debug.Log( "LoadURL" );
			this._selectBehavior.StartCoroutine( this._selectBehavior.LoadUrl( this._url , new Callback( new OnLoadedCallable( this ) , this , null ) ) ); 
		}
	} 
	
	/// <summary>
	/// adNetwork is reset to ALL first, so an error or a response without a known keyword leaves
	/// ALL. The keywords are matched anywhere in the text in a fixed order, so if two appear, the
	/// first one checked wins.
	/// </summary>
	public virtual   void  onLoaded (   ) {
		this.adNetwork = ALL;
		if( this._selectBehavior.hasError ) return;
		
		string msg = this._selectBehavior.msg;
		if( msg.IndexOf( "heyzap" ) != -1 ){
			this.adNetwork = HEYZAP;
			UnityEngine.Debug.Log( "heyzap" );
		}
		else if( msg.IndexOf( "chartboost" ) != -1 ){
			this.adNetwork = CHARTBOOST;
			UnityEngine.Debug.Log( "chartboost" );
		}
		else if( msg.IndexOf( "all" ) != -1 ){
			this.adNetwork = ALL;
			UnityEngine.Debug.Log( "ALL" );
		}
		UnityEngine.Debug.Log( msg );
	}
	
	/// <summary>
	/// Wraps onLoaded as an ICallable; the arguments passed to Call are ignored.
	/// </summary>
	private sealed class OnLoadedCallable : Boo.Lang.ICallable {
		private readonly RenroLixNetworkSelect _owner;
		
		public OnLoadedCallable( RenroLixNetworkSelect owner ) {
			this._owner = owner;
		}
		
		public object Call( object[] args ) {
			this._owner.onLoaded();
			return null;
		}
	}
}
