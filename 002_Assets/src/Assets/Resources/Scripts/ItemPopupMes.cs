/*
 * Fills the item popup's TextMesh once at Start from the selected item's row, passing each line
 * through Rep. It writes column 6 first, then column 8 when the count is -1, or column 7
 * otherwise.
 */
using UnityEngine;

public class ItemPopupMes : MonoBehaviour {
    private TextMesh uText;
    void Start () {
        uText = GetComponent<TextMesh> ();
        UpdateItemPopupMes();
    }

    private void UpdateItemPopupMes(){
        var str = new System.Text.StringBuilder();
        str.AppendLine(VelriNex.App.Rep(VelriNex.App.item[VelriNex.App.selectPopupItemID][6]));
        if(VelriNex.App.itemNum[VelriNex.App.selectPopupItemID] == -1){
            str.AppendLine(VelriNex.App.Rep(VelriNex.App.item[VelriNex.App.selectPopupItemID][8]));
        }else{
            str.AppendLine(VelriNex.App.Rep(VelriNex.App.item[VelriNex.App.selectPopupItemID][7]));
        }
        // For the recovery capsule, while the tutorialMAX entry of isTutorial is false, a
        // red-tagged extra line is appended.
        if(VelriNex.App.selectPopupItemID == (VelriNex.App.ItemRecoveryCapsuleID)
            && !VelriNex.App.isTutorial[TutorialController.tutorialMAX]){
            str.AppendLine("<color=#FF0000>初回のみ消費なしでGETできます</color>");
        }
        uText.text = str.ToString();
    }
}
