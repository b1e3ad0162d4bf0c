/*
 * Shows or hides the item popup's buy button based on how many of the selected item are owned,
 * rechecking whenever that count changes.
 */
using UnityEngine;

public class ItemButtonBuy : MonoBehaviour {
    private SpriteRenderer sr;
    private BoxCollider2D bc;
    private int num;
    void Start () {
        sr = this.GetComponent<SpriteRenderer>();
        bc = this.GetComponent<BoxCollider2D>();
        num = VelriNex.App.itemNum[VelriNex.App.selectPopupItemID];
        UpdateBuyButton();
    }
    void Update () {
        if(num == VelriNex.App.itemNum[VelriNex.App.selectPopupItemID])return;
        num = VelriNex.App.itemNum[VelriNex.App.selectPopupItemID];
        UpdateBuyButton();
    }

     private void UpdateBuyButton(){
        int maxItemNum=0;
        // Column 5 of the item row is the purchase limit, and -1 means unlimited. A value that
        // fails to parse leaves 0, which hides the button for any count of 0 or more.
        int.TryParse(VelriNex.App.item[VelriNex.App.selectPopupItemID][5],out maxItemNum);
        if(maxItemNum == -1) {
          maxItemNum = int.MaxValue;
        }
        Debug.Log(maxItemNum);
        // A count of -1, or one at or above the limit, makes the button fully transparent and
        // turns off its collider so it cannot be tapped.
        if(VelriNex.App.itemNum[VelriNex.App.selectPopupItemID] == -1
        || VelriNex.App.itemNum[VelriNex.App.selectPopupItemID] >= maxItemNum){
            sr.sprite = Resources.Load<Sprite>("Image/UI/bt_buy");
            sr.color = new Color(0, 0, 0, 0);
            bc.enabled = false;
        }else{
            sr.sprite = Resources.Load<Sprite>("Image/UI/bt_buy");
            sr.color = new Color(1, 1, 1, 1);
            bc.enabled = true;
        }
    }
}
