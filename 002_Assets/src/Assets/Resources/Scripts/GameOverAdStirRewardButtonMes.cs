/*
 * Sets the reward button label once at Start. It uses the language entry for the cached video
 * order and fills it with the reward contents for that order's server-bound point value.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOverAdStirRewardButtonMes : MonoBehaviour {
    private Text uitext;
    void Start(){
        uitext = GetComponent<Text>();
        uitext.text = string.Format(VelriNex.App.GetLang(AdManager.cacheRewardVideoOrder+"_reward_dialog_text"),AdManager.ins.adConfig.GetRewardContents(VelriNex.Server.GetBind(AdManager.cacheRewardVideoOrder+"_video_point")));
    }
}
