/*
 * Drives a step-by-step tutorial from the App.isTutorial flags. Step n is current when flag n-1 is
 * set and flag n is not; step 0 is current while flag 0 is unset. When nothing blocks it, Update
 * advances steps that depend on time or tap count and shows a popup or an arrow prefab. The public
 * tap methods, called by game UI, advance steps tied to an action and return whether that action
 * is allowed. SetTutorial marks a step done and saves it, and timer delays arrow changes after a
 * step.
 */
using UnityEngine;
using UnityEngine.UI;

using VelriNex;

public class TutorialController : MonoBehaviour
{
	public static TutorialController instance;
	/// <summary>
	/// Used as the "finished" index, so App.isTutorial needs more than 13 entries for those
	/// lookups.
	/// </summary>
	public static int tutorialMAX = 13;
	public bool[] debugTutorialLevelOfAchievement;
	public float timer;

	public int arrowNum;
	GameObject arrow;

	// Use this for initialization
	void Start()
	{
		// Cleared so that Update allocates it once the flags exist.
		debugTutorialLevelOfAchievement = null;
		if ( instance != null)
		{
			Destroy (this.gameObject);
			return;
		}
		instance = this;
	}

	public void ArrowChange(int n)
	{
		// Only one arrow is kept: the previous one is destroyed before the next prefab is created.
		Destroy (arrow);
		arrowNum = n;
		Debug.Log( "Prefab/Tutorial/tutorial_arrow" + n );
		arrow = Instantiate( Resources.Load ("Prefab/Tutorial/tutorial_arrow" + n) ) as GameObject;
	}

	public void PopupChange(int n, string keyword = "tutorial_popup")
	{
		GameObject go = Util.CreatePopup("Prefab/Popup/TutorialPopup","TutorialPopup", this.transform, true);
		GameObject go_bg = GameObjectExtensions.FindDeep( go , "bg_popup" , false );
        SpriteRenderer render = go_bg.GetComponent<SpriteRenderer>();

		//言語ごとの画像を取得する
		render.sprite = Resources.Load< Sprite >( string.Format( "Image/tutorial/tutorial_popup_{0}/{1}{2:D2}" , User.languageDir.Replace("la_","") , keyword , n ) );
	}

	// Update is called once per frame
	void Update ()
	{
		// Any blocking state skips the whole frame, including the timer countdown.
		if( App.isInit == false ) return;
		if( App.isFinish == true ) return;
		if( App.isLoadingAnim == true ) return;
		if( App.isStoryModeAnim == true ) return;
		if( App.sceneName == "StoryModeScene" ) return;//ストーリー読み込み完了まで描画しない
		if( App.nowPopupObj != null ) return;

		if( App.isTutorial == null ) return;
		if( App.isTutorial.Length <= 0 ) return;

		if( debugTutorialLevelOfAchievement == null )
		{
			//セーブデータ読み込みが完了してから
			//debugTutorialLevelOfAchievementに
			//セーブデータを注入する
			debugTutorialLevelOfAchievement = new bool[ App.isTutorial.Length ];
		}
		for( int i = 0 ; i < App.isTutorial.Length ; i++ )
		{
			//isTutorialの内部データを直接見にいくと不具合を起こす可能性が極めて高いので
			//関係のないdebug用配列に対してisTutorialの状態を代入して見た目を確認することにする
			debugTutorialLevelOfAchievement[ i ] = App.isTutorial[ i ];
		}

		// The timer drops by frame time; arrow branches wait until it reaches 0.
		if (timer > 0) {
			timer -= Time.deltaTime;
		}

		// At most one branch runs per frame.
		if( GetTutorial( 0 ) ) {
			PopupChange(1);
			SetTutorial (0);
			timer = 2f;

			//初回チュート時に生産を進める
			App.AddProd( 100d );

			arrow = null;
		}else if( GetTutorial( 1 ) ) {
			PopupChange(2);
			SetTutorial (1);
			timer = 0.1f;
		}else if( timer <= 0 && arrowNum != 1 && GetTutorial( 2 ) ) {
			ArrowChange(1);
		}else if( VelriNex.App.tapCnt >= 10 && GetTutorial( 2 ) ) {
			Destroy (arrow);
			PopupChange(3);
			SetTutorial (2);
			timer = 0.1f;
		}else if( timer <= 0 && arrowNum != 2 && GetTutorial( 3 ) ) {
			ArrowChange(2);
		}else if( timer <= 0 && arrowNum != 3 && GetTutorial( 4 ) ) {
			ArrowChange(3);
		}else if( timer <= 0 && arrowNum != 6 && GetTutorial( 6 ) ) {
			ArrowChange(6);
		}else if( GetTutorial( 8 ) ) {
			SetTutorial (8);
			timer = 0.1f;

			//1周目SP攻撃が撃てるチュートリアル完了
			App.spAttackTimer = 0f;
			User.SetData< float >( "spAttackTimer" , App.spAttackTimer );

			PopupChange( 8 );
		}else if( timer <= 0 && arrowNum != 5 && GetTutorial( 9 ) ) {
			ArrowChange(5);
		}
		else if( GetTutorial( 10 ) ) {
			Destroy (arrow);
			PopupChange( 10 );
			SetTutorial (10);
		}
		else if( GetTutorial( 11 ) ) {
			SetTutorial (11); 
			PopupChange( 11 );
		}
		else if( GetTutorial( 12 ) ) {
			SetTutorial (12);
			PopupChange( 12 );

		}else if( GetTutorial( 13 ) ) {
			// Sets the special-attack timer to its maximum and saves it.
			User.GetData( "spAttackTimer" , out App.spAttackTimer );
			App.spAttackTimer = App.spAttackMax;
			User.SetData( "spAttackTimer" , App.spAttackTimer );

			SetTutorial (13);
			timer = 1f;
		}else if( GetTutorial( 14 ) && timer <= 0 ) {
			SetTutorial (14);

			//チュートリアル終了

		}
	}

	/// <summary>
	/// Allowed during step 2 (flag 1 set, flag 2 not); otherwise allowed only once flag 13 is set.
	/// </summary>
	public bool TouchProd(){
		if (App.isTutorial [1] && App.isTutorial [2] == false) {
			return true;
		} else if (App.isTutorial [tutorialMAX] == false) {
			return false;
		}
		return true;
	}

	public bool HomeButtonTap()
	{
		// The home button is refused while step 2 is current.
		if ( GetTutorial(2) ) { 
			return false;
		}

		if ( GetTutorial(3) ) { 
			SetTutorial (3);
			timer = 0.1f;
			return true;
		}
		return App.isTutorial[tutorialMAX];
	}

	public bool CharaUsagiIconTap(){
		if ( GetTutorial(4) ) { 
			SetTutorial (4);
			ArrowChange(4);
			return true;
		}
		return App.isTutorial[tutorialMAX];
	}

	public bool CharaRaionIconTap(){
		if (  GetTutorial(6) ) { 
			SetTutorial (6);
			ArrowChange(4);
			return true;
		}
		return App.isTutorial[tutorialMAX];
	}

	public bool CharaBuyTap(){
		if ( GetTutorial(5) ) { 
			SetTutorial (5);
			PopupChange( 4 );
			Destroy (arrow);
			timer = 0.1f;
			return true;
		}

		//スタンプ購入時
		if ( GetTutorial(7) ) { 
			SetTutorial (7);
			PopupChange( 5 );
			Destroy (arrow);
			Destroy( App.nowWindowObj );
			return true;
		}

		return App.isTutorial[tutorialMAX];
	}

	public bool ShopButtonPush(){
		if ( GetTutorial(9) ) { 
			SetTutorial (9);
			return true;
		}
		return App.isTutorial[tutorialMAX];
	}

	public bool BoostIconTap(){
		if ( GetTutorial(10) ) { 
			SetTutorial (10);
			return true;
		}
		return App.isTutorial[tutorialMAX];
	}

	public bool BoostBuy(){
		if ( GetTutorial(11) ) {
			CameraUtility.instance.SceneTrans( "HomeScene" );
			PopupChange( 7 );
			SetTutorial (11);
			return true;
		}
		return false;
	}

	public bool SPAttackPush()
	{
		// Starts step 9 but does not complete it; SPAttackEnd sets the flag and shows popup 9.
		if ( GetTutorial(9) ) { 
			App.isEffectAnim = true;

			Destroy (arrow);

			return true;
		}
		return false;
	}

	public void SPAttackEnd(){
		SetTutorial (9);
		PopupChange(9);
	}


	public bool CharaAnimStop()
	{
		if ( GetTutorial(14) ) { 
			return true;
		}
		return false;
	}


	/// <summary>
	/// For example, with flags [true, true, false, ...], GetTutorial(2) is true. An n at or past
	/// the array length logs and returns true.
	/// </summary>
	bool GetTutorial(int n)
	{
		if( n <= 0 )
		{
			return !App.isTutorial[ 0 ];
		}
		else if( n >= App.isTutorial.Length )
		{
			//size over
			Debug.Log( "チュートリアルフラグの枠が足りません" );

			return true;
		}
		else
		{
			return ( App.isTutorial[ n - 1 ] && !App.isTutorial[ n ] );
		}
	}

	void SetTutorial (int n){
		//チュートリアルをクリアシテルゾ!
		App.isTutorial [n] = true;

		//セーブデータに入ってきます
		User.SetData<string>( "isTutorial_" + n , "" + App.isTutorial[n] );
		Debug.Log( "チュートリアル" + n + "達成!!");
	}

	/// <summary>
	/// Returns true if any flag from n to the end of the array is set.
	/// </summary>
	public bool TutorialLimit( int n = 13 )
	{
		//n番目に達してなかったらreturn false

		for( ; n < App.isTutorial.Length ; n++ )
		{
			if( App.isTutorial[ n ] == true )
			{
				return true;
			}
		}

		return false;
	}
}
