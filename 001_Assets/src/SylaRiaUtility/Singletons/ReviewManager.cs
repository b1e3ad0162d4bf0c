/*
 * Decides when to show a review-or-mail prompt, using settings bound from the server and counters
 * kept in PlayerPrefs. Init waits for the server manager, then copies the bound values into fields
 * and into useDics, one entry per key in useKeyList. The public CheckPoint_ methods and the chip
 * checks in Update each map to one of those keys and call Unlock or Lock. Depending on the '|'
 * separated tokens stored for that key, these start the dialog chain or write unlock_ counts to
 * PlayerPrefs. InvisibleWallButton weighs those counts against how many keys hold a wall token.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using VelriNex;

public class ReviewManager : MonoBehaviour {

    public static ReviewManager instance = null;

    // サーバーから
    [SerializeField] private int is_review_or_mailto;

    /// <summary>
    /// Latest server time parsed by GetStartUpCnt; CheckPoint_Start's callback reads it to restart
    /// the deadline.
    /// </summary>
    [SerializeField] private long nowTime;
    /// <summary>
    /// Window length added to nowTime when a new deadline is set, taken from the bound
    /// limitLeadTime value.
    /// </summary>
    [SerializeField] private long dt;

    [SerializeField] private int limitStartUpCnt;//レビュー催促が開始されるスタートアップ数

    [SerializeField] private string review_or_mailto_stage;//催促を出すステージ
    [SerializeField] private string review_or_mailto_chara;//催促を出すキャラ購入

    [SerializeField] private int limit_lead_review_or_mail_cnt;//レビュー催促の上限回数
    [SerializeField] private int is_lead_review_or_mail_start;//起動時にレビュー催促を行うか

    /// <summary>
    /// When 1, CheckPoint_Start runs GetStartUpCnt, so each such call counts as one start;
    /// is_cnt_app_pause does the same for CheckPoint_Pause.
    /// </summary>
    [SerializeField] private int is_cnt_app_start;
    [SerializeField] private int is_cnt_app_pause;

    /// <summary>
    /// Every Nth share unlocks use_share; 0 turns the check off and avoids a modulo by zero.
    /// </summary>
    [SerializeField] private int review_or_mailto_share_cnt;
    [SerializeField] private int virtual_coin_greater_or_equal;
    [SerializeField] private int virtual_coin_less_or_equal;

    private ServerManager SM;

    [SerializeField] private bool isInit = false;
    [SerializeField] private bool isHeavyUser = false;

    /// <summary>
    /// The same key order indexes useDics and the unlock_ PlayerPrefs keys, and the array's length
    /// (6) is the value an or_wall token stores.
    /// </summary>
    private string[] useKeyList = new string[] {
        "use_interval",
        "use_stage",
        "use_chara_buy",
        "use_share",
        "use_virtual_coin_greater_or_equal",
        "use_virtual_coin_less_or_equal"
    };

    /// <summary>
    /// Edge flags, so Update calls Unlock or Lock only when User.chip crosses a threshold, not on
    /// every frame.
    /// </summary>
    private bool lock_virtual_coin_less_or_equal;
    private bool lock_virtual_coin_greater_or_equal;
            
    private Dictionary<string,string> useDics = new Dictionary<string, string>();

    public void CheckPoint_Start(){
        // Only logs an error; the method still runs on whatever the fields hold.
        if (!isInit) Debug.LogError ("初期化する前に呼ばれています.");

        // When GetStartUpCnt reports the threshold met and start prompts are on, use_interval is
        // unlocked and both the start counter and the deadline restart from nowTime.
        if (is_cnt_app_start == 1) {
            StartCoroutine (GetStartUpCnt ((res) => {
                isHeavyUser = res;
                if (is_lead_review_or_mail_start == 1 && isHeavyUser) {
                    Unlock ("use_interval");
                    Debug.Log ("Reset nowStartUpCnt");
                    PlayerPrefs.SetInt ("nowStartUpCnt", 0);
                    PlayerPrefs.SetString ("limitLeadTime", "" + (nowTime + dt));
                }
            }));
        }
    }

    public void CheckPoint_Pause(){
        if (!isInit) Debug.LogError ("初期化する前に呼ばれています.");
        // Counts the pause the same way as CheckPoint_Start, but only refreshes the heavy-user
        // flag.
        if (is_cnt_app_pause == 1) {
            StartCoroutine (GetStartUpCnt ((res) => {
                isHeavyUser = res;
            }));
        }
    }

    public void CheckPoint_Share(){
        if(!isInit) Debug.LogError ("初期化する前に呼ばれています.");

        // The share total persists across sessions; e.g. with review_or_mailto_share_cnt 3, the
        // 3rd, 6th and 9th shares unlock use_share.
        int shareCnt = 0;
        if (PlayerPrefs.HasKey ("shareCnt"))
            shareCnt = PlayerPrefs.GetInt ("shareCnt");
        shareCnt++;
        PlayerPrefs.SetInt ("shareCnt", shareCnt);

        if(review_or_mailto_share_cnt != 0 && shareCnt % review_or_mailto_share_cnt == 0)
            Unlock ("use_share");
    }

    public void CheckPoint_Stage(int stage){
        if(!isInit) Debug.LogError ("初期化する前に呼ばれています.");

        // The stage list is '|' separated, e.g. "5|10" unlocks at stages 5 and 10; a part that
        // fails to parse becomes 0 and so matches stage 0.
        string[] stages = review_or_mailto_stage.Split ('|');

        foreach (string str in stages) {
            int tmp = 0;
            int.TryParse (str, out tmp); 
            if (tmp == stage) {
                Unlock ("use_stage");
            }
        }
    }

    public void CheckPoint_CharaBuy(int id , int num){
        if(!isInit) Debug.LogError ("初期化する前に呼ばれています.");

        // Entries are "id/count" pairs separated by '|', e.g. "2/1|7/3" matches a first buy of id
        // 2 or a count of 3 for id 7; entries without a '/' are skipped, and each matching entry
        // calls Unlock again.
        string[] buys = review_or_mailto_chara.Split ('|');

        foreach (string str in buys) {
            string[] parts = str.Split ('/');
            if (parts.Length < 2)
                continue;

            int idx = 0, cnt = 0;
            int.TryParse (parts [0], out idx);
            int.TryParse (parts [1], out cnt); 

            if (idx == id && cnt == num) {
                Unlock ("use_chara_buy");
            }
        }
    }

    public bool InvisibleWallButton(){

        if(!isInit) Debug.LogError ("初期化する前に呼ばれています.");

        // remainCnt counts keys whose tokens include wall or or_wall, at most once per key, and
        // allCnt sums their stored unlock_ values. Because or_wall stores 6, one unlocked or_wall
        // key alone reaches any possible remainCnt, while a wall key adds only 1; e.g. two wall
        // keys with one unlocked give 1 >= 2, which is false.
        int allCnt = 0;
        int remainCnt = 0;
        for (int i = 0; i < useKeyList.Length; i++) {
            string[] strs = useDics [useKeyList [i]].Split ('|');
            for (int j = 0; j < strs.Length; j++) {
                if (strs [j] == "wall") {
                    remainCnt++;
                    break;
                }
                if (strs [j] == "or_wall") {
                    remainCnt++;
                    break;
                }
            }
            if (PlayerPrefs.HasKey ("unlock_" + useKeyList [i])) {
                allCnt += PlayerPrefs.GetInt ("unlock_" + useKeyList[i]);
            }
        }

        if (allCnt >= remainCnt) {
            return true;
        } else {
            return false;    
        }
    }

    void Start () {
        // Singleton setup runs in Start, not Awake; a later duplicate destroys itself before
        // starting Init.
        if( instance != null ){
            Destroy( gameObject );
            return;
        }
        instance = this;
        DontDestroyOnLoad (gameObject);
        this.gameObject.name = "ReviewManager";

        StartCoroutine (Init());
    }

    private IEnumerator Init(){
        // Waits one frame at a time until the server data is ready, before any GetBind call.
        SM = ServerManager.Instance;

        while (!SM.isServerInited)
            yield return null;

        // A value that fails to parse leaves 0; e.g. a share count of 0 disables the share check.
        int.TryParse( Server.GetBind("is_review_or_mailto"), out is_review_or_mailto);
        int.TryParse( Server.GetBind("limitStartUpCnt"), out limitStartUpCnt);
        review_or_mailto_stage = Server.GetBind ("review_or_mailto_stage");
        review_or_mailto_chara = Server.GetBind ("review_or_mailto_chara");

        int.TryParse (Server.GetBind ("limit_lead_review_or_mail_cnt"), out limit_lead_review_or_mail_cnt);
        int.TryParse (Server.GetBind ("is_lead_review_or_mail_start"), out is_lead_review_or_mail_start);

        int.TryParse (Server.GetBind ("is_cnt_app_start"), out is_cnt_app_start);
        int.TryParse (Server.GetBind ("is_cnt_app_pause"), out is_cnt_app_pause);

        int.TryParse (Server.GetBind ("review_or_mailto_share_cnt"), out review_or_mailto_share_cnt);
        int.TryParse (Server.GetBind ("virtual_coin_greater_or_equal"), out virtual_coin_greater_or_equal);
        int.TryParse (Server.GetBind ("virtual_coin_less_or_equal"), out virtual_coin_less_or_equal);

        // The same value is read again on its own by GetStartUpCnt.
        long.TryParse (Server.GetBind ("limitLeadTime"), out dt);
        // Dictionary.Add throws on a repeated key, so Init must run only once per instance.
        for (int i = 0; i < useKeyList.Length; i++) {
            useDics.Add (useKeyList [i], Server.GetBind (useKeyList [i]));
        }

        isInit = true;
    }

    //潜り込み所持コイン
    void Update(){
        if (!isInit)
            return;
        
        // E.g. with a threshold of 100, chip falling to 100 unlocks once, rising to 101 locks
        // again, and nothing repeats while it stays on one side.
        if (User.chip <= virtual_coin_less_or_equal && !lock_virtual_coin_less_or_equal) {
            lock_virtual_coin_less_or_equal = true;
            Unlock ("use_virtual_coin_less_or_equal");
        } else if(User.chip > virtual_coin_less_or_equal && lock_virtual_coin_less_or_equal){
            lock_virtual_coin_less_or_equal = false;
            Lock ("use_virtual_coin_less_or_equal");
        }

        if (User.chip >= virtual_coin_greater_or_equal && !lock_virtual_coin_greater_or_equal) {
            lock_virtual_coin_greater_or_equal = true;
            Unlock ("use_virtual_coin_greater_or_equal");
        } else if (User.chip < virtual_coin_greater_or_equal && lock_virtual_coin_greater_or_equal) {
            lock_virtual_coin_greater_or_equal = false;
            Lock ("use_virtual_coin_greater_or_equal");
        }
    }

    private void Lock(string useKeyName){
        // Resets the key's stored count to 0 only if its tokens include wall or or_wall; other
        // tokens are ignored here.
        string[] usedKeyNameList = useDics [useKeyName].Split ('|');

        for (int i = 0; i < usedKeyNameList.Length; i++) {
            if (usedKeyNameList [i] == "wall")
                PlayerPrefs.SetInt ("unlock_" + useKeyName,0);

            if (usedKeyNameList [i] == "or_wall")
                PlayerPrefs.SetInt ("unlock_" + useKeyName, 0);
        }
    }

    /// <summary>
    /// Tokens act independently, so one key can do several things: review opens the dialog chain,
    /// wall stores 1 and or_wall stores useKeyList.Length.
    /// </summary>
    private void Unlock(string useKeyName){
        string[] usedKeyNameList = useDics [useKeyName].Split ('|');

        for(int i = 0; i < usedKeyNameList.Length; i++){
            if (usedKeyNameList [i] == "review")
                LeadReviewOrMailto ();

            if (usedKeyNameList [i] == "wall")
                PlayerPrefs.SetInt ("unlock_" + useKeyName, 1);

            if (usedKeyNameList [i] == "or_wall")
                PlayerPrefs.SetInt ("unlock_" + useKeyName, useKeyList.Length);
        }
    }

    private IEnumerator GetStartUpCnt(System.Action<bool> callback){
        // Fetches the current time as text from Server.AMS_TIME; on a network error it reports
        // false without touching the counter.
        using (WWW www = new WWW (Server.AMS_TIME)) {
            yield return www;
            if (www.error != null) {
                Debug.Log ("時間取得に失敗.");
                callback (false);
                yield break;
            } else {
                long.TryParse (www.text, out nowTime);
            }
        }

        int nowStartUpCnt = 0;
        if (PlayerPrefs.HasKey ("nowStartUpCnt"))
            nowStartUpCnt = PlayerPrefs.GetInt ("nowStartUpCnt");
        // Counts this call; the first call after a reset also sets the deadline to nowTime + dt.
        nowStartUpCnt++;
        PlayerPrefs.SetInt ("nowStartUpCnt", nowStartUpCnt);

        long dt = 0;
        long.TryParse (Server.GetBind ("limitLeadTime"), out dt);
        if(nowStartUpCnt == 1)
            PlayerPrefs.SetString ("limitLeadTime", "" + (nowTime + dt));
            
        long limitLeadTime = 0;
        if (PlayerPrefs.HasKey ("limitLeadTime"))
            long.TryParse (PlayerPrefs.GetString ("limitLeadTime"), out limitLeadTime);

        // TryParse writes 0 when parsing fails, replacing the default 1, and with a limit of 0 any
        // count passes.
        int limitStartUpCnt = 1;
        int.TryParse (Server.GetBind ("limitStartUpCnt"), out limitStartUpCnt);

        // Inside the window, or with no window (dt 0), it reports whether the count has reached
        // limitStartUpCnt; e.g. with a limit of 3 the third call gives true. Past the deadline it
        // resets the count and the deadline without calling back, so isHeavyUser keeps its
        // previous value.
        if (nowTime <= limitLeadTime || dt == 0) {
            if (nowStartUpCnt >= limitStartUpCnt) {
                callback (true);
            } else {
                callback (false);
            }
        } else {
            PlayerPrefs.SetInt ("nowStartUpCnt", 0);
            PlayerPrefs.SetString ("limitLeadTime", "" + (nowTime + dt));
        }
    }

    private void LeadReviewOrMailto(bool islimit = false){
        // Once LateReview has stored is_review, the prompt never shows again.
        if (PlayerPrefs.HasKey ("is_review") && PlayerPrefs.GetInt ("is_review") == 1) {
            return;
        }

        // Only a bound value of 1 lets the dialog chain run.
        if (is_review_or_mailto != 1)
            return;

        string language = string.Empty;
        // Only Japanese and English map to a suffix; any other language leaves it empty, so the
        // message keys end in "_".
        switch (User.language) {
        case "Japanese":
            language = "jp";
            break;
        case "English":
            language = "en";
            break;
        }

        DialogManager.instance.SetLabel ("YES", "NO", "Cancel");

        string msg = string.Empty;

        msg = Server.GetBind ("leadReviewMsg1_" + language);

        int lead_review_or_mail_cnt = 0;
        if (PlayerPrefs.HasKey ("lead_review_or_mail_cnt"))
            lead_review_or_mail_cnt = PlayerPrefs.GetInt ("lead_review_or_mail_cnt");
        Debug.Log (string.Format ("lead_review_or_mail_cnt/limit_lead_review_or_mail_cnt: {0}/{1}", lead_review_or_mail_cnt, limit_lead_review_or_mail_cnt));

        // islimit true bypasses the cap, but the only caller, Unlock, uses the default false.
        if (lead_review_or_mail_cnt >= limit_lead_review_or_mail_cnt && !islimit)
            return;

        // Any answer to the first dialog counts toward the cap; yes leads to the review dialog,
        // and no leads to the mail dialog.
        DialogManager.instance.ShowSelectDialog (msg, (res1) => {
            lead_review_or_mail_cnt++;
            PlayerPrefs.SetInt ("lead_review_or_mail_cnt", lead_review_or_mail_cnt);
            if (res1) {
                msg = Server.GetBind ("leadReviewMsg2_" + language);
                DialogManager.instance.ShowSelectDialog (msg, (res2) => {
                    if (res2) StartCoroutine (LateReview ());
                });
            } else {
                msg = Server.GetBind ("leadReviewMsg3_" + language);
                DialogManager.instance.ShowSelectDialog (msg, (res3) => {
                    if (res3) Application.OpenURL ("mailto:support@studio-mail.example");
                });
            }
        });
    }

    /// <summary>
    /// Hides interstitials for one second, opens the bound review_url, and after one second marks
    /// is_review and asks the server for the review reward.
    /// </summary>
    public IEnumerator LateReview(){

        AdManager.ins.DeactiveInterstitial (1.0f);
        Application.OpenURL (Server.GetBind ("review_url"));
        yield return new WaitForSeconds (1.0f);

        // The reward request is sent only the first time is_review is set.
        if (PlayerPrefs.HasKey ("is_review")) {
            
        } else {
            PlayerPrefs.SetInt ("is_review", 1);
            int point = 0;
            int.TryParse (Server.GetBind ("reviewPoint"), out point);

            ServerManager.instance.ChipAPI ("review", point, (res) => {
            });
        }
    }
}
