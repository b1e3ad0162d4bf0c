/*
 * Keeps this button only when the open-wall check passes, and destroys it otherwise.
 */
using UnityEngine;

public class FreeButtonDouble : MonoBehaviour {
	void Start(){
		if( AD_NoahManager.instance.IsOpenWallCheck() == false ){
			Destroy( gameObject );
		}else{
		}
	}
}
