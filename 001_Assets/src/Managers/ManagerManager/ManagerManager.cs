/*
 * Builds the app's long-lived managers as children of one persistent object. Awake creates the
 * managers needed at once and sets up the main camera; the Start coroutine then adds the rest one
 * at a time, with short waits between them. For the three ad managers, Start polls each one's
 * isInited flag and goes on only once it is true, so later managers are created after earlier ones
 * finish. isInitedAllManager becomes true only after the whole sequence has run, and other code
 * can poll it as a readiness signal. Each creation is skipped when that manager's static instance
 * already exists.
 */
using UnityEngine;
using System.Collections;

public class ManagerManager : MonoBehaviour {
    /// <summary>
    /// Pause in seconds between creation steps and between isInited polls in Start; at 0.05 a wait
    /// loop checks about twenty times a second.
    /// </summary>
    private const float WAIT_TIME = 0.05f;

    public static ManagerManager instance = null;
    /// <summary>
    /// Set only at the very end of Start, so it stays false while any awaited ad manager has not
    /// yet reported isInited.
    /// </summary>
    public bool isInitedAllManager;

    #region 起動時の処理
    /**
     * 起動
     */
    void Awake () {
        // A second copy destroys itself, so the first instance and the managers under it stay the
        // only ones.
        if (instance != null) {
            Destroy(gameObject);
            return;
        }
        instance = this;
        // Kept across scene loads, which also keeps every manager parented under it below.
        DontDestroyOnLoad (gameObject);
        this.gameObject.name = this.GetType().ToString();

        // DailogManager
        if( DialogManager.instance == null ){
            // Each manager gets its own new GameObject parented here so it shares this object's
            // lifetime; the null check avoids a duplicate when one already exists.
            var go = new GameObject ();
            go.transform.SetParent (this.transform);
            go.AddComponent<DialogManager>();
        }
        // ServerManager
        if( ServerManager.instance == null ){
            var go = new GameObject ();
            go.transform.SetParent (this.transform);
            go.AddComponent<ServerManager>();
        }
        // Chartboost
        if( AD_Chartboost.instance == null ){
            var go = new GameObject();
            go.transform.SetParent( this.transform );
            AD_Chartboost ad = go.AddComponent<AD_Chartboost>();
        }
        // Camera周り
        var mainCamera = GameObject.FindGameObjectWithTag( "MainCamera" );
        if( mainCamera.GetComponent<CameraUtility>() == null ){
            mainCamera.AddComponent<CameraUtility>();
        }
        if( mainCamera.GetComponent<ScreenShotCamera>() == null ){
            mainCamera.AddComponent<ScreenShotCamera>();
        }

        // SubCamera
        GameObject obj = Instantiate(Resources.Load("Prefab/ManagerManager/SubCamera")) as GameObject;
        obj.transform.SetParent( this.transform );
        obj.name = "SubCamera";

        // Cover
        obj = Instantiate(Resources.Load("Prefab/ManagerManager/CoverManager")) as GameObject;
        obj.transform.SetParent( this.transform );
        obj.name = "CoverManager";
    }

    /**
     * Init
     */
    IEnumerator Start() {
        // InputManager
        if( InputManager2.instance == null ){
            var go = new GameObject ();
            go.transform.SetParent (transform);
            go.AddComponent<InputManager2>();
        }
        // Waits WAIT_TIME before the next manager, so each creation happens on a later frame.
        yield return new WaitForSeconds(WAIT_TIME);

        // SNS
        if( SNSManager.instance == null ){
            var go = new GameObject ();
            go.transform.SetParent (transform);
            go.AddComponent<SNSManager>();
        }
        yield return new WaitForSeconds(WAIT_TIME);

        // ReviewManager
        if( ReviewManager.instance == null ){
            var go = new GameObject ();
            go.transform.SetParent (transform);
            go.AddComponent<ReviewManager>();
        }
        yield return new WaitForSeconds(WAIT_TIME);

        // 広告系初期化
        // Admob
        if( AD_AdMob.ins == null ){
            var go = new GameObject ();
            go.transform.SetParent (transform);
            var admob = go.AddComponent<AD_AdMob>();
            // Suspends the coroutine until this manager reports isInited; there is no timeout, so
            // every later step and isInitedAllManager wait on it.
            while( !admob.isInited ){
                yield return new WaitForSeconds(WAIT_TIME);
            }
        }
        // AMoAdManager(Indicator生成後に初期化)
        if( AD_AMoAdManager.ins == null ){
            // The indicator is created and parented under the new object first and assigned right
            // after AddComponent, so the manager has it by its Start, though not during its Awake.
            GameObject indicator = Instantiate(Resources.Load("Prefab/ManagerManager/AMoAdIndicator")) as GameObject;
            var go = new GameObject ();
            go.transform.SetParent (transform);
            indicator.transform.SetParent (go.transform);
            AD_AMoAdManager amoad = go.AddComponent<AD_AMoAdManager>();
            amoad.indicator = indicator;
            while( !amoad.isInited ){
                yield return new WaitForSeconds(WAIT_TIME);
            }

        }
        // 広告系初期化
        if( AdManager.instance == null ){
            var go = new GameObject ();
            go.transform.SetParent (transform);
            var admanager = go.AddComponent<AdManager>();
            while( !admanager.isInited ){
                yield return new WaitForSeconds(WAIT_TIME);
            }
        }

        // InAppBillingManager
        if( InAppBillingManager.instance == null ){
            // The event manager component is added to this object before InAppBillingManager, so
            // it already exists when the billing manager's Awake runs.
            var go = new GameObject ();
            go.transform.SetParent (transform);

            // イベントマネージャをアタッチ
            go.AddComponent<OpenIABEventManager> ();
            // InAppBillingManagerをアタッチ
            var inAppBillingManager = go.AddComponent<InAppBillingManager> ();
        }
        yield return new WaitForSeconds(WAIT_TIME);

        // MemoryManager
        if( MemoryManager.instance == null ){
            // Parented after AddComponent, unlike the others, so this manager's Awake runs before
            // it is a child of this object.
            var go = new GameObject ();
            go.AddComponent<MemoryManager>();
            go.transform.SetParent (transform);
        }

        isInitedAllManager = true;
    }

    #endregion
}
