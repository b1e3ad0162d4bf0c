using UnityEngine;
using System.Collections.Generic;

//通信中インジケータ。表示を頼んだもの(GameObjectか文字列)が残っている間は表示中
public class IndicatorManager
{
    public static IndicatorManager instance = new IndicatorManager();

    public HashSet<object> owners = new HashSet<object>();

    public void Show(GameObject owner)
    {
        owners.Add(owner);
    }

    public void Show(string owner)
    {
        owners.Add(owner);
    }

    public void Hide(GameObject owner)
    {
        owners.Remove(owner);
    }

    public void Hide(string owner)
    {
        owners.Remove(owner);
    }

    public bool ContainsObj(GameObject owner)
    {
        return owners.Contains(owner);
    }
}
