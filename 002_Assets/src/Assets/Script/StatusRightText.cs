/*
 * Fills a localized status text: fixed values are substituted once at start, and play counters are
 * substituted into a fresh copy every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using VelriNex;
using System;
public class StatusRightText : MonoBehaviour {
    string textR;
    Text uiText;

	// Use this for initialization
	void Start () {
        uiText = GetComponent<Text>();
        // textR keeps the remaining placeholders, so each frame starts from the same template.
        textR = App.GetLang("status_text_R").Replace("%newline%", Environment.NewLine);
        textR = textR.Replace("%firstTimePlay%", App.firstTimePlay);
	}
	
	// Update is called once per frame
	void Update () {
        // Large totals go through NumberUtility.FormatUnit; plain counts such as tapCnt are
        // written as raw integers.
        string text = textR.Replace("%ruikeiProd%", NumberUtility.FormatUnit(App.ruikeiProd, 2, false)); 
        text = text.Replace("%highProd%", NumberUtility.FormatUnit(App.highProd, 2, false)); 
        text = text.Replace("%ruikeiDamage%", NumberUtility.FormatUnit(App.ruikeiDamage, 2, false)); 
        text = text.Replace("%touchRuikeiDamage%", NumberUtility.FormatUnit(App.touchRuikeiDamage, 2, false)); 
        text = text.Replace("%tapCnt%", "" + App.tapCnt); 
        text = text.Replace("%enemyEncountCnt%", "" + App.enemyEncountCnt); 
        text = text.Replace("%winCnt%", "" + App.winCnt); 
        text = text.Replace("%loseCnt%", "" + App.loseCnt); 
        uiText.text = text;
	}
}
