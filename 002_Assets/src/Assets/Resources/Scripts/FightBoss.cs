/*
 * Shows a button that toggles a mode in which play steps back one floor, and handles its clicks.
 * OnClick destroys objects tagged DamageDispNum and Tishibuki, sets the stage-start flag, and then
 * either enters or leaves the mode. Both paths copy user data into the shared app state, recompute
 * stage and loop from the floor, reload the floor data and write the state back. UpdateDisp runs
 * every frame and picks the button's visibility, text and tint from the same shared flags.
 */
using UnityEngine;
using UnityEngine.UI;

public class FightBoss : MonoBehaviour {
    private Text uitext;
    private Button uibutton;
    private Image uiimage;

    void Start() {
        uitext = this.transform.FindDeep("fight_boss_text").GetComponent<Text>();
        uibutton = this.GetComponent<Button>();
        uiimage = this.GetComponent<Image>();
        UpdateDisp();
    }
    void Update () {
        UpdateDisp();
    }

    public void OnClick(){
        // Clicks are ignored during game-over, stage-start or retry animations, which are the same
        // flags that hide the button.
        if(VelriNex.App.isGameOverAnim
         ||VelriNex.App.isStageStartAnim
         ||VelriNex.App.isRetryStageAnim) return;

        var obj_damageDispNums = GameObject.FindGameObjectsWithTag("DamageDispNum");
        foreach(GameObject obj in obj_damageDispNums){
            Destroy(obj);
        }

        var obj_tishis = GameObject.FindGameObjectsWithTag("Tishibuki");
        foreach(GameObject obj in obj_tishis){
            Destroy(obj);
        }

        VelriNex.App.isStageStartAnim = true;
        // Leaving the mode restores the floor saved in stopFloor and clears the coin, clear and
        // effect animation flags.
        if(VelriNex.App.isNegativeFeedBack){
            UserDataManager.instance.UserToApp();
            VelriNex.App.isCoinGetAnim = false;
            VelriNex.App.isClearAnim = false;
            VelriNex.App.isEffectAnim = false;
            VelriNex.App.isNegativeFeedBack = false;
            VelriNex.App.floor = VelriNex.App.stopFloor;
            // Stage and loop come from the floor and the stagedata row count minus one. For
            // example, with 11 rows, floor 23 gives stage 3 and loop 2.
            VelriNex.App.stage = (int)((VelriNex.App.floor) % (VelriNex.App.stagedata.GetLength(0)-1));
            VelriNex.App.loopcnt = (int)((VelriNex.App.floor) / (VelriNex.App.stagedata.GetLength(0)-1));
            VelriNex.App.LoadFloorData();
            UserDataManager.instance.AppToUser();

        }else if(!VelriNex.App.isNegativeFeedBack){
            UserDataManager.instance.UserToApp();
            VelriNex.App.isNegativeFeedBack = true;
            // Entering the mode saves the current floor in stopFloor so the other branch can
            // return to it. The floor then drops by one, but never below 1.
            VelriNex.App.stopFloor = VelriNex.App.floor;
            if(VelriNex.App.floor <= 1){
                VelriNex.App.floor = 1;
            }else{
                VelriNex.App.floor--;
            }
            VelriNex.App.stage = (int)((VelriNex.App.floor) % (VelriNex.App.stagedata.GetLength(0)-1));
            VelriNex.App.loopcnt = (int)((VelriNex.App.floor) / (VelriNex.App.stagedata.GetLength(0)-1));
            VelriNex.App.LoadFloorData();
            UserDataManager.instance.AppToUser();
        }
    }

    private void UpdateDisp(){
        // While in the mode, the button is blue and shows the positive text, and it is hidden only
        // during game-over, stage-start or retry animations.
        if(VelriNex.App.isNegativeFeedBack){
            if(VelriNex.App.isGameOverAnim
            || VelriNex.App.isStageStartAnim
            || VelriNex.App.isRetryStageAnim
            ){
                uitext.text = string.Empty;
                uibutton.interactable = false;
                uiimage.enabled = false;
                return;
            }
            uibutton.interactable = true;
            uiimage.enabled = true;
            uitext.text = VelriNex.App.GetLang("fight_boss_mes_positive");
            uiimage.color = new Color(0.5f,0.5f,1.0f,1.0f);
        }else{
            if(VelriNex.App.isClearAnim
            || VelriNex.App.isGameOverAnim
            || VelriNex.App.isCoinGetAnim
            || VelriNex.App.isStageStartAnim
            || VelriNex.App.isRetryStageAnim
            ){
                uitext.text = string.Empty;
                uibutton.interactable = false;
                uiimage.enabled = false;
                return;
            }
            // Outside the mode, the red button shows only when the floor is at or below stopFloor
            // and does not end in 1. For example, floor 21 hides it.
            if(VelriNex.App.floor <= VelriNex.App.stopFloor
            && VelriNex.App.floor%10 != 1
            ){
                uibutton.interactable = true;
                uiimage.enabled = true;
                uitext.text = VelriNex.App.GetLang("fight_boss_mes_negative");
                uiimage.color = new Color(1.0f,0,0,1.0f);
            }else{
                uitext.text = string.Empty;
                uibutton.interactable = false;
                uiimage.enabled = false;
                return;
            }
        }
    }
}
