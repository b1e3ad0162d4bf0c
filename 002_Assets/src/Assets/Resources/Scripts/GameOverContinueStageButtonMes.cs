/*
 * At Start, hides the grandparent of this label when the floor ends in 1. Otherwise, each frame it
 * fills the continue message with the cost text, the current floor and the chip count.
 */
using UnityEngine;
using UnityEngine.UI;
public class GameOverContinueStageButtonMes : MonoBehaviour {
    private Text uitext;
    void Start () {
        uitext = GetComponent<Text>();
        if(VelriNex.App.floor%10 == 1){
            transform.parent.parent.gameObject.SetActive(false);
        }
    }
    void Update () {
        long floor = VelriNex.App.floor;
        if(floor < 2) {floor = 2;}
        uitext.text = string.Format(VelriNex.App.GetLang("continue_mes"),VelriNex.App.GetLang("continue_cost"),VelriNex.App.floor,VelriNex.User.chip).Replace("%newline%",System.Environment.NewLine);
    }
}
