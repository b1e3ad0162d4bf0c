/*
 * Keeps an Image fill equal to the enemy's current health over its maximum, clamped to 0..1. An
 * endless coroutine refreshes it every 0.1 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EnemyHP : MonoBehaviour {
    private Image effect;
    void Start () {
        effect = GetComponent<Image>();
        StartCoroutine(IUpdate());
    }
    private IEnumerator IUpdate(){
        while(true){
            // A maximum below 1 shows a full bar, and current health below 1 shows an empty bar.
            // The ratio is computed only when neither applies.
            if(VelriNex.App.EnemyMAXHP < 1){
                effect.fillAmount = 1.0f;
            }else if(VelriNex.App.enemyHP < 1){
                effect.fillAmount = 0.0f;
            }else{
                float fillAmount = (float)(VelriNex.App.enemyHP/VelriNex.App.EnemyMAXHP);
                fillAmount = Mathf.Clamp01(fillAmount);
                effect.fillAmount = fillAmount;
            }
            yield return new WaitForSeconds(0.1f);
        }
    }
}
