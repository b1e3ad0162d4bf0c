/*
 * Connects the game to the Noah SDK through one persistent MonoBehaviour. Update waits until
 * ServerManager reports it is initialized and a "noah_appkey" value exists, then copies every
 * setting from VelriNex.Server.GetBind and starts a chain: connect, then set the GUID, then
 * configure reward video. Banner, offer-wall and reward-video requests go out through
 * NoahUnity.Noah.Instance, and the SDK answers through the NoahHandlerInterface On* methods, each
 * of which parses a JSON result code. All requests share one retry slot (SetRetry/Retry/OK), so a
 * newer SetRetry replaces whatever request was pending. isConnected blocks banner and reward-video
 * calls until the GUID step succeeds.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;

public class AD_NoahManager : MonoBehaviour, NoahUnity.NoahHandlerInterface
{
	/// <summary>
	/// Holds the first instance created; Awake destroys any later copy, so every static access
	/// reaches this one object.
	/// </summary>
	public static AD_NoahManager instance;

	/// <summary>
	/// Read from config: true unless "banner_rate_jp_noah" is "0".
	/// </summary>
	public bool isBannerShow;
	public bool isBannerTop;
	public bool isBannerTopToDown;
	/// <summary>
	/// Set just before the code itself closes the banner, so OnBannerView's Close result can tell a
	/// programmatic hide from a user close.
	/// </summary>
	public bool isHideForAutoRate;
	/// <summary>
	/// Set when the user closes the banner; _ShowBanner refuses to show again while it is true, and
	/// nothing shown here clears it.
	/// </summary>
	public bool isHideForClose;
	/// <summary>
	/// Driven by OnBannerView results; cleared on resume so _ShowBanner may request a banner again.
	/// </summary>
	public bool isShowingBanner;
	/// <summary>
	/// Fraction of screen width used as the banner's x position, e.g. 0.25 on a 1080-pixel-wide
	/// screen gives 270.
	/// </summary>
	public float bannerX;

	public bool initedRewardVideo;
	/// <summary>
	/// Filled by splitting the "noah_video_zone_ids" value on '|', e.g. "z1|z2" gives two entries.
	/// The whole array is passed at configuration, and ShowRewardVideo uses entry 0.
	/// </summary>
	public static string[] video_zone_ids;

	/// <summary>
	/// While true, Update counts timerLoadingRewardVideo down and raises the server error dialog
	/// once it goes below zero. If the timeout value failed to parse, it is 0, and the error
	/// appears about two frames after the request.
	/// </summary>
	public bool loadingRewardVideo;
    public float timerLoadingRewardVideo;
    public float timeoutLoadingRewardVideo;

    /// <summary>
    /// Clears the loading state and hides the indicator before the null check, so the spinner goes
    /// away even when the payload did not decode. The "result" text is parsed as a
    /// ResultGlossomState name, and the outcome is only logged.
    /// </summary>
    void GlossomVideoAvailabilityChangeCallBack (Hashtable hashTable)
    {
		loadingRewardVideo = false;
		IndicatorManager.instance.Hide (gameObject);

        if (hashTable == null) { return; }

		//Get Values.
		string _status = hashTable["result"].ToString();
		string _zoneId = hashTable["zoneId"].ToString();
		
		//Convert.
		NoahUnity.Noah.ResultGlossomState state = (NoahUnity.Noah.ResultGlossomState)System.Enum.Parse(typeof(NoahUnity.Noah.ResultGlossomState),_status);
		
		switch (state)
		{
		case NoahUnity.Noah.ResultGlossomState.VideoIsRadey:
			break;
		case NoahUnity.Noah.ResultGlossomState.VideoIsNotRadey:
			break;
		}

		string str = "OnVideoAdsAvailabilityChange\n" + state;

		Debug.Log("OnVideoAdsAvailabilityChange" + str);
	}		
	/// <summary>
	/// Follows the same pattern as the availability callback: it stops the loading timeout and
	/// indicator, then parses and logs the play state.
	/// </summary>
	void GlossomVideoPlayCallBack (Hashtable hashTable)
    {
		loadingRewardVideo = false;
		IndicatorManager.instance.Hide (gameObject);

        if (hashTable == null) { return; }

		//Get Values.
		string _status = hashTable["result"].ToString();
		string _zoneId = hashTable["zoneId"].ToString();
		
		//Convert.
		NoahUnity.Noah.ResultGlossomState state = (NoahUnity.Noah.ResultGlossomState)System.Enum.Parse(typeof(NoahUnity.Noah.ResultGlossomState),_status);
		
		switch (state)
		{
		case NoahUnity.Noah.ResultGlossomState.VideoStartPlay:
			break;
			
		case NoahUnity.Noah.ResultGlossomState.VideoFinish:
			break;
		}
		
		string str = "OnVideoAdsPlay\n" + state;
		
		Debug.Log("OnVideoAdsPlay" + str);
	}
	/// <summary>
	/// Unlocks the NoAD lock that ShowRewardVideo took under this object's name. The reward is
	/// granted only on VideoRewardSuccess, with the amount taken from the "noah_video_point" value.
	/// </summary>
	void GlossomVideoRewardCallBack (Hashtable hashTable)
    {
        loadingRewardVideo = false;
        IndicatorManager.instance.Hide(gameObject);
        AdManager.UnlockNoAD (gameObject.name);

        if (hashTable == null) { return; }

        //Get Values.
        string _status = hashTable["result"].ToString();

        //Convert.
        NoahUnity.Noah.ResultGlossomState state = (NoahUnity.Noah.ResultGlossomState)System.Enum.Parse(typeof(NoahUnity.Noah.ResultGlossomState), _status);

        switch (state)
        {
            case NoahUnity.Noah.ResultGlossomState.VideoRewardSuccess:
                //リワード獲得.
    			AdManager.ins.adConfig.DidReward (VelriNex.Server.GetBind ("noah_video_point"));
                break;
            case NoahUnity.Noah.ResultGlossomState.VideoRewardNotSuccess:
                break;
        }

        string str = "OnVideoAdsReward\n" + state;

        Debug.Log("OnVideoAdsReward" + str);
    }

	/// <summary>
	/// Before the connect→GUID chain finishes, this only shows the server error dialog. Otherwise
	/// it requests zone 0, then shows the indicator, takes the NoAD lock and arms the timeout; the
	/// video callbacks or Update's timeout branch undo all three.
	/// </summary>
	public void ShowRewardVideo () {
		Debug.Log("[Noah] ShowRewardVideo");

        if (isConnected == false)
        {
            ServerManager.instance.ServerErrorDialog();
            return;
        }

		NoahUnity.Noah.Instance.NoahGlossomShowRewardVideo (video_zone_ids[0],
		                                                    new NoahUnity.NoahPlugin.GlossomVideoPlayCallBack(this.GlossomVideoPlayCallBack),
		                                                    new NoahUnity.NoahPlugin.GlossomVideoRewardCallBack(this.GlossomVideoRewardCallBack));

		IndicatorManager.instance.Show (gameObject);

		AdManager.LockNoAD (gameObject.name);

		timerLoadingRewardVideo = timeoutLoadingRewardVideo;
        loadingRewardVideo = true;

	}

    /// <summary>
    /// Returns the SDK's offer flag as is.
    /// </summary>
    public bool IsOpenWallCheck()
    {
        return NoahUnity.Noah.Instance.GetOfferFlag();
    }
	/// <summary>
	/// Calls AdManager.DeactiveInterstitial with 1f before opening the portrait offer wall for this
	/// device's unique identifier. NoahOfferViewControllerDidDisappear makes the same call when the
	/// wall closes.
	/// </summary>
	public void OpenWall ()
    {
		if (AdManager.ins != null)
			AdManager.ins.DeactiveInterstitial (1f);

        NoahUnity.Noah.Instance.Offer(SystemInfo.deviceUniqueIdentifier, NoahUnity.Noah.Orientation.Portrait, null);
	}

	public void ShowBanner ()
    {
        _ShowBanner();
	}
    /// <summary>
    /// Does nothing when no banner is showing. isHideForAutoRate is set so the Close result that
    /// follows is not read as a user close.
    /// </summary>
    public void HideBanner ()
    {
        if (isShowingBanner == false) { return; }

        isHideForAutoRate = true;

        NoahUnity.Noah.Instance.CloseBanner();
    }	

	void _ShowBanner ()
	{
		// Skips the request when not connected, when banners are disabled by config, when a banner
		// is already up, or after the user has closed one.
		if (!isConnected || !isBannerShow || isShowingBanner || isHideForClose) return;

		NoahUnity.Noah.BannerSize bannerSize;
		// Android uses the fill-parent-width size, and other platforms use the standard size. The
		// chosen size also sets the height used for bottom placement.
		if (Application.platform == RuntimePlatform.Android)
			bannerSize = NoahUnity.Noah.BannerSize.SizeStandardFillParentWidth;
		else
			bannerSize = NoahUnity.Noah.BannerSize.SizeStandard;

		Vector2 size = NoahUnity.Noah.Instance.GetBannerSize (bannerSize);

		// Top placement uses y = 0. Bottom placement uses Screen.height minus the banner height,
		// e.g. 1920 - 100 = 1820.
		float y = 0f;
		if (!isBannerTop)
			y = Screen.height - size.y;

		if (isBannerTopToDown)
			NoahUnity.Noah.Instance.SetBannerEffect (NoahUnity.Noah.BannerEffect.EffectDown);
		else
			NoahUnity.Noah.Instance.SetBannerEffect (NoahUnity.Noah.BannerEffect.EffectUp);

		// Places the request in the retry slot with empty success and failure actions, so
		// OnBannerView's Unconnected or Failure results repeat the show call up to three times.
		SetRetry (delegate() {
			NoahUnity.Noah.Instance.ShowBannerView (bannerSize, bannerX * Screen.width, y, null);
		}, delegate() {
		}, delegate() {
		});
	}

	public void	Awake ()
	{
		// A duplicate, such as one from a reloaded scene, removes itself and skips everything
		// below.
		if (instance != null) {
			Destroy (this.gameObject);
			return;
		}
		instance = this;

		GameObject.DontDestroyOnLoad (this.gameObject);
		// The name "Noah" is also the key passed to AdManager.LockNoAD and UnlockNoAD.
		this.gameObject.name = "Noah";

		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		// Blocks banner and reward-video calls until Update's connect→GUID chain sets this flag
		// again.
		isConnected = false;
	}

	public static string consumer_key = string.Empty;
	public static string secret_key = string.Empty;
	public static string action_id = string.Empty;
	public static string video_api_id = string.Empty;

	/// <summary>
	/// isInitStart becomes true once config has been read. isNoahConnectFlag asks the next Update
	/// to start a connection, and it is set both at init and on resume.
	/// </summary>
	bool isInitStart = false;
	bool isNoahConnectFlag = false;
	public static bool   isConnected;
	/// <summary>
	/// Each frame runs up to three stages in order: a one-time config read, the reward-video
	/// timeout, and starting a connection when requested. Reward-video configuration follows, once
	/// connected.
	/// </summary>
	void	Update ()
	{
		if (!isInitStart) {
			// Returning here leaves isInitStart false, so the check repeats every frame until both
			// conditions hold.
			if (ServerManager.instance.isServerInited == false) return;
			if (VelriNex.Server.GetBind("noah_appkey") == string.Empty) return;

			isInitStart = true;
			isNoahConnectFlag = true;

            consumer_key = VelriNex.Server.GetBind ("noah_appkey");
            secret_key = VelriNex.Server.GetBind ("noah_seckey");
			action_id = VelriNex.Server.GetBind ("noah_offerkey");

            video_api_id = VelriNex.Server.GetBind ("noah_video_api_id");
            video_zone_ids = VelriNex.Server.GetBind ("noah_video_zone_ids").Split ('|');

		    isBannerTop = (VelriNex.Server.GetBind("is_noah_banner_top") == "1");
			isBannerTopToDown = (VelriNex.Server.GetBind("is_noah_banner_top_to_down") == "1");
			isBannerShow = (VelriNex.Server.GetBind("banner_rate_jp_noah") != "0");

            // The invariant culture makes a value like "0.5" parse the same on every device
            // locale. A failed parse leaves the field at 0.
            float.TryParse(VelriNex.Server.GetBind("noah_interstitial_timeout"), NumberStyles.Float, CultureInfo.InvariantCulture, out timeoutLoadingRewardVideo);
			float.TryParse(VelriNex.Server.GetBind("noah_banner_x"), NumberStyles.Float, CultureInfo.InvariantCulture, out bannerX);
		}
		if (!isInitStart) return;

		if (loadingRewardVideo) {
            // A timeout undoes the indicator and the NoAD lock that ShowRewardVideo set, then
            // shows the error dialog.
            if (timerLoadingRewardVideo < 0f)
            {
                loadingRewardVideo = false;

                IndicatorManager.instance.Hide(gameObject);
                AdManager.UnlockNoAD(gameObject.name);

                ServerManager.instance.ServerErrorDialog();
            }
            else
            {
                timerLoadingRewardVideo -= Time.deltaTime;
            }
        }


        if (isNoahConnectFlag)
        {
            // Clearing isConnected blocks banners and reward video until the chain completes:
            // OnConnect Success calls OK, OK runs _SetGUID, and OnGUID Success marks the manager
            // connected.
            isConnected = false;
            isNoahConnectFlag = false;

            Debug.Log ("Noah Connect Start");

            NoahUnity.Noah.Instance.SetDebugMode2 (false);

            
            SetRetry (delegate() {
                NoahUnity.Noah.Instance.Connect(consumer_key, secret_key, action_id, null, null);
            } , delegate() {
                Debug.Log ("Noah Connect Finished");

                _SetGUID();
            }, delegate() {
                Debug.Log ("Noah Failed Connect_Commit");
             
            });
        }


        // Runs once per session after connection, and only when IDManager exists.
        // initedRewardVideo stays false on the early return below.
        if (isConnected && IDManager.instance != null && initedRewardVideo == false)
        {
            Debug.Log("[Noah] Init Reward Video");

            if (VelriNex.Server.GetBind("noah_video_debug") == "1")
            {
                // In video debug mode, configuration waits until a tracking ID exists so it can be
                // registered as a test device, and it tries again on later frames.
                if (IDManager.instance.trackingID == string.Empty)
                    return;
                NoahUnity.Noah.Instance.NoahGlossomAddTestDevice(IDManager.instance.trackingID);
            }

            initedRewardVideo = true;

            NoahUnity.Noah.Instance.NoahGlossomSetUserIdentifier(SystemInfo.deviceUniqueIdentifier);
            // Passes every zone id along with its count and routes availability changes to
            // GlossomVideoAvailabilityChangeCallBack.
            NoahUnity.Noah.Instance.NoahGlossomConfigureWithAppId (video_api_id, video_zone_ids.Length, video_zone_ids, new NoahUnity.NoahPlugin.GlossomVideoAvailabilityChangeCallBack(GlossomVideoAvailabilityChangeCallBack));
        }
	}

	/// <summary>
	/// Replaces the connect request in the retry slot. Its success action is the only place shown
	/// that sets isConnected to true.
	/// </summary>
	void _SetGUID () {
        SetRetry(delegate() {
                     NoahUnity.Noah.Instance.SetGUID(SystemInfo.deviceUniqueIdentifier, null);
                 } , delegate() {
                     Debug.Log ("Noah SetGUID Finished");
                     isConnected = true;
                 }, delegate() {
                     Debug.Log ("Noah Failed SetGUID");
                 });
    }

	
	
	public void OnDestroy ()
	{
		// Only the live singleton shuts the SDK down; duplicates destroyed in Awake return here.
		if (instance != this) return;

		NoahUnity.Noah.Instance.Suspend();
		
		// Marks the coming banner Close as programmatic so it is not recorded as a user close.
		isHideForAutoRate = true;
		NoahUnity.Noah.Instance.Close();
	}
	
	public void	OnApplicationPause (bool flag)
	{
		// Pausing hides the banner and suspends the SDK, but only when connected.
		if (flag)
        {
            if (isConnected)
            {
                HideBanner();
                NoahUnity.Noah.Instance.Suspend();
            }
		}
        else
        {
            // On resume the banner is treated as gone, and the SDK is resumed if connected. The
            // next Update then reconnects, which clears isConnected until the chain finishes
            // again.
            isShowingBanner = false;
            if (isConnected == true)
            {
                NoahUnity.Noah.Instance.Resume();
            }

            isNoahConnectFlag = true;
		}
	}
	
	
	public void On15minutes (){}

    /// <summary>
    /// The shared retry slot holds the request, its success and failure actions, and the attempt
    /// count. Every On* handler acts on whatever request is in the slot at that moment.
    /// </summary>
    System.Action retryFunc;
    System.Action OKFunc;
    System.Action FailFunc;
    string retryFuncName = string.Empty;
    int retryCnt = 0;
    /// <summary>
    /// Resets the count, stores the request and its actions, then sends the request at once.
    /// </summary>
    void SetRetry (System.Action callback, System.Action OKCallback, System.Action FailCallback) {
        retryCnt = 0;
        retryFunc = callback;
        OKFunc = OKCallback;
        FailFunc = FailCallback;

        retryFunc ();
    }
    /// <summary>
    /// Each call adds one to the count. Calls one to three resend the request, and the fourth calls
    /// FailFunc and resets, so a request is sent at most four times.
    /// </summary>
    void Retry () {
        if (retryFunc == null){
            Debug.LogError("Noah Not Set retryFunc");
            return;
        }
        retryCnt++;
        if (retryCnt > 3){
            retryCnt = 0;
            FailFunc();
            return;
        } else {
            Debug.Log("Noah " + retryFuncName + "/retry cnt:" + retryCnt);
            retryFunc ();
        }
    }
    /// <summary>
    /// Resets the count before running the success action, which may itself call SetRetry, as the
    /// connect step does.
    /// </summary>
    void OK () {
        retryCnt = 0;
        OKFunc ();
    }

    ///////////////////////////
	public void	OnCommit (string arg)
	{
		// Only Unconnected retries a commit. Failure, Success and CommitOver all count as
		// finished.
		Hashtable json = NewJSON.JsonDecode(arg) as Hashtable;
		if (json == null)
			return;
		
		string _status   = json["result"].ToString();
		string _actionId = json["action_id"].ToString();
		
		Debug.Log("Noah OnCommit\n" + NoahUnity.Noah.ConvertResultState(int.Parse(_status)) + "\n" + _actionId);

		
		switch (NoahUnity.Noah.ConvertResultState(int.Parse(_status)))
		{
		case NoahUnity.Noah.ResultState.Unconnected:	
			Debug.Log ("Noah 未接続");
			Retry ();
			break;
		case NoahUnity.Noah.ResultState.Failure:
			Debug.Log ("Noah インストールアクション元はなし");		
			OK ();
			break;
		case NoahUnity.Noah.ResultState.Success:		
			Debug.Log ("Noah Commit Inited");
			OK ();
			break;
		case NoahUnity.Noah.ResultState.CommitOver:
			Debug.Log ("Noah すでにcommit成功済み");		
			OK ();
			break;
		}
	}
	/// <summary>
	/// Unconnected and Failure both resend the connect request. Success moves the chain on to the
	/// GUID step through OK.
	/// </summary>
	public void	OnConnect (string arg)
	{
		Hashtable json = NewJSON.JsonDecode(arg) as Hashtable;
		if (json == null)
			return;
		
		string _status = json["result"].ToString();
		
		Debug.Log("Noah OnConnect\n" + NoahUnity.Noah.ConvertResultState(int.Parse(_status)));

		
		switch (NoahUnity.Noah.ConvertResultState(int.Parse(_status)))
		{
		case NoahUnity.Noah.ResultState.Unconnected:
			Debug.Log ("Noah.ResultState.Unconnected");
			Retry ();
			break;
		case NoahUnity.Noah.ResultState.Failure:
			Debug.Log ("Noah.ResultState.Failure");					
			Retry ();
			break;
		case NoahUnity.Noah.ResultState.Success:
			Debug.Log ("Noah Inited");					
			OK ();
			break;
		}
	}
	/// <summary>
	/// Like most handlers, it maps the numeric "result" through ConvertResultState: Unconnected and
	/// Failure retry, Success finishes.
	/// </summary>
	public void	OnDelete (string arg)
	{
		Hashtable json = NewJSON.JsonDecode(arg) as Hashtable;
		if (json == null)
			return;
		
		string _status = json["result"].ToString();
		string str = "OnDelete\n" + NoahUnity.Noah.ConvertResultState(int.Parse(_status));

		Debug.Log (str);
		
		
		switch (NoahUnity.Noah.ConvertResultState(int.Parse(_status)))
		{
		case NoahUnity.Noah.ResultState.Unconnected:	
			Retry ();
			break;
		case NoahUnity.Noah.ResultState.Failure:
			Retry ();
			break;
		case NoahUnity.Noah.ResultState.Success:
			OK ();
			break;
		}
	}
	/// <summary>
	/// The point value is only logged; the result code alone decides between retry and finish.
	/// </summary>
	public void	OnGetPoint (string arg)
	{
		Hashtable json = NewJSON.JsonDecode(arg) as Hashtable;
		if (json == null)
			return;
		
		string _status  = json["result"].ToString();
		string _point   = json["point"].ToString();
		
		Debug.Log("OnGetPoint\n" + NoahUnity.Noah.ConvertResultState(int.Parse(_status)) + "\n" + _point);
		
		
		switch (NoahUnity.Noah.ConvertResultState(int.Parse(_status)))
		{
		case NoahUnity.Noah.ResultState.Unconnected:
			Retry ();
			break;
		case NoahUnity.Noah.ResultState.Failure:
			Retry ();
			break;
		case NoahUnity.Noah.ResultState.Success:
			OK ();
			break;
		}

	}
	/// <summary>
	/// Success here triggers the GUID step's success action, which sets isConnected.
	/// </summary>
	public void	OnGUID (string arg)
	{
		Hashtable json = NewJSON.JsonDecode(arg) as Hashtable;
		if (json == null)
			return;
		
		string _status = json["result"].ToString();
		
		Debug.Log("OnGUID\n" + NoahUnity.Noah.ConvertResultState(int.Parse(_status)));
		
		
		switch (NoahUnity.Noah.ConvertResultState(int.Parse(_status)))
		{
		case NoahUnity.Noah.ResultState.Unconnected:
			Retry ();
			break;
		case NoahUnity.Noah.ResultState.Failure:
			Retry ();
			break;
		case NoahUnity.Noah.ResultState.Success:
			OK ();
			break;
		}

	}
	/// <summary>
	/// Reads the keys "goods_id0" up to "goods_id" plus goods_count minus one, e.g. a count of 2
	/// reads goods_id0 and goods_id1, appending each to str.
	/// </summary>
	public void	OnPurchased (string arg)
	{
		Hashtable json = NewJSON.JsonDecode(arg) as Hashtable;
		if (json == null)
			return;
		
		string _status   = json["result"].ToString();
		string _purCount = json["goods_count"].ToString();

		string str = "OnPurchased\n" + NoahUnity.Noah.ConvertResultState(int.Parse(_status));

		if (int.Parse(_purCount) > 0) {
			for (int i = 0; i < int.Parse(_purCount); i++)
				str += "\n"+json["goods_id" + i].ToString();
		}
		
		switch (NoahUnity.Noah.ConvertResultState(int.Parse(_status)))
		{
		case NoahUnity.Noah.ResultState.Unconnected:
			Retry ();
			break;
		case NoahUnity.Noah.ResultState.Failure:
			Retry ();
			break;
		case NoahUnity.Noah.ResultState.Success:
			OK ();
			break;
		}
	}
	/// <summary>
	/// Mismatching and LackOfPoint end the request like Success does, instead of retrying.
	/// </summary>
	public void	OnUsedPoint (string arg)
	{
		Hashtable json = NewJSON.JsonDecode(arg) as Hashtable;
		if (json == null)
			return;
		
		string _status = json["result"].ToString();
		string _point  = json["point"].ToString();
		
		Debug.Log("OnUsedPoint\n" + NoahUnity.Noah.ConvertResultState(int.Parse(_status)) + "\n" + _point);
		
		switch (NoahUnity.Noah.ConvertResultState(int.Parse(_status)))
		{
		case NoahUnity.Noah.ResultState.Unconnected:
			Retry ();
			break;
		case NoahUnity.Noah.ResultState.Failure:
			Retry ();
			break;
		case NoahUnity.Noah.ResultState.Success:
			OK ();
			break;
		case NoahUnity.Noah.ResultState.Mismatching:
			OK ();
			break;
		case NoahUnity.Noah.ResultState.LackOfPoint:
			OK ();
			break;
		}
	}
	/// <summary>
	/// Success and Ok mark the banner as showing. Unconnected and Failure mark it hidden and retry
	/// the show.
	/// </summary>
	public void	OnBannerView (string arg)
	{
		Hashtable json = NewJSON.JsonDecode(arg) as Hashtable;
		if (json == null)
			return;
		
		string _status = json["result"].ToString();
		
		Debug.Log("OnBannerView\n" + NoahUnity.Noah.ConvertResultState(int.Parse(_status)));
		
		switch (NoahUnity.Noah.ConvertResultState(int.Parse(_status)))
		{
		case NoahUnity.Noah.ResultState.Unconnected:
            isHideForAutoRate = false;
            isShowingBanner = false;
			Retry ();
			break;
		case NoahUnity.Noah.ResultState.Failure:
            isHideForAutoRate = false;
            isShowingBanner = false;
			Retry ();
			break;
		case NoahUnity.Noah.ResultState.Success:
            //表示された.
            isHideForAutoRate = false;
            isShowingBanner = true;
			OK ();
			break;
		case NoahUnity.Noah.ResultState.Ok:
            //タップして出たビューの[OK]/[閉じる]ボタンがタップされた.
            isHideForAutoRate = false;
            isShowingBanner = true;
			OK ();
			break;
		case NoahUnity.Noah.ResultState.Close:
            //閉じられた.
            isShowingBanner = false;
			Debug.Log ("Noah Banner Close");
            // A close requested by code leaves isHideForClose alone, so _ShowBanner can show the
            // banner again later.
            if (isHideForAutoRate)
            {
			    Debug.Log ("Hide Noah Banner For Auto Rate");
            }
            else
            {
                Debug.Log ("Hide Noah Banner For Close");
                // A user close blocks _ShowBanner for the rest of the session.
                isHideForClose = true;
            }
			break;
		case NoahUnity.Noah.ResultState.Change:
            //画像が切り替わった.
			break;
		}
	}
	/// <summary>
	/// Ok and Close come from dialog buttons, and both end the request as finished.
	/// </summary>
	public void	OnReview (string arg)
	{
		Hashtable json = NewJSON.JsonDecode(arg) as Hashtable;
		if (json == null)
			return;
		
		string _status = json["result"].ToString();
		
		Debug.Log("OnReview\n" + NoahUnity.Noah.ConvertResultState(int.Parse(_status)));
		
		switch (NoahUnity.Noah.ConvertResultState(int.Parse(_status)))
		{
		case NoahUnity.Noah.ResultState.Unconnected:
			Retry ();
			break;			
		case NoahUnity.Noah.ResultState.Failure:
			Retry ();
			break;		
		case NoahUnity.Noah.ResultState.Success:
			OK ();
			break;		
		case NoahUnity.Noah.ResultState.Ok:
			//「後で」ボタンタップ時はOKを返してくるのでこのまま使います.
			OK ();
			break;		
		case NoahUnity.Noah.ResultState.Close:
			//「レビューしない」ボタンタップ時はCLOSEを返してくるのでこのまま使います.
			OK ();
			break;		
		}
	}
	public void	OnRewardView (string arg)
	{
		Hashtable json = NewJSON.JsonDecode(arg) as Hashtable;
		if (json == null)
			return;
		
		string _status = json["result"].ToString();
		
		Debug.Log("OnRewardView\n" + NoahUnity.Noah.ConvertResultState(int.Parse(_status)));
		
		switch (NoahUnity.Noah.ConvertResultState(int.Parse(_status)))
		{
		case NoahUnity.Noah.ResultState.Unconnected:
			Retry ();
			break;			
		case NoahUnity.Noah.ResultState.Failure:
			Retry ();
			break;		
		case NoahUnity.Noah.ResultState.Success:
			OK ();
			break;		
		}
    }
	/// <summary>
	/// Offer results are only logged and do not touch the retry slot.
	/// </summary>
	public void	OnOffer (string arg)
	{
		Hashtable json = NewJSON.JsonDecode(arg) as Hashtable;
		if (json == null)
			return;
		
		string _status = json["result"].ToString();
		
		Debug.Log("OnOffer\n" + NoahUnity.Noah.ConvertResultState(int.Parse(_status)));
		
		switch (NoahUnity.Noah.ConvertResultState(int.Parse(_status)))
		{
		case NoahUnity.Noah.ResultState.Success:
			//オファーに成功
			break;
		case NoahUnity.Noah.ResultState.Close:
			//オファー終了
			break;
		}
	}
	public void	OnShop (string arg)
	{
		Hashtable json = NewJSON.JsonDecode(arg) as Hashtable;
		if (json == null)
			return;
		
		string _status = json["result"].ToString();
		
		Debug.Log("OnShop\n" + NoahUnity.Noah.ConvertResultState(int.Parse(_status)));
		
		switch (NoahUnity.Noah.ConvertResultState(int.Parse(_status)))
		{
		case NoahUnity.Noah.ResultState.Success:
			break;
		case NoahUnity.Noah.ResultState.Close:
			break;
		}
	}



	public void NoahBannerWallViewControllerDidFnish (string arg){}
	
	/// <summary>
	/// Hides any interstitial and calls DeactiveInterstitial with 1f again once the offer wall
	/// closes.
	/// </summary>
	public void NoahOfferViewControllerDidDisappear (string arg) {
        if (AdManager.ins != null)
        {
            AdManager.ins.HideInterstitial();
            AdManager.ins.DeactiveInterstitial (1f);
        }
	}
	
	public void OnBannerClickOfferUnity (string arg){}
	public void OnWidgetOpenUnity (string arg){}
	public void OnWidget (string arg){}

    /// <summary>
    /// The decode may yield null; the callback then still clears the loading state before
    /// returning.
    /// </summary>
    public void OnGlossomVideoAvailabilityChange (string arg){
        Hashtable _hashtable = NewJSON.JsonDecode(arg) as Hashtable;
        GlossomVideoAvailabilityChangeCallBack(_hashtable);
    }
    public void OnGlossomVideoPlay (string arg){
        Hashtable _hashtable = NewJSON.JsonDecode(arg) as Hashtable;
        GlossomVideoPlayCallBack(_hashtable);
    }
    public void OnGlossomVideoReward (string arg){
        Hashtable _hashtable = NewJSON.JsonDecode(arg) as Hashtable;
        GlossomVideoRewardCallBack(_hashtable);
    }
}
