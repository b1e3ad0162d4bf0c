/*
 * Keeps an Image fill equal to the friend's current health over its maximum, clamped to 0..1. An
 * endless coroutine refreshes it every 0.2 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FriendHP : MonoBehaviour {
    private Image effect;
    void Start () {
        effect = GetComponent<Image>();
        StartCoroutine(IUpdate());
    }
    private IEnumerator IUpdate(){
        while(true){
            // A negative maximum shows a full bar and negative current health an empty one.
            // Otherwise the ratio is clamped, so an overfull value shows as 1.
            if(VelriNex.App.FriendMAXHP < 0){
                effect.fillAmount = 1.0f;
            }else if(VelriNex.App.friendHP < 0){
                effect.fillAmount = 0.0f;
            }else{
                float fillAmount = (float)(VelriNex.App.friendHP/VelriNex.App.FriendMAXHP);
                fillAmount = Mathf.Clamp01(fillAmount);
                effect.fillAmount = fillAmount;
            }
            yield return new WaitForSeconds(0.2f);
        }
    }
}
