/*
 * Keeps one object alive across scene loads to handle the app going to the background and
 * returning. On Start it reads consecutively numbered localized notification keys into param.
 * Pausing schedules a repeating local notification under a random ID held in the static
 * rndNotifyID. Resuming cancels that same ID, asks TapjoyLib for tap points, and, once the server
 * is ready, requests the server time. If that request succeeds, OnBackGroundCalc applies offline
 * progress from the gap between the server time and App.oldResumeTimer: it shortens the
 * special-attack cooldown and grants gold for each repeating interval that has passed.
 */
using UnityEngine;
using VelriNex;

public class BackGroundManager : MonoBehaviour {
	private const int MAX_NOTIFY_ID = 65535;
	private bool isInit = false;
	private string param = string.Empty;
	private int intervalCalc = 0;
	private double backgroundSpeed = 0;
	public bool isCalced = false;
	private static int rndNotifyID =0;
	private static int notifyCnt = 0;

	void Start(){
		DontDestroyOnLoad (this.gameObject);
		
		int notifyCnt = 0;
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		// 通知文言に必要なパラメータ取得
		string[] params_lang = new string[]{ "mes_statusbar_", "mes_title_", "mes_subtitle_" };
		for (int i = 0; i < params_lang.Length; i++) {
			notifyCnt = 0;
			// Reads suffixes 0, 1, 2 and so on until a key returns empty, so a gap in the
			// numbering hides every later key.
			while(App.GetLang( params_lang[i] + notifyCnt) != string.Empty){
				// Each entry is appended as "key:value,", for example "mes_title_0:text,".
				sb.Append( params_lang[i] + notifyCnt + ":" + App.GetLang( params_lang[i] + notifyCnt) + "," );
				notifyCnt++;
			}
		}
		param = sb.ToString();
		isInit = false;
	}
	void OnApplicationPause( bool pauseStatus  ){
		
		Debug.Log( "OnApplicationPause:" + pauseStatus );
		long notification_start_time = 0;
		long.TryParse( App.GetLang( "notification_start_time" ), out notification_start_time );
		long repeating_interval = 0;
		long.TryParse( App.GetLang( "repeating_interval" ), out repeating_interval );
		
		if( pauseStatus == true ){
				Debug.Log( "resumeTimer:" + App.oldResumeTimer );
				// Unity's integer Range excludes the upper bound, so IDs run from 0 to 65534.
				rndNotifyID = UnityEngine.Random.Range( 0, MAX_NOTIFY_ID );
				Color32 ledColor = new Color32( 0xff, 0x44, 0x44, 0xff );
				Debug.Log( "Send LocalNotification:" + rndNotifyID  );
				LocalNotification.SendRepeatingNotification (rndNotifyID, notification_start_time, repeating_interval, App.GetLang( "mes_title_0" ), App.GetLang( "mes_subtitle_0" ), ledColor, true, true, true, string.Empty );
		}else{
			Debug.Log( "Cancel LocalNotification:" + rndNotifyID  );
			// Resuming cancels the ID stored on the last pause, which is why rndNotifyID is
			// static.
			LocalNotification.CancelNotification( rndNotifyID );
			//バックグラウンド起動時の計算処理
			if( ServerManager.instance == null || ServerManager.instance.isServerInited == false ){
				return;
			}
			// Offline rewards are calculated only after the server time request reports success.
			StartCoroutine( ServerManager.instance.GetNowTime( (res2) =>
        	{
        		if( res2 == true ){
        			OnBackGroundCalc();
        		}
			}) );
			
			TapjoyLib.instance.GetTapPoints();
		}
	}
	void OnBackGroundCalc(){
		// A non-positive oldResumeTimer means there is no earlier time to measure from.
		if( App.oldResumeTimer <= 0 ){
			return;
		}
		long now = App.oldResumeTimer;
		long.TryParse( ServerManager.instance.time, out now );
		Debug.Log( "now:" + now + "\nold:" + App.oldResumeTimer + "\n" );
		
		User.GetData( "spAttackTimer", ref App.spAttackTimer );
		Debug.Log( "cooltimeが:" + App.spAttackTimer + "から" + (App.spAttackTimer - Mathf.Abs( now - App.oldResumeTimer ) ) );
		// The absolute gap is used, so time running backwards also reduces the cooldown, and the
		// clamp below keeps it from going under zero.
		App.spAttackTimer-=Mathf.Abs( now - App.oldResumeTimer );
		if( App.spAttackTimer <= 0 ){
			App.spAttackTimer =0;
		}
		
		User.SetData<float>( "spAttackTimer", App.spAttackTimer );
		long notification_start_time = 0;
		long.TryParse( App.GetLang( "notification_start_time" ), out notification_start_time );
		long repeating_interval = 0;		
		long.TryParse( App.GetLang( "repeating_interval" ), out repeating_interval );
		// If the gap is shorter than the notification start time, only the cooldown is updated and
		// no gold is given.
		if( Mathf.Abs( now - App.oldResumeTimer) < notification_start_time ){
			return;
		}
		// Example: a gap of 7200 with an interval of 3600 gives 7200/3600 - 1 = 1, and a gap
		// shorter than one interval gives -1, which is clamped to 0.
		long cnt = (long)Mathf.Abs( now - App.oldResumeTimer) / repeating_interval - 1;
		if( cnt < 0 ){
			cnt = 0;
		}
		// Gold is the enemy gold for the current floor times (cnt + 1), so the example above pays
		// double.
		double getGold = Calc.GetEnemyGold (App.floor, false, false) * (cnt + 1);
		if( getGold > 0 ){
			App.AddProd (getGold);
			//オフライン報酬の表示を出す
			DialogManager.instance.SetLabel ("YES", "NO", "CLOSE");
			DialogManager.instance.ShowSubmitDialog (string.Format (App.GetLang ("get_prod_mes"), NumberUtility.FormatUnit (getGold, 2, false)), (res2) =>
			{
			});
		}
	}
}
