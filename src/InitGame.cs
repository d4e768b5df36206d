using Boo.Lang.Runtime;
using UnityScript.Lang;
using UnityEngine;

public class InitGame : MonoBehaviour
{
	
	public virtual   void  Start (   ) {
		// Loads the FlashManager prefab from Resources and creates an instance of it when this
		// component starts.
		GameObject wer = (GameObject)Resources.Load( "FlashManager" );
		GameObject.Instantiate( wer );
	}
	
	public   void  Main (   ) {
	}
}
