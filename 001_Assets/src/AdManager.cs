/*
 * Runs one persistent MonoBehaviour that picks banner and interstitial ads by server-configured
 * weights, limits how often reward actions may run, and keeps a clock that advances from a server
 * time value. Start keeps the first instance. Init waits for server config and the network
 * managers, parses counters, requests the startup interstitial and queues a time fetch. Update
 * handles the request queue one entry per frame, counts down the pause and delay timers, fires the
 * chosen interstitial once delayInter runs out, and rotates the banner whenever gameTime passes
 * oldBannerTime. IUpdate advances gameTime each frame and drives the limit and cheat alert dialogs
 * and their auto-exit times.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;
using VelriNex;
using System.Globalization;

public class AdManager : MonoBehaviour, IRecieverMessage
{
	/// <summary>
	/// Set by the first instance in Start; any later copy destroys itself, so instance returns null
	/// until that first Start has run.
	/// </summary>
	public static AdManager ins = null;

    public static AdManager instance
    {
        get
        {
            return ins;
        }
    }

	public bool isInited = false;
	/// <summary>
	/// Passed by ShowTotalProdInter as the interstitial callback, so it runs through
	/// DelayInterCallback once that interstitial is shown, skipped or hidden.
	/// </summary>
	public System.Action OnShowTotalProdInter;

	///全てのバナーIDの配列
    readonly string[] bannerTypeNames = {
        "admob",
        "amoad",
        "amoad_webview",
        "noah",
        "adstir",
        "adstir_googleadx",
    };
    /// 全てのインタースティシャルのIDの配列
    readonly string[] interTypeNames = {
        "admob",
        "amoad",
        "amoad_webview",
        "chartboost",
        "chartboost_video",
        "adstir",
        "adstir_video",
        "adstir_googleadx",
        "noah_video",
        "admob_video",
    };
    /// <summary>
    /// The array positions are the ids used everywhere else: bannerTypeNames index i matches case i
    /// in HideBanner and ShowBannerByType, and interTypeNames index i matches case i in
    /// ShowInterByType, so adding or reordering names must keep those switches aligned.
    /// </summary>
    readonly int BANNER_TYPE_NOAH = 3;

    /// <summary>
    /// Filled by string.Format with User.languageFile and a network name; the inter key also takes
    /// the interstitial type without its "_inter" suffix, so "tap_inter" and language X look up
    /// inter_rate_X_tap_ followed by the network name.
    /// </summary>
    readonly string BANNER_RATE_KEY = "banner_rate_{0}_{1}";
    readonly string INTER_RATE_KEY = "inter_rate_{0}_{1}_{2}";
    readonly string BANNER_AD_SWITCHING_SECONDS_KEY = "banner_ad_switching_seconds";

	/// <summary>
	/// The range key holds "|"-separated "low-high" pairs and the count key holds "|"-separated
	/// thresholds; Init parses both, and threshold i belongs to range i.
	/// </summary>
	readonly string AI_RANGE_KEY = "autoprod_interstitial_range";
    readonly string AI_CNT_KEY = "autoprod_interstitial_cnt";
    readonly string PAUSE_CNT_KEY = "pause_interstitial_cnt";
	

    readonly string URL_TIME = "https://time-server.example/api/time.php";

    /// <summary>
    /// Formatted in _InitTotalProdInter with the app root, the language directory and "CSVAndroid"
    /// to build the address of the total-production target list.
    /// </summary>
    readonly string PATH_MASTER_TOTAL_PROD_INTER = "{0}/{1}/{2}/MasterTotalProdInter.csv";
    /// <summary>
    /// ConfirmLimitAction adds gameTime seconds to this base and formats the result as
    /// yyyyMMddHHmmss, so two moments can be compared as plain long numbers.
    /// </summary>
    readonly System.DateTime UNIX_EPOCH = new System.DateTime(1970, 1, 1, 9, 0, 0, System.DateTimeKind.Local);

    /// インタースティシャルの種類
    [System.NonSerialized]
    public string interstitial_type = "start_inter";

    /// <summary>
    /// Recomputed on every ShowBanner pass; when false, banner index 3 gets no weight and can't be
    /// picked.
    /// </summary>
    public bool ableShowNoahBanner = true;
    //noah is hide for close banner

    List<RequestData> requestQueue = new List<RequestData>();

    /// <summary>
    /// Dialog ids returned by DialogManager, or -1 while no dialog is open; the alert methods use
    /// them to avoid opening a second dialog, and IUpdate uses them to dismiss an open dialog once
    /// its show window has passed.
    /// </summary>
    private int cheatAlertID = -1;
    private int limitAlertID = -1;

    /// <summary>
    /// baseTime and gameTime are in seconds; gameTime is reset from each time response and then
    /// advanced by SyncTimer, with deviceTime holding the realtimeSinceStartup of the last advance.
    /// </summary>
    public long baseTime;
	public long gameTime;
    public float deviceTime;

    /// <summary>
    /// When true, ShowBanner pauses banners, ShowInterstitial blocks interstitials for 9999
    /// seconds, and VerifyOrder and ShowRewardVideo refuse every order.
    /// </summary>
    public bool noAD = false;

	/// <summary>
	/// The ShowInterval fields are absolute gameTime values up to which IUpdate keeps the dialog
	/// up, the AutoExit fields are absolute gameTime values at which the app quits (0 means never),
	/// and the old...DialogTime fields allow one dialog request per game second.
	/// </summary>
	public long cheatAlertShowInterval;
	public long cheatAlertAutoExit;
	public long oldCheatAlertDialogTime;
	public long limitAlertShowInterval;
	public long limitAlertAutoExit;
	public long oldLimitAlertDialogTime;
    /// バナーを表示するかどうかのフラグ
    private bool isShowBanner = true;
    /// 古い広告の種類
    private int oldShowBannerID = -1;
    /// 現在の広告の種類
    private int nowShowBannerID = -1;
    /// マスターから取得したバナーの広告が切り替わる時間
    private int bannerAdSwitchingSeconds = 0;

    /// <summary>
    /// gameTime starts at 0 and moves only through SyncTimer or a time response, so the first
    /// banner rotation in Update waits until gameTime is past 1.
    /// </summary>
    private long oldBannerTime = 1;
    /// バナーの広告の処理中かどうか
    private bool isBannerChangeTransaction = false;


    /// <summary>
    /// A non-empty selectAdInterType marks an interstitial waiting in Update; selectAdInter is its
    /// index in interTypeNames.
    /// </summary>
    private string selectAdInterType = string.Empty;
    private int selectAdInter = 0;
    /// <summary>
    /// Seconds left before the pending interstitial is shown; Init loads it from "delay_inter_time"
    /// and ShowInterstitial raises it to 0.1 when it is 0 or less, so a pick always waits at least
    /// one frame.
    /// </summary>
    private float delayInter = 0;
    /// <summary>
    /// Holds one pending callback; a new ShowInterstitial call with a callback replaces any older
    /// one that has not run yet.
    /// </summary>
    private System.Action delayCallback;
    /// <summary>
    /// While above 0, banners stay hidden, ShowInterstitial hides instead of showing, and
    /// ShowTotalProdInter ignores calls; Update resumes banners when it runs out.
    /// </summary>
    private float interDeactiveTimer = 0f;

    /// 自動でインタースティシャルを表示する範囲の配列
    int[] autoProdRange = null;
    /// どのタイミングで自動生産のインタースティシャルを表示するかの配列
    int[] autoProdCntMAX = null;
    /// 現在の自動生産の回数
    int[] autoProdCnt = null;
    /// ポーズをい何回行ったか
    int pauseCnt = 0;
    /// どのタイミングでポーズのインタースティシャルを表示するか
    int pauseCntMAX = 1;

    /// <summary>
    /// Targets load once through a queued request; totalProdLv is the index of the next target to
    /// reach, totalProdMax how many targets parsed, and totalProdOld the last target passed.
    /// </summary>
    bool initedTotalProdInter = false;
    double totalProdOld = 0f;
    double[] totalProdTarget = null;
    int totalProdLv = 0;
    int totalProdMax = 0;

    /// 現在のタップ数
    int tapCnt = 0;
    /// どのタイミングでタップのインタースティシャルを表示するか
    int tap_interstitial_cnt = 50;

    /// キャロット用KEY
    string careward_key = string.Empty;
    /// タップジョイステージ用KEY
    string tapjoy_stage_cpe = string.Empty;

    static System.Action<bool> dy = null;
    public AdConfig adConfig = new AdConfig();

    /// <summary>
    /// The network name picked by the last non-cached GetRewardVideoOrder call, returned as it is
    /// when useCache is true.
    /// </summary>
    public static string cacheRewardVideoOrder = string.Empty;

    /// 広告を表示しないフラグが一つでも立っている時は表示しないフラグ
    private static List<string> noADLockList = new List<string>();
    /// <summary>
    /// Locks are counted per Add, and List.Remove takes out only one occurrence, so a key locked
    /// twice needs two unlocks before ads return.
    /// </summary>
    public static void LockNoAD(string key)
    {
        noADLockList.Add(key);
    }
    public static void UnlockNoAD(string key)
    {
        noADLockList.Remove(key);
    }

    /// <summary>
    /// Any one lock is enough to stop new banners in ShowBanner and new interstitials in
    /// ShowInterstitial.
    /// </summary>
    public static bool IsLockingNoAD()
    {
        return noADLockList.Count >= 1;
    }

    /// <summary>
    /// One queued HTTP request; ProcessRequest passes the response text and param to action, and
    /// param also carries values from the caller to that callback.
    /// </summary>
    public struct RequestData
	{
		public WWW www;
		public System.Action<string, Dictionary<string, string>> action;
		public Dictionary<string, string> param;
	}

    /// <summary>
    /// Only the "Close" message is handled; it hides every interstitial and runs any pending
    /// interstitial callback.
    /// </summary>
    public void OnRecieve(string callFuncName, GameObject sender, string param)
    {
        if (callFuncName == "Close")
        {
            HideInterstitial();
        }
    }

    /// <summary>
    /// Hides the banner now and starts the countdown Update uses to show banners again;
    /// ShowInterstitial passes 5 after every pick and 9999 under noAD.
    /// </summary>
    public void DeactiveInterstitial(float interDeactiveTime = 1)
    {
        PauseShowingBanner();
        interDeactiveTimer = interDeactiveTime;
    }

    /// <summary>
    /// Clearing after the call makes each stored callback run at most once, whichever path reaches
    /// it first.
    /// </summary>
    public void DelayInterCallback()
    {
        if (delayCallback != null)
        {
            delayCallback();
            delayCallback = null;
        }
    }

    /// <summary>
    /// バナー表示を止める
    /// </summary>
    public void PauseShowingBanner()
    {
        // The flag makes every later ShowBanner call return at once until ResumeShowingBanner sets
        // it again.
        isShowBanner = false;
        StartCoroutine(HideBanner());
    }

    /// <summary>
    /// バナー表示を開始
    /// </summary>
    public void ResumeShowingBanner()
    {
        isShowBanner = true;
        StartCoroutine(ShowBanner());
    }

    /// <summary>
    /// order is a "|"-separated list of network names. When the wall check fails, the "noah_video"
    /// and "noah" names are stripped and the outer separators trimmed, so "noah|admob" becomes
    /// "admob" and "noah" alone becomes empty and is refused.
    /// </summary>
    public bool VerifyOrder(string order)
    {
        if (noAD)
        {
            return false;
        }

        if (!AD_NoahManager.instance.IsOpenWallCheck())
        {
            order = order.Replace("noah_video", string.Empty).Replace("noah", string.Empty).Trim('|');
        }
        if (order == string.Empty)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// After the same filtering, picks one name at random; Random.Range with int bounds excludes
    /// the maximum, so "admob|adstir" gives index 0 or 1. With useCache the new order is used only
    /// for its empty check, and the earlier pick is returned.
    /// </summary>
    public string GetRewardVideoOrder(string order, bool useCache = false)
    {
        if (!AD_NoahManager.instance.IsOpenWallCheck())
        {
            order = order.Replace("noah_video", string.Empty).Replace("noah", string.Empty).Trim('|');
        }
        if (order == string.Empty)
        {
            return string.Empty;
        }
        if (useCache)
        {
            return cacheRewardVideoOrder;
        }

        string[] targets = order.Split(new string[] { "|" }, System.StringSplitOptions.RemoveEmptyEntries);
        cacheRewardVideoOrder = targets[UnityEngine.Random.Range(0, targets.Length)];
        return cacheRewardVideoOrder;
    }

    /// <summary>
    /// Names that match no case in ShowRewardVideoByType do nothing.
    /// </summary>
    public void ShowRewardVideo(string order, bool useCache = false)
    {
        if (noAD)
        {
            return;
        }

        string orderStr = GetRewardVideoOrder(order, useCache);
        if (orderStr == string.Empty)
        {
            return;
        }
        ShowRewardVideoByType(orderStr);
    }

    /// <summary>
    /// With no localized dialog text for adKey, it goes straight to ConfirmLimitAction. Otherwise a
    /// yes/no dialog shows that text formatted with the reward contents, and only a yes runs the
    /// check, so a no never calls DidVerifyRewardVideo.
    /// </summary>
    public void PopupBeforeRewardVideo(string adKey, string limitActionKey, System.Action<bool> DidVerifyRewardVideo)
    {
        if(VelriNex.App.GetLang(adKey + "_reward_dialog_text") == string.Empty)
        {
            ins.ConfirmLimitAction(limitActionKey, DidVerifyRewardVideo);
        }
        else
        {
            DialogManager.instance.SetLabel("YES", "NO", "CLOSE");
            DialogManager.instance.ShowSelectDialog(string.Format(VelriNex.App.GetLang(adKey + "_reward_dialog_text"), ins.adConfig.GetRewardContents(VelriNex.Server.GetBind(adKey + "_video_point"))), (res) => {
                if (res)
                {
                    ins.ConfirmLimitAction(limitActionKey, DidVerifyRewardVideo);
                }
            });
        }
    }

    /// <summary>
    /// The first instance becomes the persistent singleton, renames its object and starts Init; a
    /// later instance destroys its own object.
    /// </summary>
    private void Start()
    {
        //싱글톤 체크
        if (ins != null)
        {
            Destroy(gameObject);
        }
        else
        {
            ins = this;

            DontDestroyOnLoad(gameObject);
            gameObject.name = "AdManager";

            Screen.fullScreen = false;
            StartCoroutine(Init());
        }
    }

    /// <summary>
    /// Waits every frame until server config is ready, because every value below comes from
    /// Server.GetBind.
    /// </summary>
    private IEnumerator Init()
    {
        while (!ServerManager.instance.isServerInited)
        {
            yield return null;
        }

		// The counters are parsed only when the switching-seconds key is set. int.TryParse writes
		// 0 when it fails, so a missing pause key sets pauseCntMAX to 0, and then every resume
		// shows a pause interstitial.
		if (Server.GetBind(BANNER_AD_SWITCHING_SECONDS_KEY) != string.Empty)
		{
			int.TryParse(Server.GetBind(BANNER_AD_SWITCHING_SECONDS_KEY), out bannerAdSwitchingSeconds);
			int.TryParse(Server.GetBind(PAUSE_CNT_KEY), out pauseCntMAX);
			float.TryParse(Server.GetBind("delay_inter_time"), NumberStyles.Float, CultureInfo.InvariantCulture, out delayInter);

			// Splitting an empty string yields one empty part, so the array is always made, and
			// empty parts leave zeros. int.Parse throws on a non-number, which ends this coroutine
			// before the later steps run.
			string[] aiRange = Server.GetBind(AI_RANGE_KEY).Split(new char[]{'|'});
			if (aiRange.Length >= 1)
			{
				autoProdRange = new int[aiRange.Length * 2];
				for (int i = 0; i < aiRange.Length; ++i)
				{
					if (aiRange[i] == string.Empty) continue;
					string[] rng = aiRange[i].Split(new char[]{'-'});
					autoProdRange[i * 2] = int.Parse(rng[0]);
					autoProdRange[i * 2 + 1] = int.Parse(rng[1]);
				}
			}

            // autoProdCnt starts at zero for each threshold; ShowAutoProdInter reads range i next
            // to threshold i, so both keys need the same number of parts.
            string[] aiCnt = Server.GetBind(AI_CNT_KEY).Split(new char[] { '|' });
            if (aiCnt.Length >= 1)
            {
                autoProdCnt = new int[aiCnt.Length];
                autoProdCntMAX = new int[aiCnt.Length];

                for (int i = 0; i < aiCnt.Length; ++i)
                {
                    if (aiCnt[i] == string.Empty) continue;
                    autoProdCntMAX[i] = int.Parse(aiCnt[i]);
                }
            }
		}

		// Waits for the network managers used by the startup interstitial and the banner code.
		while (AD_AdMob.ins == null)
		{
			yield return null;
		}
		while (AD_AMoAdManager.ins == null)
		{
			yield return null;
		}
		while (AD_NoahManager.instance == null)
		{
			yield return null;
		}
        AdstirVideoReward.instance.Init("inter_spot_ids");
        
        // isInited turns true only when this callback runs through DelayInterCallback, whether the
        // interstitial was shown, skipped or hidden.
        AdManager.instance.ShowInterstitial("start_inter", delegate () {
            isInited = true;
        });

        // A missing or invalid value leaves 0, and then every ShowInterTap call shows an
        // interstitial.
        int.TryParse(Server.GetBind("tap_interstitial_cnt"), out tap_interstitial_cnt);
        careward_key = Server.GetBind("careward_key");
        tapjoy_stage_cpe = Server.GetBind("tapjoy_stage_cpe");

        //time set
        RequestData request = new RequestData();
        // The response is read as seconds. A non-numeric body sets both times to 0, and deviceTime
        // is reset so SyncTimer counts from this moment.
        request.www = new WWW(URL_TIME);
        request.action = (string text, Dictionary<string, string> param) => {
            long.TryParse(text, out baseTime);
            gameTime = baseTime;
            deviceTime = Time.realtimeSinceStartup;
        };
		requestQueue.Add(request);

		// Started only after the time request is queued, so the alert checks run once timing has
		// begun.
		StartCoroutine(IUpdate());

	}

    /// <summary>
    /// Runs every frame after Init. An alert dialog is requested while its ShowInterval is at or
    /// above gameTime; since the throttle stores gameTime + 1, a dialog requested at gameTime 100
    /// can be requested again at 102. Once the window has passed, an open dialog is dismissed.
    /// </summary>
    private IEnumerator IUpdate()
    {
        while (true)
        {

            yield return null;

            SyncTimer();

            if (limitAlertShowInterval >= gameTime)
            {
                if (oldLimitAlertDialogTime < gameTime)
                {
                    oldLimitAlertDialogTime = gameTime + 1;
                    LimitAlertDialog();
                }
            }
            else if (limitAlertID >= 0)
            {
                DialogManager.instance.DissmissDialog(limitAlertID);
            }

            if (cheatAlertShowInterval >= gameTime)
            {
                if (oldCheatAlertDialogTime < gameTime)
                {
                    oldCheatAlertDialogTime = gameTime + 1;
                    CheatAlertDialog();
                }
            }
            else if (cheatAlertID >= 0)
            {
                DialogManager.instance.DissmissDialog(cheatAlertID);
            }

            // AutoExit 0 means disabled; any other value quits once gameTime reaches it.
            if (limitAlertAutoExit > 0 && limitAlertAutoExit <= gameTime)
            {
                Application.Quit();
            }

            if (cheatAlertAutoExit > 0 && cheatAlertAutoExit <= gameTime)
            {
                Application.Quit();
            }
        }
    }

    /// <summary>
    /// 毎フレーム更新
    /// </summary>
    void Update()
    {

		// Nothing here runs until server config is ready.
		if (!ServerManager.instance.isServerInited) return;

        // While offline, the error dialog is requested every frame and the queue, timers and
        // banner rotation stay on hold.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            ServerManager.instance.ServerErrorDialog();
            return;
        }

        // Only the head of the queue is checked, so requests finish in the order they were queued.
        ProcessRequest();

        if (interDeactiveTimer > 0f)
        {
            interDeactiveTimer -= Time.deltaTime;
            if (interDeactiveTimer <= 0f)
            {
                ResumeShowingBanner();
            }
        }

        // Fires the interstitial picked by ShowInterstitial once the delay runs out, and hides the
        // indicator that ShowInterstitial turned on.
        if (delayInter > 0f && selectAdInterType != string.Empty)
        {
            delayInter -= Time.deltaTime;
            if (delayInter <= 0f)
            {
                ShowInterByType(selectAdInter, selectAdInterType);
                IndicatorManager.instance.Hide(this.gameObject);
            }
        }

        // With 30 switching seconds and gameTime 1000, the next rotation comes once gameTime is
        // past 1030; ShowBanner leaves the banner as it is when the same network is drawn again.
        if (oldBannerTime < gameTime)
        {
            oldBannerTime = gameTime + bannerAdSwitchingSeconds;
            StartCoroutine(ShowBanner());
        }
    }

    /// <summary>
    /// Time stops before the id check, so each repeat request from IUpdate keeps the game paused
    /// even while the dialog is already open; only the dialog callback restores timeScale.
    /// </summary>
    private void LimitAlertDialog()
    {

        Time.timeScale = 0;

        if (limitAlertID >= 0) return;

        DialogManager.instance.SetLabel("YES", "NO", "CLOSE");
        limitAlertID = DialogManager.instance.ShowSubmitDialog(string.Empty, VelriNex.Server.GetBind("admob_limit_alert_mes"), (bool b) =>
        {
            limitAlertID = -1;
            Time.timeScale = 1;

            // With the close-exit flag set to "1" the app quits; otherwise the show window is
            // cleared and the alternative ad in AltAdMob is tried.
            if (VelriNex.Server.GetBind("admob_limit_alert_close_exit") == "1")
            {
                Application.Quit();
            }
            else
            {
                limitAlertShowInterval = 0;
                AltAdMob();
            }

        });

    }

    /// <summary>
    /// Works like LimitAlertDialog: time stops, one dialog at a time, and closing either quits or
    /// clears the show window.
    /// </summary>
    private void CheatAlertDialog()
    {
        Time.timeScale = 0;

        if (cheatAlertID >= 0) return;

        DialogManager.instance.SetLabel("YES", "NO", "CLOSE");
        cheatAlertID = DialogManager.instance.ShowSubmitDialog(string.Empty, VelriNex.Server.GetBind("cheat_alert_mes"), (bool b) =>
        {

            cheatAlertID = -1;
            Time.timeScale = 1;

            if (VelriNex.Server.GetBind("cheat_alert_close_exit") == "1")
            {
                Application.Quit();
            }
            else
            {
                cheatAlertShowInterval = 0;
            }

        });
    }

    /// <summary>
    /// Adds only whole seconds and then resets deviceTime to now, so fractions are dropped: 1.7
    /// seconds elapsed adds 1 to gameTime and the 0.7 is lost.
    /// </summary>
    private void SyncTimer()
    {
        

        if (Time.realtimeSinceStartup - deviceTime >= 1)
        {
            gameTime += (long)(Time.realtimeSinceStartup - deviceTime);
            deviceTime = Time.realtimeSinceStartup;
        }


    }

    /// <summary>
    /// ゲームをﾎﾟｰｽﾞしたとき/復帰したとき
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (!ServerManager.instance.isServerInited)
        {
            return;
        }
        //1sync
        RequestData request = new RequestData();
        request.www = new WWW(URL_TIME);
        request.action = (string text, Dictionary<string, string> param) => {
            long.TryParse(text, out baseTime);
            gameTime = baseTime;
            deviceTime = Time.realtimeSinceStartup;
        };
        requestQueue.Add(request);
        
        // Only resumes are counted: with pauseCntMAX 3, every third resume requests a
        // "pause_inter" interstitial and the count starts again.
        if (!pauseStatus)
        {
            pauseCnt++;
            if (pauseCnt >= pauseCntMAX)
            {
                pauseCnt = 0;
                ShowInterstitial("pause_inter");
            }
        }
    }

    /// <summary>
    /// A head request still loading blocks every later entry. A failed request is disposed and
    /// dropped without running its action, and a finished one runs its action before it is
    /// disposed.
    /// </summary>
    private void ProcessRequest()
    {
        if (requestQueue.Count == 0) return;

        RequestData data = requestQueue[0];

        if (data.www.error != null)
        {
            var sb = new StringBuilder();
            sb.AppendLine("url:" + data.www.url);
            sb.AppendLine("param:");
            if (data.param != null)
            {
                foreach (var pair in data.param)
                {
                    sb.AppendLine(pair.Key + " = " + pair.Value);
                }
            }
            sb.AppendLine("err:" + data.www.error);

            data.www.Dispose();
            requestQueue.RemoveAt(0);
        }
        else if (data.www.isDone)
        {
            // result
            var sb = new StringBuilder();
            sb.AppendLine("url:" + data.www.url);
            sb.AppendLine("param:");
            if (data.param != null)
            {
                foreach (var pair in data.param)
                {
                    sb.AppendLine(pair.Key + " = " + pair.Value);
                }
            }
            sb.AppendLine("result:" + data.www.text);

            // action
            if (data.action != null) data.action(data.www.text, data.param);

            data.www.Dispose();
            requestQueue.RemoveAt(0);
        }
    }

    /// <summary>
    /// バナーを表示するかどうかのセット
    /// </summary>
    public IEnumerator ShowBanner()
    {
        if (this.noAD)
        {
            PauseShowingBanner();
            yield break;
        }

        if (!this.isShowBanner)
        {
            yield break;
        }

        if (noADLockList.Count >= 1)
        {
            yield break;
        }

        if (this.isBannerChangeTransaction == true)
        {
            yield break;
        }
        this.isBannerChangeTransaction = true;

        this.ableShowNoahBanner = true;
        if (AD_NoahManager.instance != null)
        {
            if ((!AD_NoahManager.isConnected) || (AD_NoahManager.instance.isHideForClose))
            {
                this.ableShowNoahBanner = false;
            }
        }

        // Weights come from the server per language and network; a skipped index 3, a missing key
        // or an invalid value stays 0 and can't be drawn.
        float[] rates = new float[this.bannerTypeNames.Length];
        float totalRate = 0;
        for (int i = 0; i < rates.Length; ++i)
        {
            if (i == this.BANNER_TYPE_NOAH && (!this.ableShowNoahBanner))
            {
                continue;
            }

            float.TryParse(Server.GetBind(string.Format(this.BANNER_RATE_KEY, User.languageFile, this.bannerTypeNames[i])), NumberStyles.Float, CultureInfo.InvariantCulture, out rates[i]);
            totalRate += rates[i];
        }

        // The float Random.Range includes both ends. A total of 0 or a draw of 0 leaves the
        // current banner, and a draw equal to the total matches no half-open range, so the loop
        // ends with no change.
        float rnd = UnityEngine.Random.Range(0f, totalRate);
        if(rnd <= 0)
        {
            this.isBannerChangeTransaction = false;
            yield break;
        }

        float minRange = 0, maxRange = 0;
        // Each network owns the range from the sum of the weights before it, up to that sum plus
        // its own weight: with weights {2, 0, 0, 1}, a draw of 2.5 falls in [2, 3) and picks index
        // 3.
        for (int i = 0; i < rates.Length; ++i)
        {
            if (i == this.BANNER_TYPE_NOAH && (!this.ableShowNoahBanner))
            {
                continue;
            }

            maxRange += rates[i];

            if (minRange <= rnd && rnd < maxRange)
            {
                this.nowShowBannerID = i;
                // Only a different network is swapped in; HideBanner clears oldShowBannerID when
                // it finishes, so the new id is stored after it returns and before the new banner
                // is shown.
                if (this.nowShowBannerID != this.oldShowBannerID)
                {
                    yield return StartCoroutine(this.HideBanner());
                    this.oldShowBannerID = this.nowShowBannerID;

                    yield return StartCoroutine(this.ShowBannerByType(i));
                }

                break;
            }
            minRange += rates[i];
        }

        this.isBannerChangeTransaction = false;
    }

    /// <summary>
    /// A callback, when given, replaces any pending one; on every early return except the one on a
    /// non-empty targetSID, the callback runs through DelayInterCallback or HideInterstitial.
    /// </summary>
    public void ShowInterstitial(string interstitialType, System.Action callback = null)
    {
        if(callback != null)
        {
            this.delayCallback = callback;
        }

		if (this.noAD)
		{
            this.DeactiveInterstitial(9999);
            this.DelayInterCallback();
            return;
		}

        if(interDeactiveTimer > 0)
        {
            this.HideInterstitial();
            return;
        }

		// && binds tighter than ||, so this skips when interstitials are off, or when the request
		// is "start_inter" and startup interstitials are turned off.
		if (Server.GetBind("admode_inter") != "1" || Server.GetBind("is_start_interstitial") == "0" && interstitialType == "start_inter") 
		{
			this.DelayInterCallback();
			return;
		}

        if (AD_AMoAdManager.ins.targetSID != string.Empty)
        {
            return;
        }
        if (noADLockList.Count >= 1)
        {
            this.DelayInterCallback();
            return;
        }

        this.interstitial_type = interstitialType;
        string _inter_type = this.interstitial_type.Replace("_inter", string.Empty);

        float[] rates = new float[this.interTypeNames.Length];
        float totalRate = 0;
        for (int i = 0; i < rates.Length; ++i)
        {
            float.TryParse(Server.GetBind(string.Format(this.INTER_RATE_KEY, User.languageFile, _inter_type, this.interTypeNames[i])), NumberStyles.Float, CultureInfo.InvariantCulture, out rates[i]);
            totalRate += rates[i];
        }

        // Same weighted draw as ShowBanner; a 0 total or 0 draw skips the interstitial and runs
        // the callback.
        float rnd = UnityEngine.Random.Range(0f, totalRate);
        if (rnd <= 0)
        {
            this.DelayInterCallback();
            return;
        }

        // Pauses banners for 5 seconds and makes other ShowInterstitial calls in that time only
        // hide; the picked ad is shown later by Update after delayInter.
        DeactiveInterstitial(5);

        float minRange = 0, maxRange = 0;
        for (int i = 0; i < rates.Length; ++i)
        {
            maxRange += rates[i];

            if (minRange <= rnd && rnd < maxRange)
            {
                this.selectAdInter = i;
                this.selectAdInterType = _inter_type;

                if(this.delayInter <= 0){
                    this.delayInter = 0.1f;
                }
                IndicatorManager.instance.Show(this.gameObject);

                break;
            }
            minRange += rates[i];
        }
    }

    /// <summary>
    /// Each index calls its own hide method; for indices 0 and 3 it waits until that manager
    /// reports its banner gone. The half-second wait comes before oldShowBannerID is cleared to -1.
    /// </summary>
    public IEnumerator HideBanner()
    {

        if (this.oldShowBannerID == -1)
        {
            yield break;
        }
        else if (this.oldShowBannerID == 0)
        {
            if (AD_AdMob.ins != null)
            {
                AD_AdMob.ins.HideBanner();
                while (AD_AdMob.ins.isBannerShow)
                {
                    yield return null;
                }
            }
        }
        else if (this.oldShowBannerID == 1)
        {
            if (AD_AMoAdManager.ins != null)
            {
                AD_AMoAdManager.ins.HideBanner();
            }
        }
        else if (this.oldShowBannerID == 2)
        {
            if (AD_AMoAdManager.ins != null)
            {
                AD_AMoAdManager.ins.HideWebviewBanner();
            }
        }
        else if (this.oldShowBannerID == 3)
        {
            if (AD_NoahManager.instance != null)
            {
                AD_NoahManager.instance.HideBanner();
                while (AD_NoahManager.instance.isShowingBanner)
                {
                    yield return null;
                }
            }
        }
        else if (this.oldShowBannerID == 4)
        {
            if (AdstirPlugin.instance != null)
            {
                AdstirPlugin.instance.HideAd();
            }
        }
        else if (this.oldShowBannerID == 5)
        {
            AD_AdMob.ins.HideBannerADX();
        }

        yield return new WaitForSeconds(0.5f);

        this.oldShowBannerID = -1;
    }

    /// <summary>
    /// Runs the pending callback first, then asks every manager that exists to hide its
    /// interstitial, whichever network was picked.
    /// </summary>
    public void HideInterstitial()
    {
        this.DelayInterCallback();

        if (AD_AdMob.ins != null)
        {
            AD_AdMob.ins.HideInterstitial();
        }
        if (AD_AdMob.ins != null)
        {
            AD_AdMob.ins.HideInterstitialADX();
        }
        if (AD_AMoAdManager.ins != null)
        {
            AD_AMoAdManager.ins.HideWebviewInterstitial();
        }
        if (AD_AMoAdManager.ins != null)
        {
            AD_AMoAdManager.ins.HideInterstitial();
        }
        if (AdstirPlugin.instance != null)
        {
            AdstirPlugin.instance.HideAd();
        }
    }

    /// <summary>
    /// The first range holding n gets the count; with ranges {1, 10, 11, 50} and thresholds {3, 5},
    /// the third call with n = 7 requests an interstitial and resets that counter. If no range
    /// holds n, nothing is counted.
    /// </summary>
    public void ShowAutoProdInter(int n)
    {
        if (autoProdCnt == null) return;
		for (int i = 0; i < autoProdCnt.Length; ++i)
		{
			if (autoProdRange[i * 2] <= n && n <= autoProdRange[i * 2 + 1])
			{
				++autoProdCnt[i];
				if (autoProdCnt[i] >= autoProdCntMAX[i])
				{
					autoProdCnt[i] = 0;
                    this.ShowInterstitial("autoprod_inter");
				}
				break;
			}
		}
    }

    /// <summary>
    /// The first call only starts the target download, using x as the starting value. Until the
    /// response arrives, totalProdTarget stays null and calls return, and each later call passes at
    /// most one target.
    /// </summary>
    public void ShowTotalProdInter(double x)
    {
        if (interDeactiveTimer > 0 || Server.GetBind("admode_inter") != "1")
        {
            return;
        }
        if (!this.initedTotalProdInter)
        {
            this.initedTotalProdInter = true;
            this._InitTotalProdInter(x);
        }
        if (this.totalProdTarget == null) return;
        if (this.totalProdLv < this.totalProdMax)
        {
            // With targets {100, 1000, 10000} and a starting x of 500, loading sets the level to
            // 1; a later x of 1200 passes 1000, stores it as totalProdOld, moves to level 2 and
            // requests "total_prod_inter".
            if (x >= this.totalProdTarget[this.totalProdLv])
            {
                this.totalProdOld = this.totalProdTarget[this.totalProdLv];
                this.totalProdLv++;
                this.ShowInterstitial("total_prod_inter", this.OnShowTotalProdInter);
            }
        }
    }

    /// <summary>
    /// Returns the last passed target rounded down, or 0 before any target has been passed.
    /// </summary>
    public double GetTotalProdAfterShowInter()
    {
        return System.Math.Floor(this.totalProdOld);
    }

    /// <summary>
    /// x travels in param so the callback can skip the targets already reached when the list
    /// arrives.
    /// </summary>
    private void _InitTotalProdInter(double x)
    {
        string url = string.Empty;
        url = string.Format(this.PATH_MASTER_TOTAL_PROD_INTER, new object[]{
         Server.APP_ROOT, User.languageDir, "CSVAndroid"
        });
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("x", "" + x);
        RequestData request = new RequestData();
        request.www = new WWW(url);
        request.action = (string text, Dictionary<string, string> p) =>
        {
            // Values are comma-separated. A value that fails to parse is skipped without moving n,
            // so only the first n entries are valid and totalProdMax counts them; the level
            // becomes one past the last target at or below the starting x.
            string[] strArr = text.Split(new char[] { ',' });
            this.totalProdTarget = new double[strArr.Length];
            int n = 0;
            double sx = 0;
            double.TryParse(p["x"], out sx);
            for (int i = 0; i < strArr.Length; ++i)
            {
                if (!double.TryParse(strArr[i], NumberStyles.Float, CultureInfo.InvariantCulture, out this.totalProdTarget[n])) continue;

                if (sx >= this.totalProdTarget[n])
                {
                    this.totalProdLv = n + 1;
                }
                n++;
            }
            this.totalProdMax = n;
        };
        request.param = param;

        this.requestQueue.Add(request);
    }

    /// <summary>
    /// tapCnt resets whenever it reaches the threshold, so with 50 the 50th, 100th and so on taps
    /// request "tap_inter".
    /// </summary>
    public void ShowInterTap()
    {
        this.tapCnt++;
        Debug.Log("TAP:" + tapCnt + ">=" + tap_interstitial_cnt);
        if (this.tapCnt >= this.tap_interstitial_cnt)
        {
            this.tapCnt = 0;
            this.ShowInterstitial("tap_inter");
        }
    }

    /// <summary>
    /// Each of the two campaign flags is checked on its own, and a notice is sent when the key
    /// equals the value that Init loaded from the server.
    /// </summary>
    public void CheckCampaignPoint(string key)
    {
        if (Server.GetBind("is_careward_cpa") == "1")
        {
            Debug.Log("CAR:" + careward_key + "=" + key);
            if (this.careward_key == key)
            {
                AD_IGAWorks.instance.FirstTimeExperience("NotifyPid");
            }
        }
        if (Server.GetBind("is_tapjoy_cpe") == "1")
        {
            Debug.Log("TAPJOY:" + this.tapjoy_stage_cpe + "=" + key);
            if (this.tapjoy_stage_cpe == key)
            {
                TapjoyLib.instance.NotifyPid(Server.GetBind("tapjoy_stage_cpe_id"));
            }
        }
    }

    /// <summary>
    /// Lets an action run at most limit_cnt times per window. PlayerPrefs keep the count, a
    /// deadline stored as gameTime seconds, and two flags that make sure each deadline is set only
    /// once. If any of the three server keys is missing, it allows without limit.
    /// </summary>
    public void ConfirmLimitAction(string actionKey, System.Action<bool> callback, bool verifyOnly = false)
    {
        var limitcnt_key = actionKey + "_limit_cnt";
        var limitinterval_key = actionKey + "_limit_interval";
        var recoveryinterval_key = actionKey + "_limit_recovery_interval";
        var recovery_flag_key = actionKey + "_limit_recovery_flag";
        var interval_flag_key = actionKey + "_limit_interval_flag";
        var cnt_key = "callcnt_" + actionKey;
        var old_time_key = "oldtime_" + actionKey;

        if (Server.GetBind(limitcnt_key) == string.Empty || Server.GetBind(limitinterval_key) == string.Empty
            || Server.GetBind(recoveryinterval_key) == string.Empty)
        {
            callback(true);
            return;
        }

        if (!PlayerPrefs.HasKey(recovery_flag_key)) PlayerPrefs.SetInt(recovery_flag_key, 0);
        if (!PlayerPrefs.HasKey(interval_flag_key)) PlayerPrefs.SetInt(interval_flag_key, 0);

        int cnt = 0;
        if (PlayerPrefs.HasKey (cnt_key))
        {
            cnt = PlayerPrefs.GetInt(cnt_key);
        }

        long old = 0;
        if (PlayerPrefs.HasKey(old_time_key))
        {
            long.TryParse(PlayerPrefs.GetString(old_time_key), out old);
        }
        int limitcnt = 0;
        int.TryParse(Server.GetBind(limitcnt_key), out limitcnt);
        long newTime = 0;
        long oldTime = 0;
        // Both moments become yyyyMMddHHmmss numbers on the same base, so their order matches the
        // order of the seconds; if either conversion leaves 0, it returns without calling
        // callback.
        long.TryParse(UNIX_EPOCH.AddSeconds(gameTime).ToString("yyyyMMddHHmmss"), out newTime);
        long.TryParse(UNIX_EPOCH.AddSeconds(old).ToString("yyyyMMddHHmmss"), out oldTime);
        if (newTime == 0 || oldTime == 0)
        {
            Debug.LogError("データの取得に失敗");
            return;
        }
        // Reaching the stored deadline resets the window. A first call has old 0, which maps to
        // the base date, so it always starts fresh.
        if (newTime >= oldTime)
        {
            cnt = 0;
            PlayerPrefs.SetInt(recovery_flag_key, 0);
            PlayerPrefs.SetInt(interval_flag_key, 0);
        }

        long period = 0;
        string newOldTime = string.Empty;
        // With limit 3, interval 3600 and recovery 600, a first use at T is allowed and sets the
        // deadline to T + 3600. Uses two and three are allowed too, and a fourth before T + 3600
        // is refused and moves the deadline to its own time plus 600.
        if (cnt < limitcnt)
        {
            //use count
            if (!verifyOnly)
            {
                cnt++;
            }
            PlayerPrefs.SetInt(recovery_flag_key, 0);
            // callback runs before the new deadline and the count are saved, so work it starts
            // sees the old stored values.
            callback(true);

            if (PlayerPrefs.GetInt(interval_flag_key) == 0)
            {
                long.TryParse(Server.GetBind(limitinterval_key), out period);
                newOldTime = (gameTime + period).ToString();
                PlayerPrefs.SetString(old_time_key, newOldTime);
                PlayerPrefs.SetInt(interval_flag_key, 1);
            }
        }
        else
        {
            //not enough count - interval
            PlayerPrefs.SetInt(interval_flag_key, 0);
            callback(false);
            if (PlayerPrefs.GetInt(recovery_flag_key) == 0)
            {
                long.TryParse(Server.GetBind(recoveryinterval_key), out period);
                newOldTime = (gameTime + period).ToString();
                PlayerPrefs.SetString(old_time_key, newOldTime);
                PlayerPrefs.SetInt(recovery_flag_key, 1);
            }
        }

        // With verifyOnly the count is neither raised nor saved, though the deadline and flags
        // still change.
        if (!verifyOnly) PlayerPrefs.SetInt(cnt_key, cnt);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// 2592000 seconds is 30 days, so the limit dialog keeps coming back until its callback clears
    /// the window. The server auto-exit value is relative; "0" or empty leaves 0, which IUpdate
    /// treats as disabled.
    /// </summary>
    public void LimitAlert()
    {
        limitAlertShowInterval = gameTime + 2592000;
        long.TryParse(VelriNex.Server.GetBind("admob_limit_alert_auto_exit"), out limitAlertAutoExit);
        if (VelriNex.Server.GetBind("admob_limit_alert_auto_exit") == "0" || VelriNex.Server.GetBind("admob_limit_alert_auto_exit") == string.Empty) { }
        else
        {
            limitAlertAutoExit += gameTime;
        }
    }

    /// <summary>
    /// A relative show interval of "0" or empty leaves 0, which IUpdate's check against gameTime
    /// never meets once gameTime is above 0, so no cheat dialog appears; auto-exit follows the same
    /// rule as LimitAlert.
    /// </summary>
    public void CheatAlert()
    {

        long.TryParse(VelriNex.Server.GetBind("cheat_alert_show_interval"), out cheatAlertShowInterval);
        if (VelriNex.Server.GetBind("cheat_alert_show_interval") == "0" || VelriNex.Server.GetBind("cheat_alert_show_interval") == string.Empty) { }
        else
        {
            cheatAlertShowInterval += gameTime;
        }

        long.TryParse(VelriNex.Server.GetBind("cheat_alert_auto_exit"), out cheatAlertAutoExit);
        if (VelriNex.Server.GetBind("cheat_alert_auto_exit") == "0" || VelriNex.Server.GetBind("cheat_alert_auto_exit") == string.Empty) { }
        else
        {
            cheatAlertAutoExit += gameTime;
        }

    }



    /// <summary>
    /// Used as the ConfirmLimitAction callback for index 0, so limiting is the allow result. A
    /// refusal raises a saved counter and starts the limit alert until the counter reaches the
    /// server limit; after that, refusals go straight to AltAdMob.
    /// </summary>
    public void ShowInterAdMob(bool limiting)
    {
        if (!limiting)
        {
            if (!PlayerPrefs.HasKey("admob_limit_alert"))
            {
                PlayerPrefs.SetInt("admob_limit_alert", 0);
            }
            int limit = 0;
            int.TryParse(VelriNex.Server.GetBind("admob_limit_alert_limit_cnt"), out limit);
            if (PlayerPrefs.GetInt("admob_limit_alert") >= limit)
            {
                AltAdMob();
            }
            else
            {
                PlayerPrefs.SetInt("admob_limit_alert", PlayerPrefs.GetInt("admob_limit_alert") + 1);
                PlayerPrefs.Save();
                this.LimitAlert();
            }

            if (VelriNex.Server.GetBind("cheat_alert_enable_hide_admob") == "1")
            {
                this.CheatAlert();
            }
        }
        else
        {
            this.StartCoroutine(AD_AdMob.ins.ShowInterstitial());

            // The analytics id is the part before the first "/", or the second part when the first
            // is empty: "/abc" counts as abc.
            if (AppAnalyticsManager.instance != null && AD_AdMob.ins.interstitialID.ContainsKey(interstitial_type))
            {
                string[] interIDParts = AD_AdMob.ins.interstitialID[interstitial_type].Split('/');
                string realInterID = string.Empty;
                if (interIDParts[0] != string.Empty)
                {
                    realInterID = interIDParts[0];
                }
                else
                {
                    realInterID = interIDParts[1];
                }
                AppAnalyticsManager.instance.Count("admob_inter_" + realInterID, "ad");
            }
        }
    }

    /// <summary>
    /// Starts the index-1 interstitial and counts one analytics event; the other single-network
    /// show methods below follow the same pattern.
    /// </summary>
    public void ShowInterAMoAd()
    {
        this.StartCoroutine(AD_AMoAdManager.ins.ShowInterstitial());
        if (AppAnalyticsManager.instance != null)
        {
            AppAnalyticsManager.instance.Count("amoad_inter", "ad");
        }
    }

    public void ShowInterAMoAdWebView()
    {
        this.StartCoroutine(AD_AMoAdManager.ins.ShowWebviewInterstitial());
        if (AppAnalyticsManager.instance != null)
        {
            AppAnalyticsManager.instance.Count("admoad_webview", "ad");
        }
    }

    public void ShowInterChartboost()
    {
        //chartboost
        this.StartCoroutine(AD_Chartboost.instance.ShowInterstitial());
        if (AppAnalyticsManager.instance != null)
        {
            AppAnalyticsManager.instance.Count("chartboost_inter", "ad");
        }
    }

    public void ShowInterChartboostVideo()
    {
        //chartboost
        this.StartCoroutine(AD_Chartboost.instance.ShowRewardVideo());
        if (AppAnalyticsManager.instance != null)
        {
            AppAnalyticsManager.instance.Count("chartboost_video", "ad");
        }
    }

    /// <summary>
    /// The placement name is built from interstitial_type without "_inter", so a "tap_inter"
    /// request asks for a tap-specific placement.
    /// </summary>
    public void ShowInterAdStir()
    {
        string inter_type = this.interstitial_type.Replace("_inter", string.Empty);
        //adstir
        AdstirInterstitialPlugin.instance.Show("adstir_" + inter_type + "_interstitial");
        //analytics
        if (AppAnalyticsManager.instance != null)
        {
            AppAnalyticsManager.instance.Count("adstir_inter", "ad");
        }
    }
    /// <summary>
    /// The unit id comes from the server key "adstir_inter_googleadx" instead of the placement
    /// names used by ShowInterAdStir.
    /// </summary>
    public void ShowInterAdStirADX()
    {
        //adstir-admob
        AD_AdMob.ins.ShowInterstitialADX(Server.GetBind("adstir_inter_googleadx"));
        //analytics
        if (AppAnalyticsManager.instance != null)
        {
            AppAnalyticsManager.instance.Count("adstir_googleadx", "ad");
        }
    }

    /// <summary>
    /// All three video paths share the "rewardvideo" limit key, so their uses count against one
    /// window; the reward value is read per interstitial type and defaults to 0.
    /// </summary>
    public void ShowInterAdStirVideo()
    {
        this.ConfirmLimitAction("rewardvideo", (res) =>
        {
            if (res)
            {
                //adstir
                int for_point = 0;
                string inter_type = this.interstitial_type.Replace("_inter", string.Empty);
                int.TryParse(Server.GetBind("adstir_" + inter_type + "_reward_video"), out for_point);
                AdstirVideoReward.instance.Load(for_point);
                //analytics
                if (AppAnalyticsManager.instance != null)
                {
                    AppAnalyticsManager.instance.Count("adstir_video", "ad");
                }
            }
        });
    }

    /// <summary>
    /// Shows this network's reward video only when the shared "rewardvideo" limit allows it.
    /// </summary>
    public void ShowInterNoahVideo()
    {
        this.ConfirmLimitAction("rewardvideo", (res) =>
        {
            if (res)
            {
                //noah
                AD_NoahManager.instance.ShowRewardVideo();
                //analytics
                if (AppAnalyticsManager.instance != null)
                {
                    AppAnalyticsManager.instance.Count("noah_video", "ad");
                }
            }
        });
    }

    /// <summary>
    /// Shows this network's reward video only when the shared "rewardvideo" limit allows it.
    /// </summary>
    public void ShowInterAdMobVideo()
    {
        this.ConfirmLimitAction("rewardvideo", (res) =>
        {
            if (res)
            {
                //admob
                this.StartCoroutine(AD_AdMob.ins.ShowRewardVideo());
                //analytics
                if (AppAnalyticsManager.instance != null)
                {
                    AppAnalyticsManager.instance.Count("admob_video", "ad");
                }
            }
        });
    }

    /// <summary>
    /// Used in place of a limited index-0 interstitial. The switch flags are checked in a fixed
    /// order and only the first one set to "1" runs; with none set, nothing is shown.
    /// </summary>
    private void AltAdMob()
    {
        if (VelriNex.Server.GetBind("urgent_switch_admob_to_adstir_video") == "1")
        {
            Debug.Log("Switch To Adstir Video");
            ShowInterAdStirVideo();
        }
        else if (VelriNex.Server.GetBind("urgent_switch_admob_to_adstir_inter") == "1")
        {
            Debug.Log("Switch To Adstir Inter");
            ShowInterAdStir();
        }
        else if (VelriNex.Server.GetBind("urgent_switch_admob_to_amoad_inter") == "1")
        {
            Debug.Log("Switch To AMoAd Inter");
            ShowInterAMoAd();
        }
        else if (VelriNex.Server.GetBind("urgent_switch_admob_to_noah_video") == "1")
        {
            Debug.Log("Switch To Noah Video");
            ShowInterNoahVideo();
        }
        else if (VelriNex.Server.GetBind("urgent_switch_admob_to_admob_video") == "1")
        {
            Debug.Log("Switch To AdMob Video");
            ShowInterAdMobVideo();
        }
    }

    /// <summary>
    /// Cases follow bannerTypeNames order; indices 0 to 2 wait for their coroutine, while 3 to 5
    /// are fired without waiting.
    /// </summary>
    private IEnumerator ShowBannerByType(int type)
    {
        switch (type)
        {
            case 0:
                yield return StartCoroutine(AD_AdMob.ins.ShowBanner());
                break;
            case 1:
                yield return StartCoroutine(AD_AMoAdManager.ins.ShowBanner());
                break;
            case 2:
                yield return StartCoroutine(AD_AMoAdManager.ins.ShowWebviewBanner());
                break;
            case 3:
                AD_NoahManager.instance.ShowBanner();
                break;
            case 4:
                AdstirPlugin.instance.Show("adstir_banner");
                break;
            case 5:
                AD_AdMob.ins.ShowBannerADX(Server.GetBind("adstir_banner_googleadx"));
                break;
        }
    }

    /// <summary>
    /// Accepts the names produced by GetRewardVideoOrder; any other name is ignored.
    /// </summary>
    public void ShowRewardVideoByType(string type)
    {
        switch (type)
        {
            case "chartboost":
                this.ShowInterChartboostVideo();
                break;
            case "adstir":
                this.ShowInterAdStirVideo();
                break;
            case "noah":
                this.ShowInterNoahVideo();
                break;
            case "admob":
                this.ShowInterAdMobVideo();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Cases follow interTypeNames order. Only index 0 first passes ConfirmLimitAction, keyed by
    /// the interstitial type without "_inter", with ShowInterAdMob deciding what to show from the
    /// result.
    /// </summary>
    private void ShowInterByType(int type, string inter_type)
    {
        switch (type)
        {
            case 0:
                this.ConfirmLimitAction(inter_type, new System.Action<bool>(this.ShowInterAdMob));
                break;
            case 1:
                this.ShowInterAMoAd();
                break;
            case 2:
                this.ShowInterAMoAdWebView();
                break;
            case 3:
                this.ShowInterChartboost();
                break;
            case 4:
                this.ShowInterChartboostVideo();
                break;
            case 5:
                this.ShowInterAdStir();
                break;
            case 6:
                this.ShowInterAdStirVideo();
                break;
            case 7:
                this.ShowInterAdStirADX();
                break;
            case 8:
                this.ShowInterNoahVideo();
                break;
            case 9:
                this.ShowInterAdMobVideo();
                break;
        }
    }
}
