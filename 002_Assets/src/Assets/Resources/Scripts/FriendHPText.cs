/*
 * Every 0.2 s, rewrites a Text as current friend health, a slash, then maximum friend health, both
 * formatted by NumberUtility.FormatUnit with the same arguments. The label can therefore lag a
 * change by up to 0.2 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class FriendHPText : MonoBehaviour {
    private Text uitext;
    void Start(){
        uitext = GetComponent<Text>();
        StartCoroutine(IUpdate());
    }
    private IEnumerator IUpdate(){
        while(true){
            uitext.text = string.Empty +
                        NumberUtility.FormatUnit(VelriNex.App.friendHP,2,false) +
                        "/" +
                        NumberUtility.FormatUnit(VelriNex.App.FriendMAXHP,2,false);
            yield return new WaitForSeconds(0.2f);
        }
    }
}
