/*
 * Shows AMoAd ads and server-hosted WebView ads, driven by values from VelriNex.Server binds. Init
 * waits for the server, builds the per-type interstitial tables, creates the WebViews, registers
 * banner and interstitial IDs, and only then sets isInited; every Show coroutine waits on that
 * flag. A native interstitial is started by ShowInterstitial, which loads it and arms a timeout,
 * and Update then either shows it once loaded or closes the indicator when the time runs out or
 * the network is gone. The WebView interstitial instead sets isPause, so Update keeps the game
 * frozen until HideWebviewInterstitial clears it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class AD_AMoAdManager : MonoBehaviour
{
    /// <summary>
    /// Singleton set in Start; any later copy destroys its own GameObject.
    /// </summary>
    public static AD_AMoAdManager ins;

    public GameObject indicator;
    /// <summary>
    /// Keys have the form "&lt;type&gt;_inter", built in Init and looked up with AdManager's
    /// interstitial_type, which must be one of these keys or the indexer throws.
    /// </summary>
    public Dictionary<string, string> interstitialSID;
    public Dictionary<string, string> webview_interstitial_file;
    public bool isRegistBanner;
    /// <summary>
    /// Same keys as interstitialSID; a value stays false when the bound SID was empty, so that type
    /// is skipped by ShowInterstitial.
    /// </summary>
    public Dictionary<string, bool> isRegistInterstitial;
    public bool isInited;

    private TimePauser timePauser;
    private WebViewObject webview_banner;
    private WebViewObject webview_interstitial;
    private ServerManager SM;
    private bool isPause;
    /// <summary>
    /// Seconds left for the current native interstitial load; above zero means a load is pending
    /// and Update counts it down.
    /// </summary>
    private float timerTimeOut;
    /// <summary>
    /// Last seen screen size; both start at 0, so the first Update always sets the WebView margins.
    /// </summary>
    private int screenW;
    private int screenH;
    private GameObject Img_Filter;
    private GameObject Bt_Close;

    public string bannerSID = string.Empty;
    public string webview_banner_file = string.Empty;
    public string targetSID = string.Empty;
    /// <summary>
    /// Default used when the "interstitial_timeout_amoad" bind is missing or not positive.
    /// </summary>
    private float intervalTimeOut = 5;

    public IEnumerator ShowBanner()
    {
        if (!isRegistBanner)
        {
            yield break;
        }

        while (!isInited)
        {
            yield return null;
        }

        AMoAdUnityPlugin.Show(bannerSID);
    }

    public IEnumerator ShowWebviewBanner()
    {
        while (!isInited)
        {
            yield return null;
        }

        webview_banner.SetVisibility(true);
        webview_banner.LoadURL(VelriNex.Server.APP_ROOT + "/" + ReplaceWebViewURL(webview_banner_file), "all");
    }

    public IEnumerator ShowInterstitial()
    {
        if (VelriNex.Server.GetBind("admode_inter") == "0")
        {
            yield break;
        }

        while (!isInited)
        {
            yield return null;
        }

        if (!isRegistInterstitial[AdManager.instance.interstitial_type])
        {
            yield break;
        }

        // If the indicator already holds this object, a load is already pending, so a second
        // request is not started.
        if (IndicatorManager.instance.ContainsObj(gameObject))
        {
            yield break;
        }

        AdManager.instance.DeactiveInterstitial(999999);
        // Arms the timeout before the load so Update begins polling on the next frame.
        timerTimeOut = intervalTimeOut;

        string sid = interstitialSID[AdManager.ins.interstitial_type];
        AMoAdUnityPlugin.LoadInterstitialAd(sid);
        IndicatorManager.instance.Show(gameObject);
        // Update only tests the load state while targetSID is non-empty.
        targetSID = sid;
    }

    public IEnumerator ShowWebviewInterstitial()
    {
        if (VelriNex.Server.GetBind("admode_inter") == "0")
        {
            yield break;
        }

        while (!isInited)
        {
            yield return null;
        }
        indicator.SetActive(true);
        // Update re-applies the pause and timeScale 0 each frame while this flag is set.
        isPause = true;
        webview_interstitial.SetVisibility(true);
        webview_interstitial.LoadURL(VelriNex.Server.APP_ROOT + "/" + ReplaceWebViewURL(webview_interstitial_file[AdManager.ins.interstitial_type]), "all");
    }

    public void HideBanner()
    {
        if (!isRegistBanner)
        {
            return;
        }

        AMoAdUnityPlugin.Hide(bannerSID);
    }

    public void HideWebviewBanner()
    {
        webview_banner.SetVisibility(false);
    }

    public void HideInterstitial()
    {
        if (VelriNex.Server.GetBind("admode_inter") == "0")
        {
            return;
        }

        // Restores the timeScale that Update set to 0 just before showing the ad.
        Time.timeScale = 1;
        AdManager.instance.DeactiveInterstitial(1);
        Debug.Log("Close Indicator From AMoAd Interstitial (HideInterstitial)");
        IndicatorManager.instance.Hide(gameObject);
        // Closes by the stored SID, then clears it so Update stops polling.
        AMoAdUnityPlugin.CloseInterstitialAd(targetSID);
        targetSID = string.Empty;
        timerTimeOut = 0;
    }

    public void HideWebviewInterstitial()
    {
        if (VelriNex.Server.GetBind("admode_inter") == "0")
        {
            return;
        }

        Time.timeScale = 1;
        webview_interstitial.SetVisibility(false);
        if (indicator.activeSelf)
        {
            indicator.SetActive(false);
        }
        isPause = false;
        timePauser.Resume();
    }

    private void Start()
    {
        if (ins == null)
        {
            ins = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(this.gameObject);
        this.gameObject.name = this.GetType().ToString();
        indicator.SetActive(false);
        isRegistBanner = false;
        // On a failed parse TryParse writes 0, so the check below also catches bad text; e.g.
        // "abc" gives 0 and then 5, "-2" gives 5, "8.5" stays 8.5.
        float.TryParse(VelriNex.Server.GetBind("interstitial_timeout_amoad"), NumberStyles.Float, CultureInfo.InvariantCulture, out intervalTimeOut);
        if (intervalTimeOut <= 0)
        {
            intervalTimeOut = 5;
        }
        StartCoroutine(Init());
    }

    /// <summary>
    /// Same cleanup as HideInterstitial, but without the admode_inter check and without
    /// CloseInterstitialAd.
    /// </summary>
    public void OnCloseInterstitial()
    {
        Debug.Log("OnCloseInterstitial");
        Time.timeScale = 1;
        AdManager.instance.DeactiveInterstitial(1);
        Debug.Log("Close Indicator From AMoAd Interstitial (OnCloseInterstitial)");
        IndicatorManager.instance.Hide(gameObject);
        targetSID = string.Empty;
        timerTimeOut = 0;
    }

    private void Update()
    {
        // Img_Filter and Bt_Close are looked up lazily with FindDeep; their Button and
        // BoxCollider2D are re-enabled every frame from the frame after they are found.
        if (isPause)
        {
            timePauser.Pause();
            if (indicator != null)
            {
                if (Img_Filter != null)
                {
                    Button button = Img_Filter.GetComponent<Button>();
                    if (button != null)
                    {
                        button.enabled = true;
                    }
                    BoxCollider2D box = Img_Filter.GetComponent<BoxCollider2D>();
                    if (box != null)
                    {
                        box.enabled = true;
                    }
                }
                else
                {
                    Img_Filter = indicator.FindDeep("Img_Filter", true);
                }

                if (Bt_Close != null)
                {
                    Button button = Bt_Close.GetComponent<Button>();
                    if (button != null)
                    {
                        button.enabled = true;
                    }
                    BoxCollider2D box = Bt_Close.GetComponent<BoxCollider2D>();
                    if (box != null)
                    {
                        box.enabled = true;
                    }
                }
                else
                {
                    Bt_Close = indicator.FindDeep("Bt_Close", true);
                }
            }
            Time.timeScale = 0;
        }

        if (timerTimeOut > 0)
        {
            // Time.deltaTime is scaled, so this countdown stands still while timeScale is 0.
            timerTimeOut -= Time.deltaTime;
            // The ad is shown only while the indicator still holds this object; if it was hidden
            // elsewhere, a loaded ad is left unshown and the timer simply runs out.
            if (targetSID != string.Empty && AMoAdUnityPlugin.IsLoadedInterstitialAd(targetSID))
            {
                if (IndicatorManager.instance.ContainsObj(gameObject))
                {
                    Time.timeScale = 0;
                    AMoAdUnityPlugin.ShowInterstitialAd(targetSID, this.gameObject.name);
                    targetSID = string.Empty;
                    timerTimeOut = 0;
                }
            }
            else if (timerTimeOut <= 0 || Application.internetReachability == NetworkReachability.NotReachable)
            {
                AdManager.instance.DeactiveInterstitial(1);
                Debug.Log("Close Indicator From AMoAd Interstitial (Update)");
                IndicatorManager.instance.Hide(gameObject);
                AMoAdUnityPlugin.CloseInterstitialAd(targetSID);
                targetSID = string.Empty;
                timerTimeOut = 0;
            }
        }

        // A size change, such as a rotation, recomputes both WebView margins from the new height.
        if (screenW != Screen.width || screenH != Screen.height)
        {
            screenW = Screen.width;
            screenH = Screen.height;
            ResetWebViewBannerMergin();
            ResetWebViewInterMergin();
        }
    }

    /// <summary>
    /// Fills the URL placeholders with escaped values; ##TID## is left as written when IDManager is
    /// absent or its trackingID is empty.
    /// </summary>
    private string ReplaceWebViewURL(string s)
    {
        s = s.Replace("##UID##",      WWW.EscapeURL(SystemInfo.deviceUniqueIdentifier));
        s = s.Replace("##TOOL##",     WWW.EscapeURL(VelriNex.App.confFileName));
        s = s.Replace("##ROOT##",     WWW.EscapeURL(VelriNex.Server.APP_ROOT_DIRECTORY));
        s = s.Replace("##LANGUAGE##", WWW.EscapeURL(VelriNex.User.languageDir));

        if (IDManager.instance != null)
        {
            if (IDManager.instance.trackingID != string.Empty)
            {
                s = s.Replace("##TID##", WWW.EscapeURL(IDManager.instance.trackingID));
            }
        }
        return s;
    }

    private void ResetWebViewBannerMergin()
    {
        if (webview_banner != null)
        {
            // Top margin of 90% of the height leaves a bottom band; at a height of 1920 the top
            // margin is 1728.
            webview_banner.SetMargins(0, 90 * Screen.height / 100, 0, 0);
        }
    }

    private void ResetWebViewInterMergin()
    {
        if (webview_interstitial != null)
        {
            // Leaves the middle 40% of the screen; at a height of 1920 each margin is 576 and 768
            // pixels stay visible.
            webview_interstitial.SetMargins(0, 30 * Screen.height / 100, 0, 30 * Screen.height / 100);
        }
    }

    private IEnumerator Init()
    {
        SM = ServerManager.instance;
        while (!SM.isServerInited)
        {
            yield return null;
        }

        timePauser = new TimePauser(new GameObject[0]);

        // Binds may arrive after isServerInited, so the table is awaited separately.
        while (VelriNex.Server.bind == null)
        {
             yield return null;
        }
        bannerSID = VelriNex.Server.GetBind("amoad_banner_sid");

        interstitialSID = new Dictionary<string, string>();
        isRegistInterstitial = new Dictionary<string, bool>();
        webview_interstitial_file = new Dictionary<string, string>();
        foreach (KeyValuePair<string, string> kvp in VelriNex.Server.bind)
        {
            // Key parsing, e.g. "amoad_stage_interstitial_sid" becomes "stage_inter".
            if (kvp.Key.IndexOf("amoad_") >= 0 && kvp.Key.IndexOf("_interstitial_sid") >= 0)
            {
                string k = kvp.Key.Replace("amoad_", string.Empty).Replace("_interstitial_sid", string.Empty) + "_inter";
                interstitialSID.Add(k, kvp.Value);
                isRegistInterstitial.Add(k, false);
            }
            else if (kvp.Key.IndexOf("amoad_") >= 0 && kvp.Key.IndexOf("_webview_interstitial_file") >= 0)
            {
                // E.g. "amoad_stage_webview_interstitial_file" becomes "stage_inter", the same key
                // form as the SID table.
                string k = kvp.Key.Replace("amoad_", string.Empty).Replace("_webview_interstitial_file", string.Empty) + "_inter";
                webview_interstitial_file.Add(k, kvp.Value);
            }
        }

        webview_banner_file = VelriNex.Server.GetBind("amoad_webview_banner_file");
        webview_banner = new GameObject("WebViewObject").AddComponent<WebViewObject>();
        DontDestroyOnLoad(webview_banner);
        webview_banner.Init((msg) =>
        {
            Debug.Log(string.Format("CallFromJS[{0}]", msg));
        }, false);
        ResetWebViewBannerMergin();
        webview_banner.SetVisibility(false);
        // Registers the banner only when a SID is bound; isRegistBanner then gates ShowBanner and
        // HideBanner.
        if (bannerSID != string.Empty)
        {
            AMoAdUnityPlugin.Register(
                bannerSID,
                AMoAdUnityPlugin.BannerSize.B320x50,
                AMoAdUnityPlugin.HorizontalAlign.Center,
                AMoAdUnityPlugin.VerticalAlign.Bottom,
                AMoAdUnityPlugin.AdjustMode.Responsive,
                AMoAdUnityPlugin.RotateTransition.FlipFromLeft,
                AMoAdUnityPlugin.ClickTransition.Jump,
                "amoad_panel.png",
                0,
                0,
                AMoAdUnityPlugin.AndroidRotateTransition.None,
                AMoAdUnityPlugin.AndroidClickTransition.None,
                30000);
            isRegistBanner = true;
        }

        // With interstitials off, no interstitial WebView is created and webview_interstitial
        // stays null, which ResetWebViewInterMergin checks for.
        if (VelriNex.Server.GetBind("admode_inter") == "0")
        {
            isInited = true;
            yield break;
        }

        // 登録 From WebViewObject
        webview_interstitial = new GameObject("WebViewObject").AddComponent<WebViewObject>();
        DontDestroyOnLoad(webview_interstitial);
        webview_interstitial.Init((msg) =>
        {
            Debug.Log(string.Format("CallFromJS[{0}]", msg));
        }, false);
        ResetWebViewInterMergin();
        webview_interstitial.SetVisibility(false);

        // 登録 From AMoAd
        foreach (KeyValuePair<string, string> kvp in interstitialSID)
        {
            // Empty SIDs are not registered and keep their false flag.
            if (kvp.Value != string.Empty)
            {
                AMoAdUnityPlugin.RegisterInterstitialAd(kvp.Value, 30000);
                isRegistInterstitial[kvp.Key] = true;
            }
        }
        // Set last, so the waiting Show coroutines resume only after all registration is done.
        isInited = true;
    }
}
