/*
 * Tracks who asked for the indicator in a set, so repeated Show calls by one owner count once and
 * a single Hide from that owner removes it.
 */
using UnityEngine;
using System.Collections.Generic;

//通信中インジケータ。表示を頼んだもの(GameObjectか文字列)が残っている間は表示中
public class IndicatorManager
{
    public static IndicatorManager instance = new IndicatorManager();

    HashSet<object> owners = new HashSet<object>();

    public void Show(object owner)
    {
        owners.Add(owner);
    }

    public void Hide(object owner)
    {
        owners.Remove(owner);
    }

    public bool ContainsObj(GameObject owner)
    {
        return owners.Contains(owner);
    }
}
