/*
 * On Awake it looks up the order bound to orderKey; AdManager decides both whether the button is
 * visible and which video is chosen.
 */
using UnityEngine;

//動画広告ボタン: 注文(bindのキー)に出せる広告がなければ隠し、出す広告を選んでおく(ShowRewardVideoのuseCache用)
public class RewardVideoButton : MonoBehaviour {
    public string orderKey;

    void Awake(){
        string order = VelriNex.Server.GetBind( orderKey );
        gameObject.SetActive( AdManager.ins.VerifyOrder( order ) );
        AdManager.ins.GetRewardVideoOrder( order );
    }
}
