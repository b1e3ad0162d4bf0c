/*
 * Fills a Text and/or TextMesh on this object with the language string for GetLangKey, passed
 * through Rep. If updateSec is 0 or less, the component removes itself after this first fill.
 * Otherwise, a coroutine rewrites the text every updateSec seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LangText : MonoBehaviour {
    private Text uitext;
    private TextMesh tm;
    [SerializeField] private string GetLangKey = string.Empty;
    [SerializeField] private float updateSec;
    void Start () {
        Init();
        if(updateSec <= 0){
            Destroy(this);
            return;
        }
        StartCoroutine(UpdateSec());
    }

    private void Init(){
        if(uitext == null){
            uitext = GetComponent<Text>();
            if(uitext != null){
                uitext.text = VelriNex.App.Rep(VelriNex.App.GetLang(GetLangKey));
            }
        }
        if(tm == null){
            tm = GetComponent<TextMesh>();
            if(tm != null){
                tm.text = VelriNex.App.Rep(VelriNex.App.GetLang(GetLangKey));
            }
        }
    }

    private IEnumerator UpdateSec(){
        while(true){
            // When both components exist, the refresh writes only the Text, even though Init
            // filled both.
            if(uitext != null){
                uitext.text = VelriNex.App.Rep(VelriNex.App.GetLang(GetLangKey));
            }else if(tm != null){
                tm.text = VelriNex.App.Rep(VelriNex.App.GetLang(GetLangKey));
            }
            yield return new WaitForSeconds(updateSec);
        }
    }

}
