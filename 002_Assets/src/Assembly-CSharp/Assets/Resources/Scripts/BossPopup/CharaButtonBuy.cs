/*
 * Shows or hides the buy button for the selected popup character by checking its charaNum entry
 * each frame and refreshing only when that value changes.
 */
using UnityEngine;

public class CharaButtonBuy : MonoBehaviour {

  SpriteRenderer sr;
  BoxCollider2D bc;
  int num;
  
	// Use this for initialization
	void Start () {
    sr = GetComponent<SpriteRenderer> ();
    bc = GetComponent<BoxCollider2D> ();
    num = VelriNex.App.charaNum[VelriNex.App.selectPopupCharaID];
    UpdateBuyButton (  );
	}
	
	// Update is called once per frame
	void Update () {
    if( num != VelriNex.App.charaNum[VelriNex.App.selectPopupCharaID] )
    {
      num = VelriNex.App.charaNum[VelriNex.App.selectPopupCharaID];
      UpdateBuyButton (  );
    }
	}
  
  
  void UpdateBuyButton (  )
  {
    // A value of -1 makes the sprite fully transparent and disables the collider, and any other
    // value shows it opaque with the collider on.
    if( VelriNex.App.charaNum[VelriNex.App.selectPopupCharaID] == -1 )
    {
      sr.sprite = Resources.Load<Sprite>("Image/UI/bt_buy");
      sr.color = new Color ( 0, 0, 0, 0 );
      bc.enabled = false;
    }
    else
    {
      sr.sprite = Resources.Load<Sprite>("Image/UI/bt_buy");
      sr.color = new Color ( 1, 1, 1, 1 );
      bc.enabled = true;
    }
  }
}
