/*
 * Turns mouse and touch input into game actions, and persists as one shared instance across scene
 * loads. On each Update, once App is initialised and not finished, it first handles taps on the
 * character or boss icons that App.uiEventTouchObj reports, then takes the press/hold/release
 * path: MultiTouch when two or more fingers are down, otherwise SingleTouch. A press is raycast in
 * 2D, stored in the shared fields obj, objname and root (and per finger in the multi arrays), and
 * given dimming and sound feedback. A release on the same object dispatches through sceneMap by
 * App.sceneName. HomeScene then calls every popup and footer handler in turn; each one checks the
 * tapped button's parent chain and acts only on its own buttons: purchases, preview animation,
 * shares, reward videos, stage changes and closing.
 */
using UnityEngine;
using System.Collections;
using VelriNex;
using System.IO;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Awake keeps the first instance in the static field and destroys any later copy, so only the
/// surviving object reads input and owns sceneMap.
/// </summary>
public class InputManager : MonoBehaviour
{

    public static InputManager instance = null;

    /// <summary>
    /// The collider object hit by the current press. It is cleared to null when a single-touch
    /// release lands elsewhere, so TouchEndBehaviour and dispatch run only while it is set.
    /// </summary>
    public GameObject obj;
    /// <summary>
    /// Name of the pressed object, captured at press time; every scene and popup handler chooses
    /// its action by comparing this string with button names.
    /// </summary>
    public string objname;
    /// <summary>
    /// Direct parent of the pressed object. Popup handlers test root.transform.parent's name, so a
    /// button counts as part of a popup only when it sits exactly two levels below the popup
    /// object; Footer tests root's own name.
    /// </summary>
    public GameObject root;

    private GameObject console;

    /// <summary>
    /// Copied from App.uiEventTouchObj at the start of every active frame; a name containing
    /// AutoProd or BOSS opens a character or boss popup.
    /// </summary>
    public GameObject uieventObj;


    /// <summary>
    /// Names listed here are the only hits MultiTouch tracks per finger; when two or more fingers
    /// are down, any other hit is ignored.
    /// </summary>
    [SerializeField][Header("マルチタップ可能なオブジェクト.")]
    private string[] MultiTouchObj = new string[] { "TouchProd" };

    /// <summary>
    /// Exact object names that skip the half-alpha press dimming; TouchBeginBehaviour records the
    /// result in isNoResponseObj for the release step.
    /// </summary>
    [SerializeField][Header("タッチしても半透明にしないオブジェクト.")]
    private string[] NoResponseObj = new string[] { "Filter", "bg_white", "Splash", "bg_story_mes" ,"TouchProd"};

    /// <summary>
    /// The three sound lists are checked independently, so a name placed in more than one list
    /// plays each matching sound on the same press.
    /// </summary>
    [SerializeField][Header("タッチ効果音鳴らすオブジェクト.")]
    private string[] TOUCH_SE_ResponseObj = new string[] { "TouchProd" };

    [SerializeField][Header("OK効果音鳴らすオブジェクト.")]
    private string[] OK_SE_ResponseObj = new string[] { "bt_shaer", "bt_review"};

    [SerializeField][Header("Cancel効果音鳴らすオブジェクト.")]
    private string[] CANCEL_SE_ResponseObj = new string[] { "bt_close"};

    /// <summary>
    /// PermitDestroy destroys an object only when its name equals one of these entries exactly; any
    /// other object passed to it is left alive.
    /// </summary>
    [SerializeField][Header("InputManagerが消してもいいオブジェクト.")]
    private string[] PermitDeleteObj = new string[] { "CharaPopup", "SharePopup", "ShareBoostPopup", "ReviewPopup", "ItemPopup", "NextStagePopup", "GameOverPopup", "BossPopup", "Console", "TutorialPopup", "CharaShopCanvas", "ShopCanvas", "HistoryCanvas", "FreePopup"};

    /// <summary>
    /// Written at press and read at release, so release restores full alpha only on objects that
    /// press actually dimmed.
    /// </summary>
    public bool isNoResponseObj;

    /// <summary>
    /// Press-time ray and hit; the release step uses the separate rayUp and hitUp so it can compare
    /// its result against the object pressed.
    /// </summary>
    private Ray ray;
    private RaycastHit2D hit;

    private Ray rayUp;
    private RaycastHit2D hitUp;

    /// <summary>
    /// World-space point of the latest press, written in both the single and the multi path from
    /// the screen position.
    /// </summary>
    public Vector3 nowTouchPosSingle;
    private Vector3[] nowTouchPos = new Vector3[10];

    /// <summary>
    /// Per-finger slots indexed by the touch's position in Input.touches (0–9): the tracked object,
    /// its name and its parent, copied into obj, objname and root whenever that finger is handled.
    /// </summary>
    public GameObject[] multi = new GameObject[10];
    public string[] multiName = new string[10];
    public GameObject[] multiRoot = new GameObject[10];


    //文字列を参考に関数を呼び出す
    private delegate void SomeScene();

    // ほんとは C# で文字列で関数呼ぶな! ゼッタイ!
    private Dictionary<string, SomeScene> sceneMap;

    /// <summary>
    /// Refreshed each active frame; holds an empty string when no popup is open.
    /// </summary>
    public string nowPopupName;


    /// <summary>
    /// Destroy that refuses objects whose names are missing from PermitDeleteObj. A null argument
    /// returns at once. For example, "SharePopup" is destroyed, while an object with any name
    /// outside the list stays.
    /// </summary>
    void PermitDestroy(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }

        bool isMatched = false;
        foreach (string name in PermitDeleteObj)
        {
            if (name == obj.name)
            {
                isMatched = true;
                break;
            }
        }

        if (isMatched)
        {
            Destroy(obj);
        }
    }

    /// <summary>
    /// The early return leaves a duplicate without sceneMap, so its Update never reaches the
    /// dispatch step; only the kept instance is initialised.
    /// </summary>
    void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            DontDestroyOnLoad(gameObject);
            instance = this;
        }

        // Reset on start so the first release does not read a stale flag.
        isNoResponseObj = false;

        ray = new Ray();
        hit = new RaycastHit2D();

        // ほんとは c# だけで文字列から呼び出しはしたくない! ゼッタイ!
        sceneMap = new Dictionary<string, SomeScene>();
        // Keys must match the values App.sceneName takes; release dispatch indexes this dictionary
        // directly, and the indexer throws KeyNotFoundException for a name that is not registered.
        sceneMap["HomeScene"] = HomeScene;
        sceneMap["ShopScene"] = ShopScene;
        sceneMap["HistoryScene"] = HistoryScene;
        sceneMap["StoryModeScene"] = StoryModeScene;

    }

    /// <summary>
    /// Press feedback for obj, which must be non-null here. It dims the sprite unless the name is
    /// exempt, then plays the touch, OK and cancel sounds for names found in the matching lists.
    /// </summary>
    void TouchBeginBehaviour()
    {
        isNoResponseObj = false;
        foreach (string name in NoResponseObj)
        {
            if (obj.name == name)
            {
                isNoResponseObj = true;
                break;
            }
        }

        // Dimming halves the current alpha, so 1 becomes 0.5; objects without a SpriteRenderer get
        // no visual change.
        if (!isNoResponseObj)
        {
            SpriteRenderer sprite = obj.GetComponent<SpriteRenderer>();
            if (sprite)
            {
                Color color = sprite.color;
                color.a /= 2f;
                sprite.color = color;
            }
        }

        // Each sound check scans its list with an exact string match and stops at the first hit.
        bool isTouchSE = false;
        foreach (string name in TOUCH_SE_ResponseObj)
        {
            if (obj.name == name)
            {
                isTouchSE = true;
                break;
            }
        }
        if (isTouchSE)
        {
            SoundManager.instance.Play("se/touch.wav", false, false);
        }

        bool isOkSE = false;
        foreach (string name in OK_SE_ResponseObj)
        {
            if (obj.name == name)
            {
                isOkSE = true;
                break;
            }
        }
        if (isOkSE)
        {
            SoundManager.instance.Play("se/ok.wav", false, false);
        }

        bool isCancelSE = false;
        foreach (string name in CANCEL_SE_ResponseObj)
        {
            if (obj.name == name)
            {
                isCancelSE = true;
                break;
            }
        }
        if (isCancelSE)
        {
            SoundManager.instance.Play("se/cancel.wav", false, false);
        }
    }

    /// <summary>
    /// Hook called every frame while a tracked press is held; it has no body.
    /// </summary>
    void TouchingBehaviour()
    {

    }

    /// <summary>
    /// Release feedback, called whenever a press object exists, even when the finger ends up off
    /// that object.
    /// </summary>
    void TouchEndBehaviour()
    {
        // The TouchProd object is forced back to unit scale on release.
        if (objname == "TouchProd")
        {
            obj.transform.localScale = new Vector3(1f, 1f, 1f);
        }

        // Alpha is set to 1 rather than doubled back, so a sprite that rested at 0.8 alpha ends at
        // 1 after a tap.
        if (!isNoResponseObj)
        {
            SpriteRenderer sprite = obj.GetComponent<SpriteRenderer>();
            if (sprite)
            {
                Color color = sprite.color;
                color.a = 1f;
                sprite.color = color;
            }
        }
    }

    /// <summary>
    /// Mouse or single-touch path. Press, hold and release are checked in that order within one
    /// frame, so a press and a release in the same frame are both handled. App.isTouchClock is true
    /// only on the frame of a press.
    /// </summary>
    void SingleTouch()
    {
        if (Input.GetMouseButtonDown(0))
        {
            App.isTouchClock = true;
            // Cleared before the raycast, so a press on empty space leaves obj null and objname
            // empty; later frames then skip the hold and release feedback.
            obj = null;
            objname = "";

            // Physics2D.Raycast takes the ray's origin and direction as Vector2, so their z parts
            // are dropped.
            ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            hit = Physics2D.Raycast(ray.origin, ray.direction);

            if (hit)
            {
                obj = hit.collider.gameObject;
                objname = obj.name;

                // A hit with no parent sets obj and objname but returns before root, OnTouch and
                // feedback; root keeps whatever value an earlier press gave it.
                if (obj.transform.parent == null)
                {
                    return;
                }

                root = obj.transform.parent.gameObject;

                if (obj)
                {
                    // DontRequireReceiver lets objects without an OnTouch method take the message
                    // without an error.
                    obj.SendMessage("OnTouch", SendMessageOptions.DontRequireReceiver);
                    nowTouchPosSingle = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    TouchBeginBehaviour();
                }
            }
        }
        else
        {
            App.isTouchClock = false;
        }

        if (Input.GetMouseButton(0) && obj)
        {
            TouchingBehaviour();
        }

        // A second raycast at the release position decides whether the tap counts: press on
        // bt_buy, release on bt_buy dispatches; press on bt_buy, release on the background clears
        // obj and nothing runs.
        if (Input.GetMouseButtonUp(0))
        {
            rayUp = Camera.main.ScreenPointToRay(Input.mousePosition);
            hitUp = Physics2D.Raycast(rayUp.origin, rayUp.direction);

            // Feedback is restored before the hit test, so a press dragged off its object is still
            // undimmed.
            if (obj)
            {
                TouchEndBehaviour();
            }

            // A tap counts only when the same collider object is hit at press and release.
            if (hitUp)
            {
                if (obj != hitUp.collider.gameObject)
                {
                    obj = null;
                }
                else
                {
                    // Runs the handler for the current scene; it reads the objname and root stored
                    // at press time.
                    sceneMap[App.sceneName]();
                }
            }
            else
            {
                obj = null;
            }
        }
    }

    /// <summary>
    /// Up to ten touches, each handled by its own phase. Only objects named in MultiTouchObj are
    /// tracked; shared obj, objname and root are overwritten with each finger's slot before any
    /// behaviour or handler runs, so those fields end up describing the last finger handled this
    /// frame.
    /// </summary>
    void MultiTouch()
    {
        // Slot i follows the touch's index in Input.touches, capped at ten slots.
        for (int i = 0; i < Input.touches.Length && i < 10; i++)
        {
            Touch touch = Input.touches[i];

            if (touch.phase == TouchPhase.Began)
            {
                App.isTouchClock = true;

                ray = Camera.main.ScreenPointToRay(touch.position);
                hit = Physics2D.Raycast(ray.origin, ray.direction);

                if (hit)
                {
                    bool isMulti = false;
                    foreach (string name in MultiTouchObj)
                    {
                        if (hit.collider.gameObject.name == name)
                        {
                            isMulti = true;
                            break;
                        }
                    }

                    // Hits on names outside MultiTouchObj are skipped for this finger; its slot is
                    // not written.
                    if (!isMulti)
                    {
                        continue;
                    }

                    multi[i] = hit.collider.gameObject;
                    multiName[i] = multi[i].name;

                    if (multi[i].transform.parent == null)
                    {
                        continue;
                    }

                    multiRoot[i] = multi[i].transform.parent.gameObject;

                    // Copying the slot into the shared fields lets TouchBeginBehaviour and the
                    // scene handlers serve this finger as if it were a single touch.
                    if (multi[i])
                    {
                        obj = multi[i];
                        objname = multiName[i];
                        root = multiRoot[i];
                        nowTouchPosSingle = Camera.main.ScreenToWorldPoint(touch.position);
                        TouchBeginBehaviour();
                    }
                }
            }

            // Moved and Stationary both count as holding, so a finger that stays still still gets
            // TouchingBehaviour each frame.
            if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
            {
                if (multi[i])
                {
                    obj = multi[i];
                    objname = multiName[i];
                    root = multiRoot[i];
                    TouchingBehaviour();
                }
            }

            // On Ended the slot's feedback is restored first; the slot is then cleared unless the
            // release hits a multi-touch object that is the same one pressed, in which case the
            // scene handler runs.
            if (touch.phase == TouchPhase.Ended)
            {
                rayUp = Camera.main.ScreenPointToRay(touch.position);
                hitUp = Physics2D.Raycast(rayUp.origin, rayUp.direction);

                if (multi[i])
                {
                    obj = multi[i];
                    objname = multiName[i];
                    root = multiRoot[i];
                    TouchEndBehaviour();
                }

                // A release on a non-multi-touch object or on nothing clears the slot without
                // dispatching.
                if (hitUp)
                {
                    bool isMulti = false;
                    foreach (string name in MultiTouchObj)
                    {
                        if (hitUp.collider.gameObject.name == name)
                        {
                            isMulti = true;
                            break;
                        }
                    }

                    if (!isMulti)
                    {
                        multi[i] = null;
                        continue;
                    }

                    if (multi[i] != hitUp.collider.gameObject)
                    {
                        multi[i] = null;
                    }
                    else
                    {
                        // objname and root were set from this slot just above, so the handler acts
                        // for this finger's object.
                        sceneMap[App.sceneName]();
                    }
                }
                else
                {
                    multi[i] = null;
                }
            }
        }
    }

    /// <summary>
    /// Per-frame entry point. It does nothing until App.isInit is set or once App.isFinish is set,
    /// and handles UI-event icon taps before touch input.
    /// </summary>
    void Update()
    {
        if (!App.isInit)
        {
            return;
        }

        if (App.isFinish)
        {
            return;
        }

        // An empty string stands for "no popup", so code comparing names never meets a null.
        nowPopupName = App.nowPopupObj != null ? App.nowPopupObj.name : "";

        uieventObj = App.uiEventTouchObj;
        if (uieventObj != null)
        {
            // For an icon named "AutoProd3", Replace leaves "3" and the id becomes 3. A remainder
            // that does not parse makes TryParse write 0, which selects character 0.
            if (uieventObj.name.IndexOf("AutoProd") >= 0)
            {
                App.selectPopupCharaMode = "walk";
                App.selectPopupCharaType = 0;
                // Walk mode and type 0 set the popup up as a character view; the boss branch below
                // uses type 1.
                int.TryParse(uieventObj.name.Replace("AutoProd", ""), out App.selectPopupCharaID);

                // Ids 0 and 1 let the tutorial decide whether the popup may open; every other id
                // opens it only when the final tutorial flag is set.
                bool isTuto = App.isTutorial[TutorialController.tutorialMAX];
                if (App.selectPopupCharaID == 0)
                {
                    isTuto = TutorialController.instance.CharaRaionIconTap();
                }
                else if (App.selectPopupCharaID == 1)
                {
                    isTuto = TutorialController.instance.CharaUsagiIconTap();
                }

                if (isTuto)
                {
                    Util.CreatePopup("Prefab/Popup/CharaPopup", "CharaPopup");
                }
                // Cleared after handling so the same icon tap does not open the popup again on the
                // next frame.
                App.uiEventTouchObj = null;
            }
            else if (uieventObj.name.IndexOf("BOSS") >= 0)
            {
                App.selectPopupCharaMode = "walk";
                App.selectPopupCharaType = 1;
                int.TryParse(uieventObj.name.Replace("BOSS", ""), out App.selectPopupCharaID);
                Util.CreatePopup("Prefab/Popup/BossPopup", "BossPopup");
                App.uiEventTouchObj = null;
            }
        }

        // Two or more touches use the multi path; one touch or the mouse uses SingleTouch.
        if (Input.touchCount >= 2)
        {
            MultiTouch();
        }
        else
        {
            SingleTouch();
        }
    }

    /// <summary>
    /// Static, so the tap count toward the next interstitial carries across scene loads and
    /// instances.
    /// </summary>
    static int tapInterstitialCnt = 0;

    /// <summary>
    /// Handles a tap on the TouchProd object. It counts taps for an interstitial, persists the
    /// total tap count, and then, if the tutorial and animation state allow and the enemy still has
    /// HP, deals touch damage and shows its number.
    /// </summary>
    void TouchProdProcess()
    {
        int interLimit = 0;
        // A missing or non-numeric server value leaves interLimit at 0, and the counter is at
        // least 1 after the increment, so then every tap requests an interstitial.
        int.TryParse(Server.GetBind("tap_interstitial_cnt"), out interLimit);

        tapInterstitialCnt++;

        // With a limit of 20, the 20th tap requests the ad and resets the counter to 0.
        if (tapInterstitialCnt >= interLimit)
        {
            tapInterstitialCnt = 0;
            AdManager.ins.ShowInterstitial("tap_inter");
        }

        // The tap total is read from User, incremented and written back, so it persists before any
        // gate below can return.
        User.GetData("tapCnt", out App.tapCnt);
        App.tapCnt++;
        User.SetData<int>("tapCnt", App.tapCnt);

        // The tutorial may swallow the tap after it has been counted.
        if (!TutorialController.instance.TouchProd())
        {
            return;
        }

        // No damage while a clear, game-over or stage-start animation plays, or while
        // App.isTouchAble is false.
        if (App.isClearAnim || App.isGameOverAnim || !App.isTouchAble || App.isStageStartAnim)
        {
            return;
        }

        if (App.enemyHP > 0)
        {

            // Damage is passed as a negative amount using the in-memory touchPower; AddDamage's
            // return becomes App.isClearAnim.
            App.isClearAnim = App.AddDamage(-App.touchPower, true);
            // touchPower is reloaded from User after the hit, and this reloaded value is what the
            // high-damage record and the displayed number use.
            User.GetData("touchPower", out App.touchPower);
            User.GetData("highDamage", out App.highDamage);
            if (App.touchPower > App.highDamage)
            {
                App.highDamage = App.touchPower;
                User.SetData<double>("highDamage", App.highDamage);
            }

            // The popup origin mirrors the sprite's bounds centre in x, adds it in y, and adds a
            // fixed (460, 90) offset to the boss position.
            Vector3 bossOrigin = App.BOSS.GetComponent<SpriteRenderer>().sprite.bounds.center;

            // Boss at (100, 200) with a sprite centre of (10, 5) gives an origin of (550, 295);
            // the text then lands at x 530–570, y 275–315, z −6.
            Vector3 dispPosOrigin = App.BOSS.transform.position + new Vector3(-bossOrigin.x, bossOrigin.y) + new Vector3(460f, 90, 0f);
            // Math.Floor drops the fraction, so 12.7 is shown as "-12".
            DamageDisp.instance.Init("-" + System.Math.Floor(App.touchPower), new Vector3(
                Random.Range(dispPosOrigin.x - 20f, dispPosOrigin.x + 20f),
                Random.Range(dispPosOrigin.y - 20f, dispPosOrigin.y + 20f),
                -6f));


            App.isTouchAnim = true;
        }
    }

    // id=0
    void HomeScene()
    {
        // Every handler is called for each tap, and each returns unless root, or root's parent,
        // has its own name, so the order only matters when several conditions could match. Footer
        // runs first.
        Footer();

        // A window is closed from here only when no popup is open and the final tutorial flag is
        // set.
        if (App.nowWindowObj != null && App.nowPopupObj == null && objname == "bt_close" && App.isTutorial[TutorialController.tutorialMAX])
        {
            PermitDestroy(App.nowWindowObj);
        }

        CharaPopup();
        SharePopup();
        NextStagePopup();
        GameOverPopup();
        BossPopup();
        ItemPopup();
        SharePopup();
        ReviewPopup();
        FreePopup();
        IABPopup();
        ShareBoostPopup();

        if (objname == "bt_close" && root.name == "CharaShopCanvas" && App.isTutorial[TutorialController.tutorialMAX])
        {
            PermitDestroy(App.nowWindowObj);
        }

        if (objname == "bt_close" && root.name == "ShopCanvas")
        {
            PermitDestroy(App.nowWindowObj);
        }
        if (objname == "bt_close" && root.name == "HistoryCanvas")
        {
            PermitDestroy(App.nowWindowObj);
        }


        // TouchProd deals a normal tap; EffectGage fires the special attack.
        if (objname == "TouchProd")
        {
            TouchProdProcess();
        }
        else if (objname == "EffectGage")
        {
            // While the tutorial's special-attack step is active, the shown number is the full
            // enemy HP, but enemyHP − 1 is dealt: with 500 HP the call is AddDamage(−499), leaving
            // 1.
            if (TutorialController.instance.SPAttackPush())
            {
                Vector3 bossOrigin = App.BOSS.GetComponent<SpriteRenderer>().sprite.bounds.center;

                Vector3 dispPosOrigin = App.BOSS.transform.position + new Vector3(-bossOrigin.x, bossOrigin.y) + new Vector3(460f, 90, 0f);
                DamageDisp.instance.Init("-" + NumberUtility.FormatUnit(App.enemyHP, 2, false), new Vector3(
                    Random.Range(dispPosOrigin.x - 20f, dispPosOrigin.x + 20f),
                    Random.Range(dispPosOrigin.y - 20f, dispPosOrigin.y + 20f),
                    -6f));
                App.AddDamage(-App.enemyHP + 1, false);

                return;
            }

            // Outside the tutorial step, the special attack needs touch enabled, no clear or
            // game-over animation, and a living enemy.
            if (!App.isTouchAble)
            {
                return;
            }

            if (App.isClearAnim || App.isGameOverAnim)
            {
                return;
            }

            if (App.enemyHP > 0)
            {

                // The stored timer is loaded and then overwritten with spAttackMax, restarting the
                // gauge; the new value is persisted below.
                User.GetData("spAttackTimer", out App.spAttackTimer);
                User.GetData("highDamage", out App.highDamage);
                App.spAttackTimer = App.spAttackMax;
                App.isEffectAnim = true;
                // Special damage comes from Calc and can raise the persisted high-damage record
                // before it is applied.
                double spAttackPow = Calc.DamageSPAttackToEnemy();
                if (spAttackPow > App.highDamage)
                {
                    App.highDamage = spAttackPow;
                    User.SetData<double>("highDamage", App.highDamage);
                }
                User.SetData<float>("spAttackTimer", App.spAttackTimer);
                App.isClearAnim = App.AddDamage(-spAttackPow, false);

                Vector3 bossOrigin = App.BOSS.GetComponent<SpriteRenderer>().sprite.bounds.center;

                Vector3 dispPosOrigin = App.BOSS.transform.position + new Vector3(-bossOrigin.x, bossOrigin.y) + new Vector3(460f, 90, 0f);
                DamageDisp.instance.Init("-" + NumberUtility.FormatUnit(spAttackPow, 2, false), new Vector3(
                    Random.Range(dispPosOrigin.x - 20f, dispPosOrigin.x + 20f),
                    Random.Range(dispPosOrigin.y - 20f, dispPosOrigin.y + 20f),
                    -6f));

            }
        }

    }

    /// <summary>
    /// Called with a 1-based history number; StoryInit receives n − 1, so OnHistory(1) starts story
    /// 0 before the scene transition.
    /// </summary>
    public void OnHistory(int n)
    {
        int historyID = n;

        StoryController.instance.StoryInit(historyID - 1);
        CameraUtility.instance.SceneTrans("StoryModeScene");
    }

    /// <summary>
    /// Public entry for item buttons. The recovery-capsule id opens the boost popup and other ids
    /// open the generic item popup, each opening only when the tutorial allows it.
    /// </summary>
    public void OnBuyItem(int n)
    {
        App.selectPopupItemID = n;

        bool isTuto = App.isTutorial[TutorialController.tutorialMAX];

        Debug.Log("itemID:" + App.selectPopupItemID + "/capsuleID:" + App.ItemRecoveryCapsuleID);
        // Only the capsule consults the tutorial step; other items require the final tutorial
        // flag.
        if (App.selectPopupItemID == App.ItemRecoveryCapsuleID)
        {
            isTuto = TutorialController.instance.BoostIconTap();
        }

        if (isTuto)
        {

            if (App.selectPopupItemID == App.ItemRecoveryCapsuleID)
            {
                // The boost prefab is created under the name "ItemPopup", the same name the
                // ItemPopup handler tests and PermitDeleteObj lists.
                GameObject popup = Util.CreatePopup("Prefab/Popup/BoostPopup", "ItemPopup");
                if (TutorialController.instance.BoostBuy())
                {
                    // During the boost-buy tutorial step, buttons 2 to 4 lose their colliders and
                    // their frames drop to 0.3 alpha, leaving bt_buy_1 as the only tappable
                    // purchase.
                    for (int i = 2; i <= 4; i++)
                    {
                        popup.FindDeep("bt_buy_" + i).GetComponent<BoxCollider2D>().enabled = false;
                        popup.FindDeep("bt_buy_" + i).FindDeep("bg_frame").GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0.3f);
                    }
                }

            }
            else
            {
                Util.CreatePopup("Prefab/Popup/ItemPopup", "ItemPopup");
            }

        }
    }

    public void OnReview()
    {
        Util.CreatePopup("Prefab/Popup/ReviewPopup", "ReviewPopup");
    }

    public void OnShareBoost()
    {
        Util.CreatePopup("Prefab/Popup/ShareBoostPopup", "ShareBoostPopup");
    }

    public void OnFree()
    {
        Util.CreatePopup("Prefab/Popup/FreePopup", "FreePopup");
    }

    public void OnSale()
    {
        // Passes "FreePopup" as the name argument, the same one OnFree uses, so taps inside are
        // tested by the FreePopup handler.
        Util.CreatePopup("Prefab/Popup/IABPopup", "FreePopup");
    }

    // id=1
    void ShopScene()
    {

    }

    // id=2
    void HistoryScene()
    {

    }


    // id=3
    void StoryModeScene()
    {
        // Runs the share handler first, then handles the story controls.
        SharePopup();

        // A tap on the message box only raises App.isMesBoxClick; bt_skip ends the story at once.
        if (objname == "bg_story_mes")
        {
            
            App.isMesBoxClick = true;
        }
        else if (objname == "bt_skip")
        {
            StoryController.instance.StoryEnd();
        }

    }

    /// <summary>
    /// Handles buttons whose root's parent is named CharaPopup: buying the selected character,
    /// cycling its preview animation, sharing its image and closing the popup.
    /// </summary>
    void CharaPopup()
    {
        // Button hierarchy is popup → root → button; a root without a parent cannot belong to a
        // popup.
        if (root.transform.parent == null)
        {
            return;
        }

        if (root.transform.parent.gameObject.name != "CharaPopup")
        {
            return;
        }

        // Columns of the chara row used here: [2] is the base price passed to Calc.CostChara, [6]
        // is the purchase limit, [11] is the reward string applied on purchase.
        if (objname == "bt_buy")
        {

            long num = App.charaNum[App.selectPopupCharaID];
            string[] item = App.chara[App.selectPopupCharaID];

            int limit = 0;
            // A limit of −1 means unlimited and becomes int.MaxValue; an unparsable value becomes
            // 0, which blocks every purchase.
            int.TryParse(item[6], out limit);
            if (limit == -1)
            {
                limit = int.MaxValue;
            }

            // Negative counts mark characters not yet purchasable. For example, count 5 with limit
            // 10 can be bought, count −1 cannot, and count 10 with limit 10 cannot.
            if (num >= 0 && num < limit)
            {
                double prod = 0;
                double cost = 0;

                double.TryParse(item[2], NumberStyles.Float, CultureInfo.InvariantCulture, out prod);
                double.TryParse(item[3], NumberStyles.Float, CultureInfo.InvariantCulture, out cost);

                // prod holds the computed price for the owned count, and CostCheck compares it
                // with the player's prod.
                prod = Calc.CostChara(prod, num, App.selectPopupCharaID);

                // CostCheck spends prod and applies column [11] through GetResultItem, which
                // writes User data and reloads App, before the counts are refreshed below.
                if (CostCheck(item, prod, 11))
                {

                    TutorialController.instance.CharaBuyTap();

                    // Counts are reread for the charaNum_MAX entries so the arrays reflect what
                    // the reward string wrote.
                    int maxpurchase = 0;
                    User.GetData("charaNum_MAX", out maxpurchase);
                    for (int i = 0; i < maxpurchase; i++)
                    {
                        User.GetData("charaNum_" + i, out App.charaNum[i]);
                    }
                    User.GetData("charaClassNum", out App.charaClassNum);

                    // 魔王は天魔を解除、8章は4章の前提があるので4章を解除、 5~7章(11~14)は充分に前の章がじゅんびできていればど変態かM以外たどり着かないので、いちいち解除しない。
                    if (App.selectPopupCharaID == 18)
                    {
                        // Buying id 18 raises id 19 from −1 or lower to 0.
                        if (App.charaNum[19] <= -1)
                        {
                            App.charaNum[19] = 0;
                        }


                    }
                    else if (App.selectPopupCharaID <= 17)
                    {
                        // Buying id 3 turns charaNum[4] from −1 into 0 and charaNum[5] from −3
                        // into −1; ids above 17 other than 18 unlock nothing.
                        if (App.charaNum[App.selectPopupCharaID + 1] <= -1)
                        {
                            App.charaNum[App.selectPopupCharaID + 1] = 0;
                        }

                        if (App.charaNum[App.selectPopupCharaID + 2] <= -2)
                        {
                            App.charaNum[App.selectPopupCharaID + 2] = -1;
                        }

                    }

                    // A count of exactly 1 after the purchase marks the first buy, which adds to
                    // charaClassNum.
                    if (App.charaNum[App.selectPopupCharaID] == 1)
                    {
                        Debug.Log("初めて" + App.selectPopupCharaID + "を購入した.");
                        App.charaClassNum++;
                        // Only ids below 15 get a battle map entry, set to id + 1.
                        if (App.selectPopupCharaID < 15)
                        {
                            App.battleCharaMap[App.selectPopupCharaID] = App.selectPopupCharaID + 1;
                        }

                    }



                    // The review checkpoint gets the id and its new count.
                    ReviewManager.instance.CheckPoint_CharaBuy(App.selectPopupCharaID, App.charaNum[App.selectPopupCharaID]);


                    // Counts and class number are written back after the unlock changes so the
                    // raised states persist.
                    for (int i = 0; i < maxpurchase; i++)
                    {
                        User.SetData<int>("charaNum_" + i, App.charaNum[i]);
                    }
                    User.SetData<int>("charaClassNum", App.charaClassNum);

                }
                else
                {
                    // NotBuyAnim tells the popup to play its refusal animation.
                    App.nowPopupObj.SendMessage("NotBuyAnim");
                }
            }
            else
            {
                Debug.Log("制限にひっかかりました:" + num);
                App.nowPopupObj.SendMessage("NotBuyAnim");
            }

        }

        // Left from walk sends ChangeSpriteWalk and stores dead; from atk it sends
        // ChangeSpriteAttack and stores walk; from dead it sends ChangeSpriteDestroy and stores
        // atk.
        if (objname == "bt_popup_allowL")
        {
            switch (App.selectPopupCharaMode)
            {
                case "walk":
                    GameObject.Find("CharaPopup/AnimRoot/bg_chara").SendMessage("ChangeSpriteWalk");
                    App.selectPopupCharaMode = "dead";
                    break;

                case "atk":
                    GameObject.Find("CharaPopup/AnimRoot/bg_chara").SendMessage("ChangeSpriteAttack");
                    App.selectPopupCharaMode = "walk";
                    break;

                case "dead":
                    GameObject.Find("CharaPopup/AnimRoot/bg_chara").SendMessage("ChangeSpriteDestroy");
                    App.selectPopupCharaMode = "atk";
                    break;
            }
        }
        else if (objname == "bt_popup_allowR")
        {
            // Right steps walk → atk → dead → walk, sending the sprite message for the mode it
            // stores.
            switch (App.selectPopupCharaMode)
            {
                case "walk":
                    GameObject.Find("CharaPopup/AnimRoot/bg_chara").SendMessage("ChangeSpriteAttack");
                    App.selectPopupCharaMode = "atk";
                    break;

                case "dead":
                    GameObject.Find("CharaPopup/AnimRoot/bg_chara").SendMessage("ChangeSpriteWalk");
                    App.selectPopupCharaMode = "walk";
                    break;

                case "atk":
                    GameObject.Find("CharaPopup/AnimRoot/bg_chara").SendMessage("ChangeSpriteDestroy");
                    App.selectPopupCharaMode = "dead";
                    break;
            }
        }

        // CharaShare writes chara.png before calling back, so the post is made after the download
        // attempt completes; it also sets App.isPostBoost.
        if (objname == "share_01")
        {
            StartCoroutine(CharaShare((res2) =>
            {

                App.isPostBoost = true;
                SNSManager.instance.PostToFacebook(App.Rep(Server.GetBind("share_text_" + User.languageFile)), Server.GetBind("share_url"), Application.persistentDataPath + "/chara.png");

            }));
        }
        else if (objname == "share_02")
        {
            StartCoroutine(CharaShare((res2) =>
            {

                App.isPostBoost = true;
                SNSManager.instance.PostToTwitter(App.Rep(Server.GetBind("share_text_" + User.languageFile)), Server.GetBind("share_url"), Application.persistentDataPath + "/chara.png");

            }));
        }
        else if (objname == "share_03")
        {
            StartCoroutine(CharaShare((res2) =>
            {

                App.isPostBoost = true;
                SNSManager.instance.PostToLINE(App.Rep(Server.GetBind("share_line_text_" + User.languageFile)), Server.GetBind("share_url"), Application.persistentDataPath + "/chara.png");

            }));
        }
        else if (objname == "bt_close" && App.isTutorial[TutorialController.tutorialMAX])
        {
            PermitDestroy(App.nowPopupObj);
        }
    }

    /// <summary>
    /// Same preview and share handling as CharaPopup for popups named BossPopup, with no purchase;
    /// close is not gated by the tutorial.
    /// </summary>
    void BossPopup()
    {
        if (root.transform.parent == null)
        {
            return;
        }

        if (root.transform.parent.gameObject.name != "BossPopup")
        {
            return;
        }


        // The left/right cycle matches CharaPopup but targets the BossPopup hierarchy.
        if (objname == "bt_popup_allowL")
        {
            switch (App.selectPopupCharaMode)
            {
                case "walk":
                    GameObject.Find("BossPopup/AnimRoot/bg_chara").SendMessage("ChangeSpriteWalk");
                    App.selectPopupCharaMode = "dead";
                    break;

                case "atk":
                    GameObject.Find("BossPopup/AnimRoot/bg_chara").SendMessage("ChangeSpriteAttack");
                    App.selectPopupCharaMode = "walk";
                    break;

                case "dead":
                    GameObject.Find("BossPopup/AnimRoot/bg_chara").SendMessage("ChangeSpriteDestroy");
                    App.selectPopupCharaMode = "atk";
                    break;
            }
        }
        else if (objname == "bt_popup_allowR")
        {
            switch (App.selectPopupCharaMode)
            {
                case "walk":
                    GameObject.Find("BossPopup/AnimRoot/bg_chara").SendMessage("ChangeSpriteAttack");
                    App.selectPopupCharaMode = "atk";
                    break;

                case "dead":
                    GameObject.Find("BossPopup/AnimRoot/bg_chara").SendMessage("ChangeSpriteWalk");
                    App.selectPopupCharaMode = "walk";
                    break;

                case "atk":
                    GameObject.Find("BossPopup/AnimRoot/bg_chara").SendMessage("ChangeSpriteDestroy");
                    App.selectPopupCharaMode = "dead";
                    break;
            }
        }

        if (objname == "share_01")
        {
            StartCoroutine(CharaShare((res2) =>
            {

                App.isPostBoost = true;
                SNSManager.instance.PostToFacebook(App.Rep(Server.GetBind("share_text_" + User.languageFile)), Server.GetBind("share_url"), Application.persistentDataPath + "/chara.png");

            }));
        }
        else if (objname == "share_02")
        {
            StartCoroutine(CharaShare((res2) =>
            {

                App.isPostBoost = true;
                SNSManager.instance.PostToTwitter(App.Rep(Server.GetBind("share_text_" + User.languageFile)), Server.GetBind("share_url"), Application.persistentDataPath + "/chara.png");

            }));
        }
        else if (objname == "share_03")
        {
            StartCoroutine(CharaShare((res2) =>
            {

                App.isPostBoost = true;
                SNSManager.instance.PostToLINE(App.Rep(Server.GetBind("share_line_text_" + User.languageFile)), Server.GetBind("share_url"), Application.persistentDataPath + "/chara.png");

            }));
        }
        else if (objname == "bt_close")
        {
            // PermitDestroy acts on App.nowPopupObj, so the open popup is the one closed.
            PermitDestroy(App.nowPopupObj);
        }
    }

    /// <summary>
    /// Chip purchase for boost buttons. A local balance check runs first; then ChipAPI is called
    /// with the negated cost. On success the reward string comes from the language key
    /// boost_popup_get_N.
    /// </summary>
    void CostCheckOnBoostPopup(int cost, int bt_buyID, System.Action<bool> callback)
    {
        // Too few chips fails at once without a server call.
        if (User.chip >= cost)
        {

            // The callback fires from ChipAPI's result, so the outcome arrives after the server
            // replies.
            ServerManager.instance.ChipAPI("buy", -cost, (res) =>
            {
                if (res)
                {
                    GetResultItem(App.GetLang("boost_popup_get_" + bt_buyID));
                    callback(true);
                }
                else
                {
                    callback(false);
                }

            });


        }
        else
        {
            Debug.Log("購入できませんでした." + User.chip + "/" + cost);
            callback(false);
        }

    }

    /// <summary>
    /// Handles buttons in a popup named ItemPopup: numbered boost buttons, the plain item buy,
    /// close, and shares of the selected item's thumbnail.
    /// </summary>
    void ItemPopup()
    {
        if (root.transform.parent == null)
        {
            return;
        }

        if (root.transform.parent.gameObject.name != "ItemPopup")
        {
            return;
        }

        // A name such as "bt_buy_2" parses to 2 and takes the boost path; plain "bt_buy" leaves a
        // non-numeric string, TryParse gives 0, and the item branch handles it.
        if (objname.IndexOf("bt_buy") >= 0)
        {
            int bt_buyID = 0;
            int cost = 0;

            int.TryParse(objname.Replace("bt_buy_", ""), out bt_buyID);
            Debug.Log("bt_buy:" + bt_buyID);
            if (bt_buyID >= 1)
            {

                // During the boost-buy tutorial step the price is 0; otherwise it is read from the
                // language table for that button number.
                if (TutorialController.instance.BoostBuy())
                {
                    cost = 0;
                }
                else
                {
                    int.TryParse(App.GetLang("boost_popup_cost_" + bt_buyID), out cost);
                }
                // After a successful boost, a running boostTimer clears isUpdatedCharaSpeed.
                CostCheckOnBoostPopup(cost, bt_buyID, (boostPopupRes) =>
                {
                    if (boostPopupRes)
                    {

                        if (App.boostTimer > 0)
                        {
                            App.isUpdatedCharaSpeed = false;
                        }

                        // Between tutorial steps 11 and 12 the popup stays open after buying;
                        // otherwise it is closed.
                        if (App.isTutorial[11] && !App.isTutorial[12])
                        {
                            return;
                        }
                        else
                        {
                            Debug.Log("仮想通貨消費系商品購入後ポップアップ閉じる");
                            PermitDestroy(App.nowPopupObj);
                        }

                    }
                    else
                    {
                        App.nowPopupObj.SendMessage("NotBuyAnim");
                    }
                });
            }
            else if (objname == "bt_buy")
            {
                // Columns of the item row used here: [1] picks the currency (1 or 2 prod, 3
                // chips), [3] is the price, [5] is the purchase limit, and [10] is the reward
                // string; other currency values do nothing.
                long num = App.itemNum[App.selectPopupItemID];
                string[] item = App.item[App.selectPopupItemID];

                int limit = 0;
                int.TryParse(item[5], out limit);

                int tax = 0;
                int.TryParse(item[1], out tax);

                if (limit == -1)
                {
                    limit = int.MaxValue;
                }

                if (num >= 0 && num < limit)
                {

                    cost = 0;
                    int.TryParse(item[3], out cost);

                    // チケットモード
                    if (tax == 1 || tax == 2)
                    {

                        // The prod purchase is synchronous and closes the popup at once on
                        // success.
                        if (CostCheck(item, cost, 10))
                        {

                            if (App.boostTimer > 0)
                            {
                                App.isUpdatedCharaSpeed = false;
                            }
                            Debug.Log("生産数消費系商品購入後ポップアップ閉じる");
                            PermitDestroy(App.nowPopupObj);
                        }
                        else
                        {
                            Debug.Log("NotBuyAnim Start:" + App.nowPopupObj.name);
                            App.nowPopupObj.SendMessage("NotBuyAnim");
                        }
                    }
                    // 仮想通貨モード
                    else if (tax == 3)
                    {
                        // The chip purchase completes in ChipAPI's callback, so closing or
                        // refusing happens after the server reply.
                        CostCheck(item, cost, 10, (res) =>
                        {
                            if (res)
                            {
                                if (App.boostTimer > 0)
                                {
                                    App.isUpdatedCharaSpeed = false;
                                }

                                if (App.isTutorial[11] && !App.isTutorial[12])
                                {
                                    return;
                                }
                                else
                                {
                                    Debug.Log("仮想通貨消費系商品購入後ポップアップ閉じる");
                                    PermitDestroy(App.nowPopupObj);
                                }

                            }
                            else
                            {
                                App.nowPopupObj.SendMessage("NotBuyAnim");
                            }
                        });

                    }

                }
                else
                {
                    Debug.Log("制限にひっかかりました:" + num);
                    App.nowPopupObj.SendMessage("NotBuyAnim");
                }

            }

        }
        else if (objname == "bt_close")
        {
            // Closing needs the final tutorial flag.
            if (App.isTutorial[TutorialController.tutorialMAX])
            {
                PermitDestroy(App.nowPopupObj);
            }
        }
        else if (objname == "share_01")
        {

            App.isPostBoost = true;
            // The thumbnail file is 1-based: item 0 shares item_thum_1.png.
            SNSManager.instance.PostToFacebook(App.Rep(Server.GetBind("share_text_" + User.languageFile)), Server.GetBind("share_url"), Application.persistentDataPath + "/item_popup/item_thum_" + (App.selectPopupItemID + 1) + ".png");

        }
        else if (objname == "share_02")
        {

            App.isPostBoost = true;
            SNSManager.instance.PostToTwitter(App.Rep(Server.GetBind("share_text_" + User.languageFile)), Server.GetBind("share_url"), Application.persistentDataPath + "/item_popup/item_thum_" + (App.selectPopupItemID + 1) + ".png");

        }
        else if (objname == "share_03")
        {

            App.isPostBoost = true;
            SNSManager.instance.PostToLINE(App.Rep(Server.GetBind("share_line_text_" + User.languageFile)), Server.GetBind("share_url"), Application.persistentDataPath + "/item_popup/item_thum_" + (App.selectPopupItemID + 1) + ".png");

        }

    }

    void ReviewPopup()
    {
        if (root.transform.parent == null)
        {
            return;
        }

        if (root.transform.parent.gameObject.name != "ReviewPopup")
        {
            return;
        }

        // bt_review starts the review coroutine; close destroys the popup.
        if (objname == "bt_review")
        {
            StartCoroutine(ReviewManager.instance.LateReview());
        }
        else if (objname == "bt_close")
        {
            PermitDestroy(App.nowPopupObj); 
        }
    }


    void ShareBoostPopup()
    {
        if (root.transform.parent == null)
        {
            return;
        }

        if (root.transform.parent.gameObject.name != "ShareBoostPopup")
        {
            return;
        }

        // The three share buttons post the same share_icon.png with the language-specific text.
        if (objname == "share_01")
        {

            App.isPostBoost = true;
            SNSManager.instance.PostToFacebook(App.Rep(Server.GetBind("share_text_" + User.languageFile)), Server.GetBind("share_url"), Application.persistentDataPath +"/share_icon.png");

        }
        else if (objname == "share_02")
        {

            App.isPostBoost = true;
            SNSManager.instance.PostToTwitter(App.Rep(Server.GetBind("share_text_" + User.languageFile)), Server.GetBind("share_url"), Application.persistentDataPath + "/share_icon.png");

        }
        else if (objname == "share_03")
        {

            App.isPostBoost = true;
            SNSManager.instance.PostToLINE(App.Rep(Server.GetBind("share_line_text_" + User.languageFile)), Server.GetBind("share_url"), Application.persistentDataPath + "/share_icon.png");

        }
        else if (objname == "bt_close")
        {
            PermitDestroy(App.nowPopupObj);
        }
    }

    void SharePopup()
    {
        if (root.transform.parent == null)
        {
            return;
        }

        if (root.transform.parent.gameObject.name != "SharePopup")
        {
            return;
        }

        // Once App.isPostBoost is true, which every share branch in this file sets, taps in this
        // popup are ignored, close included.
        if (App.isPostBoost == true)
        {
            return;
        }

        if (objname == "share_01")
        {

            App.isPostBoost = true;
            SNSManager.instance.PostToFacebook(App.Rep(Server.GetBind("share_text_" + User.languageFile)), Server.GetBind("share_url"), Application.persistentDataPath + "/Img/src.png");

        }
        else if (objname == "share_02")
        {

            App.isPostBoost = true;
            SNSManager.instance.PostToTwitter(App.Rep(Server.GetBind("share_text_" + User.languageFile)), Server.GetBind("share_url"), Application.persistentDataPath + "/Img/src.png");

        }
        else if (objname == "share_03")
        {

            App.isPostBoost = true;
            SNSManager.instance.PostToLINE(App.Rep(Server.GetBind("share_line_text_" + User.languageFile)), Server.GetBind("share_url"), Application.persistentDataPath + "/Img/src.png");

        }
        else if (objname == "bt_close")
        {
            PermitDestroy(App.nowPopupObj);
        }
    }


    void IABPopup()
    {
        if (root.transform.parent == null)
        {
            return;
        }

        if (root.transform.parent.gameObject.name != "IABPopup")
        {
            return;
        }

        // Only close is handled for this popup name.
        if (objname == "bt_close")
        {
            PermitDestroy(App.nowPopupObj);
        }
    }

    void FreePopup()
    {
        if (root.transform.parent == null)
        {
            return;
        }

        if (root.transform.parent.gameObject.name != "FreePopup")
        {
            return;
        }

        // free_1 opens a wall through its own manager; free_2 and free_3 make the same offer call.
        if (objname == "free_1")
        {

            AD_NoahManager.instance.OpenWall();

        }
        else if (objname == "free_2")
        {
             TapjoyLib.instance.GetShowOffers();
        }
        else if (objname == "free_3")
        {
            TapjoyLib.instance.GetShowOffers();
        }
        else if (objname == "bt_close")
        {
            // Points are requested before the popup is destroyed.
            TapjoyLib.instance.GetTapPoints();
            PermitDestroy(App.nowPopupObj);
        }
    }

    void NextStagePopup()
    {
        if (root.transform.parent == null)
        {
            return;
        }

        if (root.transform.parent.gameObject.name != "NextStagePopup")
        {
            return;
        }

        // Shares use PopupShare, which downloads the popup image into popup.png before the post.
        if (objname == "share_01")
        {

            StartCoroutine(PopupShare((res2) =>
            {

                App.isPostBoost = true;
                SNSManager.instance.PostToFacebook(App.Rep(Server.GetBind("share_text_" + User.languageFile)), Server.GetBind("share_url"), Application.persistentDataPath + "/popup.png");

            }));
        }
        else if (objname == "share_02")
        {
            StartCoroutine(PopupShare((res2) =>
            {
                
                App.isPostBoost = true;
                SNSManager.instance.PostToTwitter(App.Rep(Server.GetBind("share_text_" + User.languageFile)), Server.GetBind("share_url"), Application.persistentDataPath + "/popup.png");
             
            }));
        }
        else if (objname == "share_03")
        {
            StartCoroutine(PopupShare((res2) =>
            {
                
                App.isPostBoost = true;
                SNSManager.instance.PostToLINE(App.Rep(Server.GetBind("share_line_text_" + User.languageFile)), Server.GetBind("share_url"), Application.persistentDataPath + "/popup.png");
               
            }));
        }
        else if (objname == "bt_review")
        {
            StartCoroutine(ReviewManager.instance.LateReview());

        }
        else if (objname == "bt_adstir_nextstage")
        {
            // Server value for how many reward-video taps in a row recreate the popup; unparsable
            // gives 0.
            int playCnt = 0;
            int.TryParse(Server.GetBind("reward_video_continuous_cnt_on_nextstage"), out playCnt);

            // The saved counter starts at 0 on the first tap and then rises by 1 on each later
            // tap.
            if (PlayerPrefs.HasKey("rv_cc_on_nextstage"))
            {
                PlayerPrefs.SetInt("rv_cc_on_nextstage", PlayerPrefs.GetInt("rv_cc_on_nextstage") + 1);
            }
            else
            {
                PlayerPrefs.SetInt("rv_cc_on_nextstage", 0);
            }

            // With playCnt 2, taps that see counts 0, 1 and 2 recreate the popup; from the fourth
            // tap on it is not recreated here.
            if (playCnt >= PlayerPrefs.GetInt("rv_cc_on_nextstage"))
            {
                Util.CreatePopup("Prefab/Popup/NextStagePopup", "NextStagePopup", null, true);
            }

            // When the limit check fails, the popup is recreated and a dialog shows the server's
            // limit message with %newline% replaced by a line break.
            AdManager.ins.ConfirmLimitAction("rewardvideo", (res2) =>
            {
                if (res2)
                {

                    AdManager.ins.ShowRewardVideo(Server.GetBind("reward_video_nextstage_order"), true);

                }
                else
                {

                    Util.CreatePopup("Prefab/Popup/NextStagePopup", "NextStagePopup", null, true);

                    DialogManager.instance.SetLabel("YES", "NO", "CLOSE");
                    DialogManager.instance.ShowSubmitDialog(
                        Server.GetBind("limitRewardVideo_limit_mes_" + User.languageFile).Replace("%newline%", System.Environment.NewLine),
                        (res) =>
                       {

                       }
                   );

                }
            }, true);


        }
        else if (objname == "bt_next")
        {
            // A positive story id whose view count is 0 or less starts that story before the stage
            // advances.
            if (App.selectStoryID > 0)
            {
                Debug.Log("ストーリーシーンにとびます");
                if (App.cntLookedStory[App.selectStoryID] <= 0)
                {
                    Debug.Log("まだストーリーをみていない");
                    App.isStoryModeAnim = true;
                    CameraUtility.instance.SceneTrans("StoryModeScene");
                    StoryController.instance.StoryInit(App.selectStoryID);
                }
                else
                {
                    Debug.Log("ストーリーをみている:" + App.cntLookedStory[App.selectStoryID]);
                }
            }

            // チャレンジから帰ってきたとき
            if (App.isNegativeFeedBack)
            {

            }
            else
            {
                // Unless returning from a challenge, stage and floor rise by one and stopFloor
                // follows floor: stage 3, floor 12 becomes stage 4, floor 13, stopFloor 13.
                User.GetData("stage", out App.stage);
                User.GetData("floor", out App.floor);
                User.GetData("stopFloor", out App.stopFloor);
                App.stage++;
                App.floor++;
                App.stopFloor = App.floor;
                User.SetData<int>("stage", App.stage);
                User.SetData<long>("floor", App.floor);
                User.SetData<long>("stopFloor", App.stopFloor);

            }
            // Floor data is reloaded and saved before the popup is destroyed.
            App.LoadFloorData();
            App.isNextStageAnim = false;
            User.Save(false);
            PermitDestroy(App.nowPopupObj);

        }
    }

    void GameOverPopup()
    {
        if (root.transform.parent == null)
        {
            return;
        }

        if (root.transform.parent.gameObject.name != "GameOverPopup")
        {
            return;
        }

        // Same share, review and reward-video handling as NextStagePopup, with gameover keys and
        // this popup's prefab.
        if (objname == "share_01")
        {

            StartCoroutine(PopupShare((res2) =>
            {
                
                App.isPostBoost = true;
                SNSManager.instance.PostToFacebook(App.Rep(Server.GetBind("share_text_" + User.languageFile)), Server.GetBind("share_url"), Application.persistentDataPath + "/popup.png");
                
            }));

        }
        else if (objname == "share_02")
        {

            StartCoroutine(PopupShare((res2) =>
            {
                
                App.isPostBoost = true;
                SNSManager.instance.PostToTwitter(App.Rep(Server.GetBind("share_text_" + User.languageFile)), Server.GetBind("share_url"), Application.persistentDataPath + "/popup.png");
               
            }));

        }
        else if (objname == "share_03")
        {

            StartCoroutine(PopupShare((res2) =>
            {
                
                App.isPostBoost = true;
                SNSManager.instance.PostToLINE(App.Rep(Server.GetBind("share_line_text_" + User.languageFile)), Server.GetBind("share_url"), Application.persistentDataPath + "/popup.png");
                    
            }));

        }
        else if (objname == "bt_review")
        {
            StartCoroutine(ReviewManager.instance.LateReview());
        }
        else if (objname == "bt_adstir_gameover")
        {
            // Counter rules as in NextStagePopup, using the gameover server key and PlayerPrefs
            // key.
            int playCnt = 0;
            int.TryParse(Server.GetBind("reward_video_continuous_cnt_on_gameover"), out playCnt);

            if (PlayerPrefs.HasKey("rv_cc_on_gameover"))
            {
                PlayerPrefs.SetInt("rv_cc_on_gameover", PlayerPrefs.GetInt("rv_cc_on_gameover") + 1);
            }
            else
            {
                PlayerPrefs.SetInt("rv_cc_on_gameover", 0);
            }

            if (playCnt >= PlayerPrefs.GetInt("rv_cc_on_gameover"))
            {
                Util.CreatePopup("Prefab/Popup/GameOverPopup", "GameOverPopup", null, true);
            }

            AdManager.ins.ConfirmLimitAction("rewardvideo", (res2) =>
            {
                if (res2)
                {

                    AdManager.ins.ShowRewardVideo(Server.GetBind("reward_video_gameover_order"), true);

                }
                else
                {

                    Util.CreatePopup("Prefab/Popup/GameOverPopup", "GameOverPopup", null, true);
                    DialogManager.instance.SetLabel("YES", "NO", "CLOSE");
                    DialogManager.instance.ShowSubmitDialog(
                        Server.GetBind("limitRewardVideo_limit_mes_" + User.languageFile).Replace("%newline%", System.Environment.NewLine),
                        (res) =>
                        {

                        }
                   );

                }
            }, true);


        }
        else if (objname == "bt_next")
        {

            long warp = 0;
            Debug.Log("debug_warp_at_floor:" + Server.GetBind("debug_warp_at_floor"));
            // When the server sets debug_warp_at_floor equal to the current floor, floor, stage,
            // loop count and prod are replaced between UserToApp and AppToUser so both stores
            // agree.
            if (long.TryParse(Server.GetBind("debug_warp_at_floor"), out warp) && App.floor == warp)
            {
                Debug.Log("** DebugPoint ** floor:" + App.floor);
                UserDataManager.instance.UserToApp();
                long.TryParse(Server.GetBind("debug_warp_goto_floor"), out App.floor);
                // The divisor is the stage table row count minus one: with 11 rows, floor 37 gives
                // stage 7 and loopcnt 3.
                App.stage = (int)(App.floor % (App.stagedata.GetLength(0) - 1));
                App.loopcnt = (int)(App.floor / (App.stagedata.GetLength(0) - 1));
                double.TryParse(Server.GetBind("debug_warp_getE"), NumberStyles.Float, CultureInfo.InvariantCulture, out App.prod);
                UserDataManager.instance.AppToUser();
                Debug.Log("** /DebugPoint **");
            }

            // Floor 1, stage 1 only continues; there is no earlier floor to step back to.
            if (App.floor == 1 && App.stage == 1)
            {
                // continueのみ
            }
            else
            {
                string badfeedback = "back_floor";

                // Column [5] of the current stage row decides the penalty; the "back_floor"
                // default is always overwritten by the table value.
                badfeedback = App.stagedata[App.stage - 1][5];
                if (badfeedback == "back_floor")
                {
                    UserDataManager.instance.UserToApp();
                    App.isNegativeFeedBack = true;
                    // Stage 4, floor 24 becomes stage 3, floor 23, and isNegativeFeedBack makes
                    // the next bt_next in NextStagePopup skip its advance.
                    App.floor--;
                    App.stage--;
                    // Stepping back from stage 1 wraps to the table length and lowers loopcnt by
                    // one.
                    if (App.stage <= 0)
                    {
                        App.loopcnt--;
                        App.stage = App.stagedata.Length;
                    }

                    // チャレンジステージに入ったときに書き換えたデータを書き戻している.
                    UserDataManager.instance.AppToUser();
                }
                else if (badfeedback == "some_floor")
                {

                }
            }

            // Animation flags are cleared and floor data reloaded before closing and saving.
            App.isGameOverAnim = false;
            App.isRetryStageAnim = false;
            App.LoadFloorData();
            PermitDestroy(App.nowPopupObj);
            User.Save(false);
        }
        else if (objname == "bt_continue")
        {
            // A paid continue refills friendHP to FriendMAXHP and persists it; on failure the
            // dialog shows the shortfall, e.g. cost 50 with 30 chips shows 20.
            ContinueCheck((res) =>
            {
                if (res)
                {
                    App.isGameOverAnim = false;
                    App.isRetryStageAnim = false;
                    App.isNegativeFeedBack = false;
                    User.GetData("friendHP", out App.friendHP);
                    App.friendHP = App.FriendMAXHP;
                    User.SetData<double>("friendHP", App.friendHP);
                    PermitDestroy(App.nowPopupObj);
                    User.Save(false);
                }
                else
                {
                    int cost = 0;
                    int.TryParse(App.GetLang("continue_cost"), out cost);
                    DialogManager.instance.SetLabel("YES", "NO", "CLOSE");
                    DialogManager.instance.ShowSubmitDialog(
                        string.Format(App.GetLang("continue_shortage_chip_mes"), cost - User.chip),
                        (res2) =>
                        {

                        }
                    );
                }
            });

        }
    }


    void ContinueCheck(System.Action<bool> callback)
    {

        // The continue price comes from the language table; unparsable text gives 0.
        int cost = 0;
        int.TryParse(App.GetLang("continue_cost"), out cost);

        // Enough local chips leads to a server purchase; otherwise the callback gets false without
        // a request.
        if (User.chip >= cost)
        {
            ServerManager.instance.ChipAPI("buy", -cost, (res) =>
            {
                if (res)
                {
                    callback.Invoke(true);
                }
                else
                {
                    callback(false);
                }
            });
        }
        else
        {
            Debug.Log("購入できませんでした.");
            callback(false);
        }

    }

    private IEnumerator CharaShare(System.Action<bool> callback)
    {

        int id = App.selectPopupCharaID;
        int evoNum = 1;

        // With evoNum 1 the name becomes e.g. "X01_0.png"; the modulo keeps the index inside
        // charaName for ids at or beyond its length.
        using (WWW www = new WWW(string.Format(Server.APP_ROOT + "/screenshot/chara/{0}{1:D2}_0.png", App.charaName[id % App.charaName.Length], evoNum)))
        {
            yield return www;
            if (www.error != null)
            {
                Debug.Log(www.error + "x:" + string.Format(Server.APP_ROOT + "/screenshot/chara/{0}{1:D2}_0.png", App.charaName[id % App.charaName.Length], evoNum));
                callback(false);
                yield break;
            }
            // The downloaded bytes replace chara.png, which the share posts read after the
            // callback.
            File.WriteAllBytes(Application.persistentDataPath + "/chara.png", www.bytes);
            callback(true);
        }

    }
    private IEnumerator PopupShare(System.Action<bool> callback)
    {

        // The path is built from App.sharePath.
        using (WWW www = new WWW(string.Format(Server.APP_ROOT + "/screenshot/popup/" + App.sharePath + ".png")))
        {
            yield return www;
            if (www.error != null)
            {
                Debug.Log(www.error + "x:" + Server.APP_ROOT + "/screenshot/popup/" + App.sharePath + ".png");
                callback(false);
                yield break;
            }
            // popup.png is overwritten with the downloaded bytes, then the callback runs.
            File.WriteAllBytes(Application.persistentDataPath + "/popup.png", www.bytes);
            callback(true);
        }
    }

    bool CostCheck(string[] item, double cost, int getIndex)
    {

        // prod is reloaded from User so the check uses the stored balance.
        User.GetData("prod", out App.prod);

        // Both sides are rounded toward each other: prod 99.2 with price 99.9 compares 100 ≥ 99
        // and passes.
        if (System.Math.Ceiling(App.prod) >= System.Math.Floor(cost))
        {

            // SubProd receives the negated cost, then the reward at getIndex is applied.
            App.SubProd(-cost);

            GetResultItem(item[getIndex]);

            return true;
        }
        else
        {
            Debug.Log("購入できませんでした." + App.prod + "/" + cost);
            return false;
        }

    }

    void CostCheck(string[] item, int cost, int getIndex, System.Action<bool> callback)
    {

        if (User.chip >= cost)
        {

            // User.chip is lowered locally before the server call, so the balance changes before
            // ChipAPI replies.
            User.chip -= cost;

            ServerManager.instance.ChipAPI("buy", -cost, (res) =>
            {
                if (res)
                {
                    foreach (string str in item)
                    {
                        Debug.Log(str);
                    }

                    GetResultItem(item[getIndex]);
                    callback(true);
                }
                else
                {
                    callback(false);
                }

            });


        }
        else
        {
            Debug.Log("購入できませんでした." + User.chip + "/" + cost);
            callback(false);
        }

    }

    void GetResultItem(string result)
    {

        // The reward string is split on '|' into segments, e.g. "chip+500|capsule=1|".
        string[] resultsFirst = result.Split('|');

        // App is pushed to User first so the edits apply to current values, and User is pulled
        // back into App afterwards.
        UserDataManager.instance.AppToUser();

        // [] chip+500|capsule=1|
        for (int i = 0; i < resultsFirst.Length; i++)
        {
            string[] resultsLast = resultsFirst[i].Split('=');

            // "capsule=1" splits into two parts on '=' and stores "1" under capsule.
            if (resultsLast.Length == 2)
            {
                User.SetData<string>(resultsLast[0], resultsLast[1]);
            }
            // "chip+500" splits into two parts on '+': with 200 stored, the new value is "700";
            // the empty trailing segment matches neither split.
            resultsLast = resultsFirst[i].Split('+');
            if (resultsLast.Length == 2)
            {
                int incrementValue = 0;
                int.TryParse(resultsLast[1], out incrementValue);

                int nowValue = 0;
                User.GetData(resultsLast[0], out nowValue);

                User.SetData<string>(resultsLast[0], "" + (incrementValue + nowValue));
            }
        }

        // App is reloaded from User so in-memory values reflect the reward.
        UserDataManager.instance.UserToApp();
    }


    /// <summary>
    /// Static counter of footer window openings toward the next interstitial.
    /// </summary>
    static int adCounterOnFooterButton = 0;

    void Footer()
    {
        // Only buttons whose direct parent is named Footer are handled.
        if (root.name != "Footer")
        {
            return;
        }

        if (objname == "bt_home")
        {
            // Home needs tutorial approval; every opening frees memory first and places the window
            // at (320, −480, −3).
            if (TutorialController.instance.HomeButtonTap())
            {
                adCounterOnFooterButton++;
                // GC.Collect and UnloadUnusedAssets run before the new canvas is created.
                System.GC.Collect();
                Resources.UnloadUnusedAssets();
                GameObject window = Util.CreateWindow("Prefab/Canvas/CharaShopCanvas", "CharaShopCanvas", GameObject.Find("HomeScene").transform);
                window.transform.position = new Vector3(320, -480, -3);

            }


        }
        if (objname == "bt_shop" && App.isTutorial[TutorialController.tutorialMAX])
        {
            System.GC.Collect();
            Resources.UnloadUnusedAssets();
            adCounterOnFooterButton++;

            // The ON shop variant needs admode_wall "1" and the review manager's approval;
            // otherwise the OFF variant opens under the same ShopCanvas name.
            if (Server.GetBind("admode_wall") == "1" && ReviewManager.instance.InvisibleWallButton())
            {
                GameObject window = Util.CreateWindow("Prefab/Canvas/ShopCanvas_ON", "ShopCanvas", GameObject.Find("HomeScene").transform);
                window.transform.position = new Vector3(320, -480, -3);

                // Setting naviID to 2 marks the shop guide as pending until its PlayerPrefs key
                // exists.
                if (!PlayerPrefs.HasKey("looked_tutorial_shop_popup_complete"))
                {
                    App.naviID = 2;
                }
            }
            else
            {
                GameObject window = Util.CreateWindow("Prefab/Canvas/ShopCanvas_OFF", "ShopCanvas", GameObject.Find("HomeScene").transform);
                window.transform.position = new Vector3(320, -480, -3);
            }
        }
        if (objname == "bt_history" && App.isTutorial[TutorialController.tutorialMAX])
        {
            System.GC.Collect();
            Resources.UnloadUnusedAssets();
            adCounterOnFooterButton++;

            GameObject window = Util.CreateWindow("Prefab/Canvas/HistoryCanvas", "HistoryCanvas", GameObject.Find("HomeScene").transform);
            window.transform.position = new Vector3(320, -480, -3);

            if (!PlayerPrefs.HasKey("looked_tutorial_story_popup_complete"))
            {
                App.naviID = 3;
            }

        }

        if(objname == "bt_share" && App.isTutorial[TutorialController.tutorialMAX])
        {
            System.GC.Collect();
            Resources.UnloadUnusedAssets();
            adCounterOnFooterButton++;

            // The first share tap sets naviID to 4 instead of capturing; later taps capture a
            // screenshot.
            if (!PlayerPrefs.HasKey("looked_tutorial_share_popup_complete"))
            {
                App.naviID = 4;
            }
            else
            {
                CaptureScreenShotManager.instance.CaptureScreenShot();
            }
        }

        int transInterCountLimitPage = 5;
        // TryParse overwrites the 5 with 0 when the value is missing or not a number.
        int.TryParse(Server.GetBind("trans_interstitial_cnt"), out transInterCountLimitPage);

        // With a limit of 0 the check holds on every footer tap, even one that opened nothing;
        // otherwise the ad shows when the count reaches the limit, and the count resets.
        if (adCounterOnFooterButton >= transInterCountLimitPage)
        {
            AdManager.ins.ShowInterstitial("trans_inter");
            adCounterOnFooterButton = 0;
        }

    }

}
