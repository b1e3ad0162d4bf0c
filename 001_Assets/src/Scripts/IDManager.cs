using UnityEngine;
using System.Collections;
using System;
using System.Security.Cryptography;
using VelriNex;

/// <summary>
/// SID manager.
/// </summary>
public class IDManager : MonoBehaviour {
	/// <summary>
	/// The API UR.
	/// </summary>
	// ログイン用.
	public static string LOGIN_API_URL = "{0}/API/login.php";
	// 引き継ぎ用.
	public static string MIGRATION_API_URL = "{0}/API/migration.php";
	// 関連付け用.
	public static string ASSOCIATE_API_URL = "{0}/API/associate.php";
	// データ初期化用.
	public static string DATAINIT_API_URL = "{0}/API/data_init.php";

	/// <summary>
	/// Delegate on login success.
	/// </summary>
	private Action<string> OnLoginSuccess	= null;
	/// <summary>
	/// Delegate on login failed.
	/// </summary>
	private Action<string> OnLoginFailed	= null;
	/// <summary>
	/// Delegate on associate success.
	/// </summary>
	private Action<string> OnAssociateSuccess	= null;
	/// <summary>
	/// Delegate on associate failed.
	/// </summary>
	private Action<string> OnAssociateFailed	= null;
	/// <summary>
	/// Delegate on migration success.
	/// </summary>
	private Action<string> OnMigrationSuccess	= null;
	/// <summary>
	/// Delegate on migration failed.
	/// </summary>
	private Action<string> OnMigrationFailed	= null;
	/// <summary>
	/// Delegate on data init success.
	/// </summary>
	private Action<string> OnDataInitSuccess	= null;
	/// <summary>
	/// Delegate on data init failed.
	/// </summary>
	private Action<string> OnDataInitFailed		= null;

	/// <summary>
	/// The instance.
	/// </summary>
	public static IDManager instance = null;

	/// <summary>
	/// Gets or sets a value indicating whether this instance is auto google play associate.
	/// </summary>
	/// <value><c>true</c> if this instance is auto google play associate; otherwise, <c>false</c>.</value>
	public bool isAutoGooglePlayAssociate				= false;
	/// <summary>
	/// Gets or sets a value indicating whether this instance is auto game center associate.
	/// </summary>
	/// <value><c>true</c> if this instance is auto game center associate; otherwise, <c>false</c>.</value>
	public bool isAutoGameCenterAssociate				= false;

	/// <summary>
	/// Gets or sets a value indicating whether this instance is Login success DU.
	/// </summary>
	/// <value><c>true</c> if this instance is Login success DU; otherwise, <c>false</c>.</value>
	public bool successedDeviceLogin					= false;
	/// <summary>
	/// Gets or sets a value indicating whether this instance is google play log in successed.
	/// </summary>
	/// <value><c>true</c> if this instance is google play log in successed; otherwise, <c>false</c>.</value>
	public bool successedGooglePlayLogin				= false;
	/// <summary>
	/// Gets or sets a value indicating whether this instance is Login success FB.
	/// </summary>
	/// <value><c>true</c> if this instance is Login success FB; otherwise, <c>false</c>.</value>
	public bool successedFacebookLogin					= false;
	/// <summary>
	/// Gets or sets a value indicating whether this instance is game center log in successed.
	/// </summary>
	/// <value><c>true</c> if this instance is game center log in successed; otherwise, <c>false</c>.</value>
	public bool successedGameCenterLogin				= false;
	/// <summary>
	/// Gets or sets a value indicating whether the facebook friends are loaded.
	/// </summary>
	/// <value><c>true</c> if the facebook friends are loaded; otherwise, <c>false</c>.</value>
	public bool isLoadedFacebookFriends					= false;

	/// <summary>
	/// Gets or sets a value indicating whether this instance is auto facebook associate.
	/// </summary>
	/// <value><c>true</c> if this instance is auto facebook associate; otherwise, <c>false</c>.</value>
	public bool isAutoFacebookAssociate					= true;
	
	//---------------------------------------------------------

	/// <summary>
	/// The type of the base I.
	/// </summary>
	public ID_TYPE baseIDType							= ID_TYPE.DEVICE_ID;
	/// <summary>
	/// The type of the update I.
	/// </summary>
	public ID_TYPE updateIDType							= ID_TYPE.NONE;

	/// <summary>
	/// Whether ad tracking is limited on the device.
	/// </summary>
	public bool limitAdvertising						= false;
	/// <summary>
	/// Whether the tracking ID has been reported.
	/// </summary>
	public bool isOtherGetID							= false;
	
	/// <summary>
	/// The device I.
	/// </summary>
	public string deviceID 		= string.Empty;
	/// <summary>
	/// Gets or sets the social I.
	/// </summary>
	/// <value>The social I.</value>
	public string socialID 		= string.Empty;
	/// <summary>
	/// Gets or sets the facebook I.
	/// </summary>
	/// <value>The facebook I.</value>
	public string facebookID 	= string.Empty;
	/// <summary>
	/// The migrate I.
	/// </summary>
	public string migrateID 	= string.Empty;
	/// <summary>
	/// Gets or sets the name of the social.
	/// </summary>
	/// <value>The name of the social.</value>
	public string socialName 	= string.Empty;
	/// <summary>
	/// Gets or sets the name of the facebook.
	/// </summary>
	/// <value>The name of the facebook.</value>
	public string facebookName 	= string.Empty;
	
	/// <summary>
	/// The base media I.
	/// </summary>
	public string baseMediaID			= string.Empty;
	/// <summary>
	/// The base pass.
	/// </summary>
	public string basePass				= string.Empty;
	/// <summary>
	/// The base key.
	/// </summary>
	public string baseKey				= string.Empty;
	
	/// <summary>
	/// The update media I.
	/// </summary>
	public string updateMediaID			= string.Empty;
	/// <summary>
	/// The update pass.
	/// </summary>
	public string updatePass			= string.Empty;
	/// <summary>
	/// The update key.
	/// </summary>
	public string updateKey				= string.Empty;

	/// <summary>
	/// The tracking I.
	/// </summary>
	public string trackingID			= string.Empty;
	/// <summary>
	/// The random I.
	/// </summary>
	public string randomID				= string.Empty;
	/// <summary>
	/// The user I.
	/// </summary>
	public string userID			= string.Empty;

	//---------------------------------------------------------

	/// <summary>
	/// Server http status code.
	/// </summary>
	private int httpStatusCode = 0;

	/// <summary>
	/// 1 is Android.
	/// </summary>
	public static int platform = 1;
	/// <summary>
	/// The name of the platform.
	/// </summary>
	public static string platformName = "Android";
	/// <summary>
	/// Game code.
	/// </summary>
	public static int gamecode = 369;

	//---------------------------------------------------------

	/// <summary>
	/// Called by plugin on get IDFA.
	/// </summary>
	/// <param name="id">Identifier.</param>
	public void OnGetIDFA(string id)
	{
		// trackingID can also arrive here from the plugin. Any non-empty value releases
		// StartTracking and the one-time report in Update.
		trackingID = id;
	}

	// Use this for initialization
	private void Awake()
	{
		// Only the first instance survives. A later copy destroys its own object and returns
		// before touching the shared static fields below.
		if(instance != null)
		{
			Destroy(gameObject);
			return;
		}
		instance	= this;
		DontDestroyOnLoad(gameObject);
		gameObject.name = GetType().ToString();

		baseIDType	= ID_TYPE.DEVICE_ID;

		// ベースIDを作成(端末ID).
		baseMediaID	= SystemInfo.deviceUniqueIdentifier;

		// パスコードを生成.
		basePass	= AES.EncryptRJ256(baseMediaID);

		//-------------------------------------------------------------------------

		LOGIN_API_URL		= string.Format(LOGIN_API_URL, VelriNex.Server.APP_ROOT);
		// Like the login URL above, these static URLs are formatted in place, with the server root
		// replacing {0}. Only the surviving instance reaches this, so later reads see the full
		// URL.
		MIGRATION_API_URL	= string.Format(MIGRATION_API_URL, VelriNex.Server.APP_ROOT);
		ASSOCIATE_API_URL	= string.Format(ASSOCIATE_API_URL, VelriNex.Server.APP_ROOT);
		DATAINIT_API_URL	= string.Format(DATAINIT_API_URL, VelriNex.Server.APP_ROOT);

		OnLoginSuccess	= (res) => {
			Debug.Log(res);
		};

		OnLoginFailed	= (res) => {
			Debug.Log(res);
		};

		//-------------------------------------------------------------------------

		randomID = Guid.NewGuid().ToString("N").Substring(0, 12);
		// randomID above is the first 12 of the 32 hex digits of a new GUID (48 bits), made anew
		// on every launch.
		deviceID = SystemInfo.deviceUniqueIdentifier;

		// The advertising ID is read synchronously through the Android Java bridge. Its value
		// becomes trackingID and gates StartTracking.
		AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaClass client = new AndroidJavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient");
		AndroidJavaObject adInfo = client.CallStatic<AndroidJavaObject>("getAdvertisingIdInfo", currentActivity);
		trackingID = adInfo.Call<string>("getId").ToString();
		limitAdvertising = adInfo.Call<bool>("isLimitAdTrackingEnabled");

		// StartTracking waits for a non-empty trackingID, so it can start before the ID is known.
		StartCoroutine(StartTracking());
		StartCoroutine(Init());
	}

	private IEnumerator Init()
	{
		//-------------------------------------------------------------------------
		//	前処理待ち.
		//-------------------------------------------------------------------------

		while(DownloadManager.instance == null)
			yield return null;
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update()
	{
		// userID is resolved once, only while it is still empty and only after the server bind
		// table exists. Until both hold, it is retried each frame.
		if(userID == string.Empty && 
		   VelriNex.Server.bind != null)
		{
			string type	= VelriNex.Server.GetBind("use_user_id");
			switch(type)
			{
			case "device":
				userID	= deviceID;

				break;
			// With "tracking" the ID is taken only after it has been reported. Until then userID
			// stays empty and this is tried again next frame. isOtherGetID is set only with a
			// non-empty trackingID, so the result is never empty.
			case "tracking":
				if(isOtherGetID)
					userID	= trackingID;

				break;
			case "random":
				userID	= randomID;

				break;
			// An unknown or missing setting is logged and falls back to the device ID.
			default:
				Debug.Log(VelriNex.Server.GetBind("use_user_id"));
				userID	= deviceID;

				break;
			}
		}

		// Reports the tracking ID once, after ServerManager has its time. The flag is set before
		// the call so the next frame does not send again.
		if(trackingID != string.Empty && 
		   isOtherGetID == false && 
		   ServerManager.instance != null && 
		   ServerManager.instance.time != null)
		{
			isOtherGetID	= true;
			Debug.Log("TrackingID:" + trackingID);
			ServerManager.instance.ChipAPI("tracking", 0, (res) => {});
		}
	}

	//---------------------------------------------------------

	/// <summary>
	/// Ends the tracking.
	/// </summary>
	/// <param name="pid">Pid.</param>
	public void EndTracking(int pid, int pvalue, Action callback)
	{
		StartCoroutine(_EndTracking(pid, pvalue, callback));
	}

	private IEnumerator _EndTracking(int pid, int pvalue, Action callback)
	{
		// uid is always the device identifier, whatever use_user_id selects.
		Uri uri	= new Uri("https://analytics.example/game_app/tracking_analytics_end2.php?" +
		          "pid=" + pid + 
		          "&game=" + gamecode + 
		          "&platform=" + platform + 
		          "&uid=" + SystemInfo.deviceUniqueIdentifier + 
		          "&pvalue=" + pvalue);
		WWW www	= new WWW(uri.AbsoluteUri);

		yield return www;

		// A network error ends the coroutine, so neither the callback nor the cheat alert runs.
		if(www.error != null)
		{
			Debug.Log("Send Failed : " + www.error);
			yield break;
		}

		// TryParse leaves 0 on failure. Example: an empty body and a missing conversion_ok_time
		// give 0 >= 0, so the callback still runs.
		long nowTime = 0;
		long.TryParse(www.text, out nowTime);
		long conversionOKTime = 0;
		long.TryParse(VelriNex.Server.GetBind("conversion_ok_time"), out conversionOKTime);
		if(nowTime >= conversionOKTime)
		{
			callback();
		}

		Debug.Log("Send Success PID: " + pid + "/" + nowTime + "_" + conversionOKTime);

		// チートアラート発動
		long enableCVOKTime = 0;
		// This check comes after the callback, so both can fire on one response. With the setting
		// missing the threshold is 0, and any non-negative time skips the alert.
		long.TryParse(VelriNex.Server.GetBind("cheat_alert_enable_cv_ok_time"), out enableCVOKTime);
		if(nowTime < enableCVOKTime)
		{
			AdManager.instance.CheatAlert();
		}
	}

	private IEnumerator StartTracking()
	{
		while(trackingID == string.Empty)
			yield return null;

		// The logged URL is built separately from the requested one, so keep the two in step.
		Debug.Log("https://analytics.example/game_app/tracking_analytics_start2.php?" +
		          "pids=1|2" + 
		          "&game=" + gamecode + 
		          "&platform=" + platform + 
		          "&uid=" + SystemInfo.deviceUniqueIdentifier + 
		          "&tid=" + trackingID);

		Uri uri	= new Uri("https://analytics.example/game_app/tracking_analytics_start2.php?" +
		          "pids=1|2" + 
		          "&game=" + gamecode + 
		          "&platform=" + platform + 
		          "&uid=" + SystemInfo.deviceUniqueIdentifier + 
		          "&tid=" + trackingID);
		WWW www	= new WWW(uri.AbsoluteUri);

		yield return www;

		// Unlike _EndTracking, an error does not stop here. The "black" check below still runs on
		// whatever text came back.
		if(www.error != null)
		{
			Debug.Log("Send Failed : " + www.error);
		}

		Debug.Log("Send : " + www.text);
		// Any response containing "black" shows a connection-error dialog and quits the app once
		// the dialog is submitted.
		if(www.text != null && www.text.IndexOf("black") >= 0)
		{
			string title = "";
			string description = "";
			// Only "Japanese" gets Japanese text; every other language value gets English.
			if(VelriNex.User.language == "Japanese")
			{
				title = "接続エラー";
				description = "\n" +
					"このアプリはネットワークに接続する必要があります。\n" +
					"ネットワークが不安定なため、アプリを終了します。\n" +
						"\t\t\t";
			}
			else
			{
				title = "Interrupte connection.";
				description = "\n" +
					"This app you need to connect to the network.\n" +
					"Because the network is unstable, this app end.\n" +
						"\t\t\t";
			}
			DialogManager.instance.ShowSubmitDialog(title, description, (b) => {
				Application.Quit();
			});
		}
	}

	//---------------------------------------------------------

	/// <summary>
	/// Gets the form base only.
	/// </summary>
	/// <returns>The form base only.</returns>
	private WWWForm GetFormBaseOnly()
	{
		// The server reads these field names and the int values of ID_TYPE. param2 and param3 are
		// always sent empty.
		WWWForm form	= new WWWForm();
		form.AddField("id_type",		(int)baseIDType);
		form.AddField("mid",			baseMediaID);
		form.AddField("pass",			basePass);
		form.AddField("param1",			"" + SystemInfo.operatingSystem);
		form.AddField("param2",			"");
		form.AddField("param3",			"");

		return form;
	}

	/// <summary>
	/// Gets the form update and base.
	/// </summary>
	/// <returns>The form update and base.</returns>
	private WWWForm GetFormUpdateAndBase()
	{
		// The update ID goes in the main fields and the base ID under base_ names, so one request
		// carries both identities.
		WWWForm form	= new WWWForm();
		form.AddField("id_type",		(int)updateIDType);
		form.AddField("mid",			updateMediaID);
		form.AddField("pass",			updatePass);
		form.AddField("param1",			"" + SystemInfo.operatingSystem);
		form.AddField("param2",			"");
		form.AddField("param3",			"");
		form.AddField("base_id_type",	(int)baseIDType);
		form.AddField("base_mid",		baseMediaID);
		form.AddField("base_pass",		basePass);
		return form;
	}

	/// <summary>
	/// Codes 100 to 108 match RESULT_CODE, and any other code shows no dialog. The code is stored
	/// either way; a non-numeric one such as "abc" sets httpStatusCode to 0.
	/// </summary>
	private void ShowResultDialog(string code)
	{
		switch (code)
		{
		case "100":
			DialogManager.instance.ShowSubmitDialog("ログイン完了", (res) => {});
			break;
		case "101":
			DialogManager.instance.ShowSubmitDialog("SylaRiaID発行してログイン", (res) => {});
			break;
		case "102":
			DialogManager.instance.ShowSubmitDialog("このアプリに初ログイン", (res) => {});
			break;
		case "103":
			DialogManager.instance.ShowSubmitDialog("初ログインではないが、MIDがないため登録", (res) => {});
			break;
		case "104":
			DialogManager.instance.ShowSubmitDialog("同じIDTypeでMIDがすでに登録されている", (res) => {});
			break;
		case "105":
			DialogManager.instance.ShowSubmitDialog("MIDがすでにSylaRiaIDに紐付かれている", (res) => {});
			break;
		case "106":
			DialogManager.instance.ShowSubmitDialog("SylaRiaIDとMIDを紐付けた", (res) => {});
			break;
		case "107":
			DialogManager.instance.ShowSubmitDialog("SylaRiaIDがデータ移行済み。", (res) => {});
			break;
		case "108":
			DialogManager.instance.ShowSubmitDialog("このアプリに残っているデータを初期化しました", (res) => {});
			break;
		}

		int.TryParse(code, out httpStatusCode);
	}

	//---------------------------------------------------------

	/// <summary>
	/// Gets the key base.
	/// </summary>
	/// <returns>The key base.</returns>
	private string GetKeyBase()
	{
		// Plain concatenation with no separator. For example, mid "A1" and pass "xyz" give
		// "A1xyz".
		return baseMediaID + basePass;
	}

	/// <summary>
	/// Gets the key update.
	/// </summary>
	/// <returns>The key update.</returns>
	private string GetKeyUpdate()
	{
		return updateMediaID + updatePass;
	}

	//---------------------------------------------------------

	/// <summary>
	/// The type of the I d_.
	/// </summary>
	public enum ID_TYPE
	{
		/// <summary>
		/// These values are sent as integers in id_type and base_id_type, so renumbering changes
		/// what the server receives.
		/// </summary>
		NONE			= 0,
		DEVICE_ID		= 1,
		FACEBOOK_ID		= 2,
		GOOGLEPLAY_ID	= 3,
		GAMECENTER_ID	= 4,
		CODE_ID			= 5,
	}

	/// <summary>
	/// The type of the resul_ code_.
	/// </summary>
	public enum RESULT_CODE
	{
		/// <summary>
		/// Mirrors the code strings handled in ShowResultDialog.
		/// </summary>
		LOGIN_SUCCESS		= 100,
		FIRST_SYLARIA_APP	= 101,
		FIRST_GAMECODE_APP	= 102,
		FIRST_ID_APP		= 103,
		DUPLICATE_IDTYPE	= 104,
		DUPLICATE_ID		= 105,
		ASSOCIATE_SUCCESS	= 106,
		MIGRATION_SUCCESS	= 107,
		DELETE_SUCCESS		= 108
	}
}
