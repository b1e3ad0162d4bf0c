/*
 * Loads the game-over popup background from a PNG in the streaming assets folder and shows it on
 * this SpriteRenderer once the coroutine's request finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameOverPopupBG : MonoBehaviour {
    private SpriteRenderer sr;
    void Start () {
        this.sr = GetComponent<SpriteRenderer>();
        var bosscnt = UnityEngine.Random.Range(0,VelriNex.App.charaClassNum)%20;
        var bossnum = VelriNex.App.charaNum[bosscnt];
        // The shared sharePath is set here to a fixed name. Init builds its file path from
        // sharePath, so this assignment has to happen before the coroutine starts.
        VelriNex.App.sharePath = string.Format("lose_boss01");
        Debug.Log(Application.streamingAssetsPath + "/Image/lose_popup/"+VelriNex.App.sharePath+".png");
        StartCoroutine(Init());

    }
    IEnumerator Init(){
        string path = string.Empty + Application.streamingAssetsPath + "/Image/lose_popup/"+VelriNex.App.sharePath+".png";
           using (WWW www = new WWW(path)) {

               yield return www;

               // On a load error, the message is logged and the sprite is left unchanged.
               if (www.error != null) {
                   Debug.Log(www.error);
                   yield break;
               }
               sr.sprite = VelriNex.Util.ImageToSprite(www.bytes,VelriNex.Util.center);
           }
    }
}
