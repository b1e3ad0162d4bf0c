using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VelriNex;

/// <summary>
/// Kept alive across scenes as a single instance: Awake destroys any later copy, so instance keeps
/// pointing at the first one.
/// </summary>
public class SNSManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; ActionSend reports success through this field, so a SNSManager must have
    /// awoken before any share is sent.
    /// </summary>
    public static SNSManager instance;

    // 共有（基本機能）
    public void Share(string text, string url, string imagePath = "")
    {
        share (text, url, imagePath);
    }
    // 共有（大元のFBに投稿する）
    public void PostToFacebook(string text, string url, string imagePath = "")
    {
        AdManager.ins.DeactiveInterstitial (1f);
        onPostToFacebook (text, url, imagePath);
    }
    // 共有（大元のTwitterに投稿する）
    public void PostToTwitter(string text, string url, string imagePath = "")
    {
        AdManager.ins.DeactiveInterstitial (1f);
        onPostToTwitter (text, url, imagePath);
    }
    // 共有（大元のLINEに投稿する）
    public void PostToLINE(string text, string url, string imagePath = "")
    {
        AdManager.ins.DeactiveInterstitial(1f);
        // Only the server value "1" lets the image through; any other value, unset included, sends
        // a text-only LINE message.
        if (VelriNex.Server.GetBind("is_line_using_image") == "1")
        {
            onPostToLINE(text, url, imagePath);
        }
        else
        {
            onPostToLINE(text, url, string.Empty);
        }
    }

    //投稿制限処理(コールバックは制限時はfalseが入る)
    public IEnumerator LimitCall(string actionKey ,Action<bool> callback,bool showDialogOnOver = false)
    {
        //サーバの時間格納
        yield return StartCoroutine(ServerManager.instance.GetNowTime( res => { } ));
        // GetNowTime fills ServerManager.instance.time; an empty value means the fetch failed, and
        // the callback gets false without touching any stored count.
        if(ServerManager.instance.time == string.Empty)
        {
            Debug.Log("時間取得に失敗.");
            callback(false);
            yield break;
        }

        //今の回数をプレイヤプレフスから取得
        int nowCallCnt = 0;
        // Count and reset time are stored under keys suffixed with actionKey, so each action is
        // limited on its own; a missing key starts the count at 0.
        string key = "callcnt_" + actionKey;
        if (PlayerPrefs.HasKey(key))
        {
            nowCallCnt = PlayerPrefs.GetInt(key);
        }
        
        long nowTime = 0;
        long.TryParse(ServerManager.instance.time,out nowTime);
        
        long oldTime = 0 ;
        key = "oldtime_"  + actionKey;
        if(PlayerPrefs.HasKey(key))
        {
            // This holds the point at which the count may reset, stored as now plus the _diff_time
            // seconds on each allowed call, not the time of the last call.
            long.TryParse(PlayerPrefs.GetString(key),out oldTime);
        }
        
        int callLimit = 0;
        // A missing or non-numeric limit leaves callLimit at 0, so every call fails the nowCallCnt
        // < callLimit test below.
        int.TryParse(Server.GetBind("limit" + actionKey + "_limit"),out callLimit);
        
        long a = 0;
        long b = 0;

        key = "limit" + actionKey + "_diff";
        

        // Both times become numbers by formatting them with the server's _diff pattern and parsing
        // the digits, so a and b compare only the fields that pattern keeps. With pattern
        // yyyyMMddHH and a stored reset point in a later hour, a < b and the count is kept. A
        // pattern producing non-digits parses to 0 and the call fails.
        long.TryParse(UNIX_EPOCH.AddSeconds(nowTime).ToString(Server.GetBind(key)),out a);
        long.TryParse(UNIX_EPOCH.AddSeconds(oldTime).ToString(Server.GetBind(key)),out b);
        if( a == 0 || b == 0 ){
            
            Debug.Log("データの取得に失敗");
            callback(false);
            yield break;
        }

        Debug.Log ("a:" + a + "/b:" + b +"");
        // Reaching the stored reset point restarts the count. Example: with limit 3 and count 3, a
        // < b refuses the call, while a >= b resets the count to 0 and allows it.
        if( a >= b){
            nowCallCnt = 0;
        }
        
        long dt = 0;

        if(nowCallCnt < callLimit)
        {
            nowCallCnt++;

            // The callback runs before oldtime_ and callcnt_ are written, so code inside it still
            // sees the previous stored values.
            callback(true);
            key = "limit"+ actionKey +"_diff_time";
            // Each allowed call moves the reset point to now plus _diff_time seconds; an unset
            // value gives dt 0 and stores the current time itself.
            long.TryParse(Server.GetBind(key) , out dt);
            
            key = "oldtime_"  + actionKey;
            PlayerPrefs.SetString(key, "" + (nowTime + dt) );

        }else{
            //超えていたらお知らせする
            callback(false);

            if(showDialogOnOver)
            {
                DialogManager.instance.SetLabel("YES","NO","CLOSE");
                // The message is chosen by User.languageFile. %next_time% becomes the stored reset
                // point in the _next_time_range format, and %newline% becomes the platform line
                // break; the dialog result is ignored.
                DialogManager.instance.ShowSubmitDialog(Server.GetBind("limit"+ actionKey + "_limit_mes_" + User.languageFile).Replace("%next_time%",UNIX_EPOCH.AddSeconds(oldTime).ToString(Server.GetBind("limit" + actionKey + "_next_time_range"))).Replace("%newline%",Environment.NewLine) , (res) => 
                {
                });
            }
        }

        key = "callcnt_"  + actionKey;
        // Saved on both branches; a refused call writes its count back unchanged.
        PlayerPrefs.SetInt(key,nowCallCnt);
        
        
    }
    
    //投稿制限処理ShareCall専用
    public IEnumerator limitCallShare(Action<bool> callback)
    {
         //サーバの時間格納
        yield return StartCoroutine(ServerManager.instance.GetNowTime( res => { } ));
        if(ServerManager.instance.time == string.Empty)
        {
            Debug.Log("時間取得に失敗.");
            callback(false);
            yield break;
        }
        //今の回数をプレイヤプレフスから取得
        int nowCallCnt = 0;
        // Shares use the keys nowCallCnt and oldTime, separate from LimitCall's callcnt_Share and
        // oldtime_Share, although both read the same limitShare_ server values.
        if (PlayerPrefs.HasKey("nowCallCnt"))
        {
            nowCallCnt = PlayerPrefs.GetInt("nowCallCnt");
        }

        long nowTime = 0;
        long.TryParse(ServerManager.instance.time,out nowTime);
        long oldTime = 0 ;
        if(PlayerPrefs.HasKey("oldTime"))
        {
            long.TryParse(PlayerPrefs.GetString("oldTime"),out oldTime);
        }
        
        int callLimit = 0;
        int.TryParse(Server.GetBind("limitShare_limit"),out callLimit);
        

        long a = 0;
        long b = 0;
        long.TryParse(UNIX_EPOCH.AddSeconds(nowTime).ToString(Server.GetBind("limitShare_diff")),out a);
        long.TryParse(UNIX_EPOCH.AddSeconds(oldTime).ToString(Server.GetBind("limitShare_diff")),out b);
        if( a == 0 || b == 0 ){
            Debug.Log("データの取得に失敗");
            callback(false);
            yield break;
        }
        Debug.Log ("a:" + a + "/b:" + b +"");
        if( a >= b){
            nowCallCnt = 0;
        }
        
        long dt = 0;

        // The window rule is the same as in LimitCall, except that the over-limit dialog is always
        // shown here.
        if(nowCallCnt < callLimit)
        {
            nowCallCnt++;

            callback(true);
            long.TryParse(Server.GetBind("limitShare" + "_diff_time") , out dt);
            
            PlayerPrefs.SetString("oldTime", "" + (nowTime + dt));
            
        }else{
        //超えていたらお知らせする
            callback(false);
            DialogManager.instance.SetLabel("YES","NO", "CLOSE");
            DialogManager.instance.ShowSubmitDialog(Server.GetBind("limitShare_limit_mes_" + User.languageFile).Replace("%next_time%",UNIX_EPOCH.AddSeconds(oldTime).ToString(Server.GetBind("limitShare_next_time_range"))).Replace("%newline%",Environment.NewLine) , (res) => 
            {
            });
        }

        PlayerPrefs.SetInt("nowCallCnt",nowCallCnt);
    }

    // 投稿制限なしで共有処理を行う
    public void OnNonLimitShare()
    {
        // 通常投稿
        ShareProcess();
        
        //シェア用一時データを初期化
        ShareDataInit();
    }

    /// <summary>
    /// "OK" runs the share limit and may grant the boost award, while "Cancel" and any other status
    /// only clear the boost flag. ShareDataInit runs inside the coroutine callback, so
    /// App.isPostBoost stays set until the limit check ends, including when it fails.
    /// </summary>
    public void OnPostFacebook(string status) {
        Debug.Log("OnPostFacebook " + status);
        if (status == "OK") {
            //投稿制限処理
            StartCoroutine(limitCallShare( resLimitCallShare => {
                if(resLimitCallShare)
                {
                    // 通常投稿
                    ShareProcess();
                }
                //シェア用一時データを初期化
                ShareDataInit();
            }));
        } else if (status == "Cancel") {
            Debug.Log("OnPostFacebook Cancel");
            //シェア用一時データを初期化
            ShareDataInit();
        } else {
            Debug.Log("OnPostFacebook NotFound");
            //シェア用一時データを初期化
            ShareDataInit();
        }
    }
    /// <summary>
    /// Same flow as OnPostFacebook, for the Twitter package.
    /// </summary>
    public void OnPostTwitter(string status) {
        Debug.Log("OnPostTwitter " + status);
        if (status == "OK") {
            //投稿制限処理
            StartCoroutine(limitCallShare( resLimitCallShare => {
                if(resLimitCallShare)
                {
                    // 通常投稿
                    ShareProcess();
                }
                //シェア用一時データを初期化
                ShareDataInit();
            }));
        } else if (status == "Cancel") {
            Debug.Log("OnPostTwitter Cancel");
            //シェア用一時データを初期化
            ShareDataInit();
        } else {
            Debug.Log("OnPostTwitter NotFound");
            //シェア用一時データを初期化
            ShareDataInit();
        }
    }
    /// <summary>
    /// Same flow as OnPostFacebook, called after a LINE URL is opened.
    /// </summary>
    public void OnPostLINE(string status) {
        Debug.Log("OnPostLINE " + status);
        if (status == "OK") {
            //投稿制限処理
            StartCoroutine(limitCallShare( resLimitCallShare => {
                if(resLimitCallShare)
                {
                    // 通常投稿
                    ShareProcess();
                }
                //シェア用一時データを初期化
                ShareDataInit();
            }));
        } else if (status == "Cancel") {
            Debug.Log("OnPostLINE Cancel");
            //シェア用一時データを初期化
            ShareDataInit();
        } else {
            Debug.Log("OnPostLINE NotFound");
            //シェア用一時データを初期化
            ShareDataInit();
        }
    }
    private void ShareDataInit()
    {
        // Clearing right after ShareProcess is harmless, because ShareProcess reads the flag
        // before LateShare starts waiting.
        App.isPostBoost = false;
    }
    private void ShareProcess()
    {
        // Without an active boost, a passing share grants nothing.
        if(App.isPostBoost)
        {
            // ブースト期間中
            StartCoroutine(LateShare());
        }
    }
    private IEnumerator LateShare()
    {
        // The delay comes before the chip amount is read; an unset or non-numeric shareChip sends
        // 0.
        yield return new WaitForSeconds(1.0f);
        int chip = 0;
        int.TryParse(Server.GetBind("shareChip"),out chip);

        ServerManager.instance.ChipAPI("share", chip, (res) => {
            // The review checkpoint runs only in the ChipAPI callback, after the server replies.
            ReviewManager.instance.CheckPoint_Share();
        });

    }
    void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            gameObject.name = "SNSManager";
        }
    }

    //--------------------------------------------------------------
    //自作
    //--------------------------------------------------------------
    private static DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 9, 0, 0, DateTimeKind.Utc);


    //---------------------------------------------------------------
    // 基本機能
    //---------------------------------------------------------------

    private void share(string text, string url, string imagePath) 
    {
        ActionSend(text, url, imagePath, null);
        // With no target package, ActionSend reports nothing itself, so this call sends the
        // generic share through the Facebook success path and its limit.
        OnPostFacebook("OK");
    }

    private void onPostToFacebook(string text, string url, string imagePath) 
    {
        // The image path is dropped here, so the Facebook intent is always text/plain.
        ActionSend(text, url, string.Empty, "com.facebook.katana");
    }

    private void onPostToTwitter(string text, string url, string imagePath) 
    {
        ActionSend(text, url, imagePath, "com.twitter.android");
    }
    
    private void onPostToLINE(string text, string url, string imagePath)
    {
        text = WWW.EscapeURL(text, System.Text.Encoding.UTF8);
        url = WWW.EscapeURL(url, System.Text.Encoding.UTF8);
        string baseUrl = "",x ,y;
        if (string.IsNullOrEmpty(imagePath))
        {
            baseUrl = "text"; // text or image
            y = text;
            // Text mode sends the text, followed by " - " and the link when a URL is given.
            if (!string.IsNullOrEmpty(url)) y += " - " + url;
            x = string.Format("line://msg/{0}/{1}", baseUrl, y);
            Debug.Log("Open LINE A");
            Application.OpenURL(x);
        }
        else
        {
            baseUrl = "image"; // image
            y = imagePath;
            // imagePath is appended directly after "image" with no separator added.
            x = string.Format("line://msg/{0}{1}", baseUrl, y);
            Debug.Log("Open LINE B");
            Application.OpenURL(x);
        }
        // Success is reported as soon as the URL is opened, without waiting for any result from
        // LINE.
        OnPostLINE("OK");
    }


    //---------------------------------------------------------------
    // 基本機能（Android）
    //---------------------------------------------------------------

    private void ActionSend(string text, string url, string imagePath, string packageName) {
        using (AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent", new object[0])) {
            intent.Call<AndroidJavaObject>("setAction", new object[]{"android.intent.action.SEND"});
            // The MIME type follows whether an image is attached: text/plain without one,
            // image/png with one.
            intent.Call<AndroidJavaObject>("setType", new object[]{string.IsNullOrEmpty(imagePath)? "text/plain": "image/png"});

            // With a package set, only that app receives the intent; with null or empty, any app
            // handling SEND can.
            if (!string.IsNullOrEmpty(packageName)) {
                intent.Call<AndroidJavaObject>("setPackage", new object[]{packageName});
            }

            if (!string.IsNullOrEmpty(url)) {
                // A tab joins text and URL; a null text with a URL still yields a text extra that
                // starts with the tab.
                text = text + "\t" + url;
            }
            if (!string.IsNullOrEmpty(text)) {
                intent.Call<AndroidJavaObject>("putExtra", new object[]{"android.intent.extra.TEXT", text});
            }

            if (!string.IsNullOrEmpty(imagePath)) {
                AndroidJavaClass uri = new AndroidJavaClass("android.net.Uri");
                // The image is attached as a file Uri built from imagePath with Uri.fromFile.
                AndroidJavaObject file = new AndroidJavaObject("java.io.File", new object[]{imagePath});
                intent.Call<AndroidJavaObject>("putExtra", new object[]{
                        "android.intent.extra.STREAM", uri.CallStatic<AndroidJavaObject>("fromFile", new object[]{file})});
            }
            // startActivity below launches this chooser, which has an empty title, not the intent
            // directly.
            AndroidJavaObject chooser = intent.CallStatic<AndroidJavaObject>(
                "createChooser", new object[] {intent, ""});
            chooser.Call<AndroidJavaObject>(
                "putExtra", new object[] {"android.intent.extra.EXTRA_INITIAL_INTENTS", intent});

            // The current activity is looked up once through UnityPlayer and cached in the static
            // fields for later calls.
            if (activity == null) {
                if (clazz == null) clazz = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                activity = clazz.GetStatic<AndroidJavaObject>("currentActivity");
            }
            activity.Call("startActivity", new object[]{chooser});

            Debug.Log("Open Package:" + packageName);
            // For the Facebook and Twitter packages, success is reported right after the chooser
            // starts, which runs the share limit.
            if (packageName == "com.facebook.katana") {
                instance.OnPostFacebook("OK");
            }
            if (packageName == "com.twitter.android") {
                instance.OnPostTwitter("OK");
            }
        }
     }
     /// <summary>
     /// Static Java references filled on the first ActionSend and shared by every later call.
     /// </summary>
     static AndroidJavaObject clazz = null, activity = null;
}
