/*
 * Posts a chip change (action and delta, with uid and pass) to the chip API, stores the returned
 * balance in User.chip and reports success to the queued callback. A network error opens the
 * server error dialog and reports false. The first successful "login" also runs InitGame, which
 * loads the save into App, rebuilds the character names and tap damage, writes App back, loads
 * floor data and then sets App.isInit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using VelriNex;

public partial class ServerManager
{
    // チップAPI: 増減をサーバーに送り、残高を受け取る
    IEnumerator _ChipAPI(ChipQueue cq)
    {
        WWWForm form = new WWWForm();
        form.AddField("uid", uid);
        form.AddField("pass", pass);
        form.AddField("action", cq.m_actionType);
        form.AddField("delta", cq.m_deltaChip);

        bool result = false;
        using (WWW www = new WWW(Server.CHIP_API, form))
        {
            yield return www;
            if (www.error != null)
            {
                Debug.Log("ChipAPI " + cq.m_actionType + " : " + www.error);
                ServerErrorDialog();
            }
            else
            {
                Dictionary<string, object> res = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;
                if (res != null && res.ContainsKey("chip"))
                {
                    User.chip = System.Convert.ToInt32(res["chip"]);
                    // Success needs both a "chip" key and a result of "ok". A reply with a balance
                    // but no "ok" still updates User.chip but reports false.
                    result = res.ContainsKey("result") && (res["result"] as string) == "ok";
                }
                Debug.Log("ChipAPI " + cq.m_actionType + " : " + www.text);
            }
        }

        if (result && cq.m_actionType == "login" && !isServerInited)
        {
            InitGame();
            isServerInited = true;
        }

        // The lock is cleared on every path, error or not, before the callback runs.
        isChipLock = false;
        if (cq.m_callback != null)
        {
            cq.m_callback(result);
        }
    }

    // ログイン後: セーブデータと現在のフロアを読み込む
    void InitGame()
    {
        // 新しいゲームはSP攻撃のクールダウン中から(セーブデータがあればその値)
        App.spAttackTimer = (float)Calc.Num("sp_attack_max");
        UserDataManager.instance.UserToApp();
        if (App.chara != null)
        {
            App.charaName = new string[App.chara.Length];
            for (int i = 0; i < App.chara.Length; i++)
            {
                App.charaName[i] = App.chara[i][1];
            }
        }
        App.touchPower = Calc.GetTapDamage(App.charaNum[0]);
        UserDataManager.instance.AppToUser();
        App.LoadFloorData();
        App.isInit = true;
    }
}
