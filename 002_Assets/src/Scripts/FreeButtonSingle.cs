/*
 * The reverse of FreeButtonDouble: this button is destroyed when the open-wall check passes.
 */
using UnityEngine;

public class FreeButtonSingle : MonoBehaviour {
	void Start() {
		if( AD_NoahManager.instance.IsOpenWallCheck() == true ){
			Destroy( gameObject );
		}else{
		}
	}
}
