/*
 * Shows the special-attack cooldown as minutes and seconds, redrawing only when the whole-second
 * value changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class SPTimer : MonoBehaviour {
    private int spTimer;
    private Text uText;
    void Start () {
        spTimer = (int)VelriNex.App.spAttackTimer;
        uText = GetComponent<Text> ();
        UpdateSPTimer();
    }
    void Update () {
        if(spTimer == (int)VelriNex.App.spAttackTimer)return;
        spTimer = (int)VelriNex.App.spAttackTimer;
        UpdateSPTimer();
    }
    private void UpdateSPTimer(){
        // For example, 125 s gives 02:05. At 0 s the label is cleared instead of showing 00:00.
        int min = spTimer/60;
        int sec = spTimer%60;
        if(min == 0 && sec == 0){
            uText.text = string.Empty;
        }else{
            uText.text = string.Format("{0:D2}:{1:D2}",min,sec);
        }
    }
}
