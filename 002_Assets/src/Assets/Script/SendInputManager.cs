/*
 * Forwards a button click by method name to the scene object named InputManager, optionally with
 * one string or integer argument.
 */
using UnityEngine;
using VelriNex;

//汎用的なInputManagerの呼び出しに使用
//通常のボタンはこっち
//InputManagerにはボタン単位の特殊処理を書く
public class SendInputManager : MonoBehaviour
{
    public string method;
    public bool isParam = false;
    public string param = string.Empty;
    public int p;

    public void OnClick()
    {
        GameObject InputManager = GameObject.Find("InputManager");
        if (!isParam)
        {
            InputManager.SendMessage(method);
        }
        else
        {
            //もしパラメータが文字列だったら
            if (param != string.Empty)
            {
                InputManager.SendMessage(method, param);
            }
            //でなければ数字
            else
            {
                InputManager.SendMessage(method, p);
            }
        }
    }
}
