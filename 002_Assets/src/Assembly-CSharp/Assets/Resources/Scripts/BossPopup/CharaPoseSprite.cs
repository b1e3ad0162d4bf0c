/*
 * Sets the popup sprite to pose 0, 1 or 2 using "chara/{name}{two-digit num}_{pose}.png". Bosses
 * use "boss" and id+1, and characters use their name and evolution level+1, e.g. the attack pose
 * of boss id 4 gives chara/boss05_1.png.
 */
using UnityEngine;

public class CharaPoseSprite : MonoBehaviour {

  void ChangeSpriteWalk () { ChangeSprite(0); }

  void ChangeSpriteAttack () { ChangeSprite(1); }

  void ChangeSpriteDestroy () { ChangeSprite(2); }

  void ChangeSprite ( int pose )
  {
    int id = VelriNex.App.selectPopupCharaID;
    string name = "boss";
    int num = id + 1;
    if( VelriNex.App.selectPopupCharaType == 0 )
    {
      name = VelriNex.App.charaName[id % VelriNex.App.charaName.Length];
      num = VelriNex.Calc.EvoLevel(VelriNex.App.charaNum[id]) + 1;
    }
    GetComponent<SpriteRenderer>().sprite = VelriNex.Util.GetSprite(
      string.Format("chara/{0}{1:D2}_{2}.png", name, num, pose), VelriNex.Util.center, false);
  }
}
