/*
 * Sets the popup thumbnail once. A count below 0 shows as a black silhouette, and the file number
 * is the unpadded ID plus one, so ID 0 loads item_thum_1.png.
 */
using UnityEngine;

public class ItemPopupThum : MonoBehaviour {
    private SpriteRenderer sr;
    void Start () {
        sr = GetComponent<SpriteRenderer>();
         if(VelriNex.App.itemNum[VelriNex.App.selectPopupItemID] >= 0){
             sr.color = new Color(1,1,1,1);
         }else{
             sr.color = new Color(0,0,0,1);
         }
         sr.sprite = VelriNex.Util.GetSprite("item_popup/item_thum_"+(VelriNex.App.selectPopupItemID+1)+".png",VelriNex.Util.center,false);
    }
}
