/*
 * Shows enemy HP as current/max, each part formatted by NumberUtility.FormatUnit, refreshing the
 * text every 0.2 seconds from a coroutine started in Start.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class EnemyHPText : MonoBehaviour {

  Text uitext;

  // Use this for initialization
	void Start () {
    uitext = GetComponent<Text> ();
    uitext.text = string.Empty;
    StartCoroutine (IUpdate());
	
  }
  
  IEnumerator IUpdate()
  {
    while(true)
    {
      uitext.text = string.Empty + NumberUtility.FormatUnit( VelriNex.App.enemyHP, 2, false) + "/" + NumberUtility.FormatUnit( VelriNex.App.EnemyMAXHP, 2, false);
      yield return new WaitForSeconds(0.2f);
    }
  }
  
}
