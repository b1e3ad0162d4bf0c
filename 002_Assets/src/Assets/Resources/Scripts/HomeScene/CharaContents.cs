/*
 * Keeps the home screen's character and boss icons in step with the shared level and collection
 * arrays. Start copies both arrays and refreshes every entry. Update works only while the app is
 * running in HomeScene, and it refreshes just the entries whose shared value differs from the
 * copy. Refreshing a character also recomputes and saves its damage value.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Globalization;

public class CharaContents : MonoBehaviour {
    private int[] charaNum;
    private bool[] bossCollectFlags;

    void Start () {
        charaNum = new int[ VelriNex.App.charaNum.Length];
        bossCollectFlags = new bool[ VelriNex.App.bossCollectFlags.Length];
        for(int i=0;i<VelriNex.App.charaNum.Length;i++){
            charaNum[i] = VelriNex.App.charaNum[i];
            UpdateCharaNum(i);
        }
        for(int i=0;i<VelriNex.App.bossCollectFlags.Length;i++){
            bossCollectFlags[i] = VelriNex.App.bossCollectFlags[i];
            UpdateBossNum(i);
        }
    }

    void Update () {
        if( VelriNex.App.isFinish || VelriNex.App.sceneName != "HomeScene" ) return;
        for(int i=0;i<VelriNex.App.charaNum.Length;i++){
            if(charaNum[i] == VelriNex.App.charaNum[i]) continue;
            charaNum[i] = VelriNex.App.charaNum[i];
            UpdateCharaNum(i);
        }
        for(int i=0;i<VelriNex.App.bossCollectFlags.Length;i++){
            if(bossCollectFlags[i] == VelriNex.App.bossCollectFlags[i]) continue;
            bossCollectFlags[i] = VelriNex.App.bossCollectFlags[i];
            UpdateBossNum(i);
        }
    }

    private void UpdateBossNum(int n){
        // Boss index n maps to the child BOSSn and to icon number n+1, so n = 0 loads
        // icon/charaboss_icon01.png. A missing child is skipped.
        var targetObj = gameObject.FindDeep("BOSS"+n);
        if(targetObj == null){ return; }
        var uibutton = targetObj.GetComponent<Button>();
        var uiimage = targetObj.GetComponent<Image>();
        // Both branches load the same icon. A collected boss shows in full colour with its button
        // on, and an uncollected one shows as a black silhouette with its button off.
        if(bossCollectFlags[n]){
            uiimage.sprite = VelriNex.Util.GetSprite(
                                                    string.Format(
                                                        "icon/charaboss_icon{0:D2}.png",
                                                        n+1),
                                                    VelriNex.Util.center,false);
            uiimage.color = new Color(1,1,1,1);
            if(uibutton) uibutton.enabled = true;
        }else{
            uiimage.sprite = VelriNex.Util.GetSprite(
                                                    string.Format(
                                                        "icon/charaboss_icon{0:D2}.png",
                                                        n+1),
                                                    VelriNex.Util.center,false);
            uiimage.color = new Color(0,0,0,1);
            if(uibutton) uibutton.enabled = false;
        }
    }

    private void UpdateCharaNum(int n){
        var targetObj = gameObject.FindDeep("AutoProd"+n);
        if(targetObj == null){ return; }
        VelriNex.App.isUpdatedCharaSpeed = false;
        // Index 0 sets touchPower from its level and saves it to user data.
        if(n == 0){
            VelriNex.User.GetData("touchPower",ref VelriNex.App.touchPower);
            VelriNex.App.touchPower = VelriNex.Calc.GetTapDamage(VelriNex.App.charaNum[0]);
            VelriNex.User.SetData<double>("touchPower",VelriNex.App.touchPower);
        }else if(charaNum[n] > 0 ){
            double initSpeed = 0;
            double.TryParse(VelriNex.App.chara[n][2],NumberStyles.Float,CultureInfo.InvariantCulture,out initSpeed);
            VelriNex.User.GetData($"charaSpeed_{n}",ref VelriNex.App.charaSpeed[n]);
            VelriNex.App.charaSpeed[n] = VelriNex.Calc.GetCharaDamage(n,charaNum[n],initSpeed);
            VelriNex.User.SetData<string>($"charaSpeed_{n}",string.Empty+VelriNex.App.charaSpeed[n]);
            UserDataManager.instance.AppToUser();
            VelriNex.App.isUpdatedCharaSpeed = false;
        }
        // Underscores are removed first, then every v gets an underscore in front. For example, v2
        // becomes _v2, which gives icon/chara_icon03_v2.png for n = 2.
        string evoname = VelriNex.App.JudgeCharaEvo(n).Replace("_",string.Empty).Replace("v","_v");
        var uiimage = targetObj.GetComponent<Image>();
        var uibutton = targetObj.GetComponent<Button>();
        
        // A level of 0 or more shows the normal icon in full colour with its button on. From level
        // 1 it also shows a Lv. label; level 0 shows no label.
        if(charaNum[n] >= 0){
            uiimage.sprite = VelriNex.Util.GetSprite(
                                                    string.Format(
                                                        "icon/chara_icon{0:D2}{1}.png",
                                                        n+1,
                                                        evoname),
                                                    VelriNex.Util.center,false);
            uiimage.color = new Color(1,1,1,1);
            if(uibutton) uibutton.enabled = true;
            Text uitext = targetObj.GetComponentInChildren<Text>();
            if (uitext == null) return;
            uitext.fontSize = 26;
            if(charaNum[n] <= 0){
                uitext.text = string.Empty;
            }else{
                uitext.text = "Lv." + charaNum[n];
            }
        }else{
            // Without a Text child this returns before any sprite is set.
            Text uitext = targetObj.GetComponentInChildren<Text>();
            if (uitext == null) return;
            uitext.text = string.Empty;
            // Level -2 shows the S icon with the button off. Level -1 shows the normal icon half
            // grey and half transparent with the button on. Any other negative level only clears
            // the label.
            if(charaNum[n] == -2){
                uiimage.sprite = VelriNex.Util.GetSprite(
                                                    string.Format(
                                                        "icon/chara_iconS_{0:D2}.png",
                                                        n+1),
                                                    VelriNex.Util.center,false);
                uiimage.color = new Color(1,1,1,1);
                if(uibutton) uibutton.enabled = false;
            }else if(charaNum[n] == -1){
                uiimage.sprite = VelriNex.Util.GetSprite(
                                                    string.Format(
                                                        "icon/chara_icon{0:D2}{1}.png",
                                                        n+1,
                                                        evoname),
                                                    VelriNex.Util.center,false);
                uiimage.color = new Color(0.5f,0.5f,0.5f,0.5f);
                if(uibutton) uibutton.enabled = true;
            }

        }
    }

}
