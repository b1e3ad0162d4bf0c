/*
 * Keeps a list of open dialogs, each with a unique id, the button labels and a callback, and draws
 * nothing itself. The Show methods add an entry and return its id. Press removes the entry and
 * calls its callback, and DissmissDialog removes it without calling anything. Only the first
 * instance stays; any later one destroys its own object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//ダイアログ。開いているものはdialogsに残り、Pressで答えるまで待つ
public class DialogManager : MonoBehaviour
{
    public static DialogManager instance = null;

    public class Dialog
    {
        public int id;
        public bool isSelect;//true:YES/NO false:CLOSEのみ
        public string title;
        public string message;
        public string yes;
        public string no;
        public string close;
        public Action<bool> callback;
    }

    public List<Dialog> dialogs = new List<Dialog>();

    string yesLabel = "YES";
    string noLabel = "NO";
    string closeLabel = "CLOSE";
    int lastID = 0;

    void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        gameObject.name = GetType().ToString();
    }

    public void SetLabel(string yes, string no, string close)
    {
        yesLabel = yes;
        noLabel = no;
        closeLabel = close;
    }

    public int ShowSubmitDialog(string message, Action<bool> callback)
    {
        return Show(false, string.Empty, message, callback);
    }

    public int ShowSubmitDialog(string title, string message, Action<bool> callback)
    {
        return Show(false, title, message, callback);
    }

    public int ShowSelectDialog(string message, Action<bool> callback)
    {
        return Show(true, string.Empty, message, callback);
    }

    public int ShowSelectDialog(string title, string message, Action<bool> callback)
    {
        return Show(true, title, message, callback);
    }

    int Show(bool isSelect, string title, string message, Action<bool> callback)
    {
        Dialog d = new Dialog();
        // Ids start at 1 and only grow, so a closed dialog's id is never handed out again and a
        // stale Press finds nothing.
        d.id = ++lastID;
        d.isSelect = isSelect;
        d.title = title;
        d.message = message;
        // The labels are copied when the dialog is shown, so a later SetLabel leaves open dialogs
        // unchanged.
        d.yes = yesLabel;
        d.no = noLabel;
        d.close = closeLabel;
        d.callback = callback;
        dialogs.Add(d);
        Debug.Log("Dialog " + d.id + ":" + title + ":" + message);
        return d.id;
    }

    //ボタンを押した時と同じ(CLOSEのみのダイアログはtrue)
    public void Press(int id, bool yes)
    {
        Dialog d = dialogs.Find(x => x.id == id);
        // An unknown or already answered id does nothing.
        if (d == null)
        {
            return;
        }
        // The dialog is removed before its callback runs, so the callback can open a new dialog or
        // press another id without finding this one.
        dialogs.Remove(d);
        if (d.callback != null)
        {
            d.callback(yes || !d.isSelect);
        }
    }

    //答えずに閉じる
    public void DissmissDialog(int id)
    {
        dialogs.RemoveAll(x => x.id == id);
    }
}
