/*
 * Keeps this object active only when the is_debug setting is "1".
 */
using UnityEngine;
using VelriNex;

public class DebugTool : MonoBehaviour {
	void Start(){
		Debug.Log( "Debug Tool is_debug:" + App.GetLang( "is_debug" ) );
		gameObject.SetActive( App.GetLang( "is_debug" ) == "1" );
	}
}
