/*
 * Init builds a "DamageDispNum"-tagged object at pos, with a Text that shows the given string and
 * a DamageDispNum component.
 */
using UnityEngine;
using UnityEngine.UI;

//ダメージ数字(DamageDispNum)を出す
public class DamageDisp
{
  public static DamageDisp instance = new DamageDisp();

  public void Init(string text, Vector3 pos)
  {
    GameObject go = new GameObject("DamageDispNum");
    go.tag = "DamageDispNum";
    go.transform.position = pos;
    go.AddComponent<Text>().text = text;
    go.AddComponent<DamageDispNum>();
  }
}
