/*
 * Loads the FlashManager prefab from Resources and creates one instance at startup.
 */
using UnityScript.Lang;
using UnityEngine;

public class InitGame : MonoBehaviour
{
	
	public virtual   void  Start (   ) {
		GameObject prefab = (GameObject)Resources.Load( "FlashManager" );
		GameObject.Instantiate( prefab );
	}
	
	public   void  Main (   ) {
	}
}
