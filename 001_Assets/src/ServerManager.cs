/*
 * Boots the app's network layer and keeps it running as one persistent object. Awake sets up the
 * singleton, derives the device credentials and starts Init. Init fetches the share icon, binds
 * server settings, waits for LoadCSV and then queues a login request. LoadCSV pulls each text
 * table from the server in turn and hands it to a Load*CSV parser that fills App's shared tables.
 * Chip requests go through a queue that Update drains one at a time under isChipLock. File
 * downloads are started by Download, and Update then drives them each frame through the shared
 * www, filename, dataType and status fields until the bytes are written.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using UnityEngine.UI;
using VelriNex;
using System.Collections.Generic;
using Tapjoy;
using System;
using System.Security.Cryptography;
using System.Globalization;

public partial class ServerManager : MonoBehaviour
{
    /// <summary>
    /// sKy and sIV are passed to EncryptRJ256 as key and IV. Their UTF-8 bytes must come to 32
    /// each, because that method sets a 256-bit key and a 256-bit block.
    /// </summary>
    public static string sKy = "YOUR_32_BYTE_ENCRYPTION_KEY_HERE";
    public static string sIV = "YOUR_32_BYTE_INIT_VECTOR_HERE___";

    /// <summary>
    /// uid is the device identifier and pass is its encryption under sKy and sIV, so the same
    /// device always yields the same pass. Both are set once in Awake.
    /// </summary>
    string uid = string.Empty;
    string pass = string.Empty;
    string device = string.Empty;
    /// <summary>
    /// Holds the raw server reply of the latest GetNowTime or GetNowTimeFormat; each of them clears
    /// it to empty before its request.
    /// </summary>
    public string time = string.Empty;

    public static ServerManager instance;
    /// <summary>
    /// Gates OnApplicationPause: a resume request is only queued once this is true.
    /// </summary>
    public bool isServerInited = false;

    /// <summary>
    /// The single download that Update polls; only one can run, because Download refuses while
    /// status is 1.
    /// </summary>
    private WWW www;
    /// <summary>
    /// 0 means idle or finished, 1 means a download is in progress, and 2 means a zip was already
    /// extracted. Update does nothing for 0 and 2.
    /// </summary>
    public int status;
    string filename;
    string dataType;
    public float progress;
    /// <summary>
    /// Part number of the current zip download; 0 means a whole archive that is unzipped as soon as
    /// it completes.
    /// </summary>
    public int splitcnt;
    public float waitTimer;
    public float waitTime;

    /// <summary>
    /// timerServerError counts down the retry window in ServerErrorDialog and serverErrorCnt counts
    /// expired windows. timeServerError (1 second) is the value the window is reset to when a
    /// dialog closes, and isShowErrorDialog keeps a second dialog from opening over the first.
    /// </summary>
    private float timerServerError;
    private int serverErrorCnt;
    private float timeServerError = 1f;
    private bool isShowErrorDialog = false;

    public static ServerManager Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// While isChipLock is true, Update dequeues nothing, so queued chip requests start one at a
    /// time in arrival order.
    /// </summary>
    bool isChipLock;
    Queue<ChipQueue> chipQueue = new Queue<ChipQueue>();
    public struct ChipQueue
    {
        public Action<bool> m_callback;
        public string m_actionType;
        public int m_deltaChip;
    }

    /// <summary>
    /// Later copies destroy themselves, so the first ServerManager survives scene loads as the only
    /// instance. App.Init runs before the credentials and folders are set up and before Init
    /// starts.
    /// </summary>
    void Awake()
    {
        // シングルトンに設定
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
        gameObject.name = "ServerManager";

        App.Init();

        status = 0;

        //非同期処理(サーバーとの通信処理)
        progress = 0;

        uid = SystemInfo.deviceUniqueIdentifier;
        pass = EncryptRJ256(sKy, sIV, uid);
        device = SystemInfo.operatingSystem;

        //リソース保存フォルダを参照（無ければ作成）
        Directory.CreateDirectory(Application.persistentDataPath + "/Img");
        // CreateDirectory does nothing when the folder already exists, so the Img and zip folders
        // and their files carry over between launches.
        Directory.CreateDirectory(Application.persistentDataPath + "/zip");

        StartCoroutine(Init());
    }

    /// <summary>
    /// The share icon is saved only when its request succeeds, while the settings reply text goes
    /// to Server.SetBind either way. Login is queued only after every table in LoadCSV has been
    /// parsed.
    /// </summary>
    IEnumerator Init()
    {
        WWWForm form;
        form = new WWWForm();

        form.AddField("filename", App.confFileName);
        form.AddField("platform", "Android");

        using (WWW www = new WWW(Server.APP_ROOT + "/Img/share_icon.png"))
        {
            yield return www;
            if (www.error != null)
            {
                Debug.Log(Server.APP_ROOT + "/Img/share_icon.png");
                Debug.Log(www.error);
            }
            else
            {
                File.WriteAllBytes(Application.persistentDataPath + "/share_icon.png", www.bytes);
            }
        }

        using (WWW www = new WWW(Server.AMS_DOWNLOAD, form))
        {
            yield return www;
            Server.SetBind(www.text);
        }

        yield return StartCoroutine(LoadCSV());

        // ここで、スタート
        instance.ChipAPI("login", 0, (bool res) => { });

    }


    /// <summary>
    /// Requests run one after another, each waiting for the previous one. The language file is
    /// parsed only on success. The other five are parsed with an empty string on failure, which
    /// empties App.num and App.simplePopup. App.item, App.chara and App.stagedata are left as they
    /// were, because an empty string splits into one line and their parsers return early.
    /// </summary>
    public IEnumerator LoadCSV()
    {
        if (!Directory.Exists(Application.persistentDataPath + "/" + User.languageDir))
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/" + User.languageDir);
        }

        string data = string.Empty;
        using (WWW www = new WWW(Server.APP_ROOT + "/" + User.languageDir + "/" + User.languageDir + ".txt"))
        {
            yield return www;
            if (www.error != null)
            {
                Debug.Log(User.languageDir + "読み込み失敗");
            }
            else
            {
                data = www.text;

                LoadLanguageCSV(data);
            }
        }

        string filename = "in_game_const.txt";
        using (WWW www = new WWW(Server.APP_ROOT + "/" + filename))
        {
            yield return www;
            if (www.error != null)
            {
                Debug.Log("in_game_const読み込み失敗");
                data = string.Empty;
            }
            else
            {
                data = www.text;      
            }

            LoadInGameConstCSV(data);
        }

        using (WWW www = new WWW(Server.APP_ROOT + "/" + User.languageDir + "/tableItem.txt"))
        {
            yield return www;
            if (www.error != null)
            {
                Debug.Log("tableItem読み込み失敗");
                data = string.Empty;
            }
            else
            {
                data = www.text;
            }

            LoadItemCSV(data);
        }

        using (WWW www = new WWW(Server.APP_ROOT + "/" + User.languageDir + "/tableProd.txt"))
        {
            yield return www;
            if (www.error != null)
            {
                Debug.Log("tableProd読み込み失敗");
                data = string.Empty;
            }
            else
            {
                data = www.text;
            }

            LoadProdCSV(data);
        }

        using (WWW www = new WWW(Server.APP_ROOT + "/" + User.languageDir + "/tableFloor.txt"))
        {
            yield return www;
            if (www.error != null)
            {
                Debug.Log("tableFloor読み込み失敗");
                data = string.Empty;
            }
            else
            {
                data = www.text;
            }

            LoadFloorCSV(data);
        }

        using (WWW www = new WWW(Server.APP_ROOT + "/" + User.languageDir + "/tableSimplePopup.txt"))
        {
            yield return www;
            if (www.error != null)
            {
                Debug.Log("tableSimplePopup読み込み失敗");
                data = string.Empty;
            }
            else
            {
                data = www.text;
            }

            LoadSimplePopupCSV(data);
        }
    }

    /// <summary>
    /// Every line, the header included, is read as key,value. Lines with fewer than two fields are
    /// skipped, the first occurrence of a key wins, and a value that fails invariant-culture
    /// parsing is stored as 0. For example, the line speed,1.5 adds speed mapped to 1.5.
    /// </summary>
    private void LoadInGameConstCSV(string csv)
    {
        // リセットして再読み込み
        App.num = new Dictionary<string, float>();

        string[] lines = csv
            .Replace("\r", string.Empty)
            .Split(new[] { "\n" }, StringSplitOptions.None);

        if (lines.Length < 2)
        {
            return;
        }
        foreach (string s in lines)
        {
            string[] n = s.Split(',');

            if (n.Length < 2)
            {
                continue;
            }

            if (App.num.ContainsKey(n[0]))
            {
                continue;
            }

            float tmp = 0f;
            float.TryParse(n[1], NumberStyles.Float, CultureInfo.InvariantCulture, out tmp);

            App.num.Add(n[0], tmp);
        }
    }

    /// <summary>
    /// Each line is id,text. Lines with an empty id are skipped, and %newline% markers become the
    /// platform line break before App.UpdateLang receives the pair.
    /// </summary>
    private void LoadLanguageCSV(string csv)
    {
        string[] lines = csv
            .Replace("\r", string.Empty)
            .Split(new[] { "\n" }, StringSplitOptions.None);

        foreach (string s in lines)
        {
            string[] elec = s.Split(',');
            string id = elec[0];

            if (id == string.Empty)
            {
                continue;
            }

            App.UpdateLang(id, elec[1].Replace("%newline%", System.Environment.NewLine));
        }
    }


    /// <summary>
    /// The first line (the header) and the last line are left out, so the array holds lines.Length
    /// - 2 rows. For example, h\na\nb\n splits into h, a, b and an empty string, giving two rows, a
    /// and b, each split on commas.
    /// </summary>
    private void LoadItemCSV(string csv)
    {
        string[] lines = csv
            .Replace("\r", string.Empty)
            .Split(new[] { "\n" }, StringSplitOptions.None);

        if (lines.Length < 2)
        {
            return;
        }

        App.item = new string[lines.Length - 2][];

        for (int i = 1; i < lines.Length - 1; i++)
        {
            App.item[i - 1] = lines[i].Split(',');
        }

    }

    /// <summary>
    /// Same layout as LoadItemCSV: the header and the last line are dropped, and the remaining rows
    /// go to App.chara.
    /// </summary>
    private void LoadProdCSV(string csv)
    {
        string[] lines = csv
            .Replace("\r", string.Empty)
            .Split(new[] { "\n" }, StringSplitOptions.None);

        if (lines.Length < 2)
        {
            return;
        }

        App.chara = new string[lines.Length - 2][];

        for (int i = 1; i < lines.Length - 1; i++)
        {
            App.chara[i - 1] = lines[i].Split(',');
        }

    }

    /// <summary>
    /// Each line with at least two fields adds its first field, parsed as int (0 on failure),
    /// paired with its second field. App.tapUnlockList is not cleared first, so entries add to
    /// whatever it already holds.
    /// </summary>
    private void LoadTapCSV(string csv)
    {
        string[] lines = csv
            .Replace("\r", string.Empty)
            .Split(new[] { "\n" }, StringSplitOptions.None);

        if (lines.Length < 2)
        {
            return;
        }

        foreach (string s in lines)
        {
            string[] n = s.Split(',');

            if (n.Length < 2)
            {
                continue;
            }

            int tmp = 0;
            int.TryParse(n[0], out tmp);

            App.tapUnlockList.Add(tmp, n[1]);
        }
    }

    /// <summary>
    /// Same layout as LoadItemCSV: the header and the last line are dropped, and the remaining rows
    /// go to App.stagedata.
    /// </summary>
    private void LoadFloorCSV(string csv)
    {
        string[] lines = csv
            .Replace("\r", string.Empty)
            .Split(new[] { "\n" }, StringSplitOptions.None);

        if (lines.Length < 2)
        {
            return;
        }

        App.stagedata = new string[lines.Length - 2][];

        for (int i = 1; i < lines.Length - 1; i++)
        {
            App.stagedata[i - 1] = lines[i].Split(',');
        }

    }

    /// <summary>
    /// The table is reset first. Each line with two or more fields is then stored whole, key
    /// included at index 0, under its first field; repeated keys are logged and the first one is
    /// kept.
    /// </summary>
    private void LoadSimplePopupCSV(string csv)
    {
        // リセットして再読み込み
        App.simplePopup = new Dictionary<string, string[]>();

        string[] lines = csv
            .Replace("\r", string.Empty)
            .Split(new[] { "\n" }, StringSplitOptions.None);

        if (lines.Length < 2)
        {
            return;
        }
        foreach (string s in lines)
        {
            string[] n = s.Split(',');
            if (n.Length < 2)
            {
                continue;
            }
            if (App.simplePopup.ContainsKey(n[0]))
            {
                Debug.Log("simplepopup duplicate key:" + n[0]);
                continue;
            }
            App.simplePopup.Add(n[0], n);
        }
    }

    /// <summary>
    /// Only enqueues the request. Update starts it on a later frame, so the callback never runs
    /// inside this call.
    /// </summary>
    public void ChipAPI(string actionType, int deltaChip, Action<bool> callback)
    {
        // Add chip api to queue, and run ones by ones. (avoid fault race condition)
        Debug.Log("actionType:" + actionType + ",deltaChip:" + deltaChip);
        ChipQueue cq = new ChipQueue();
        cq.m_callback = callback;
        cq.m_actionType = actionType;
        cq.m_deltaChip = deltaChip;
        chipQueue.Enqueue(cq);
    }

    /// <summary>
    /// Meant to be called repeatedly; each call made while timerServerError is still running
    /// subtracts Time.deltaTime. While a dialog is up, Time.timeScale is 0, so deltaTime is 0 and
    /// the timer does not move. Trace: with the timer at 0, the notice dialog opens, and closing it
    /// sets the timer to 1. Once about 1 second of calls passes, serverErrorCnt becomes 1 and the
    /// next call shows the notice again. On the third expiry the quit dialog appears instead, and
    /// because the count is never reset, every later expiry shows it too.
    /// </summary>
    public void ServerErrorDialog()
    {
        if (timerServerError > 0f)
        {
            timerServerError -= Time.deltaTime;
            if (timerServerError <= 0f)
            {
                serverErrorCnt++;
                if (serverErrorCnt >= 3)
                {
                    string title = string.Empty;
                    string msg = string.Empty;
                    if (User.language == "Japanese")
                    {
                        title = "接続エラー";
                        msg = "\nこのアプリはネットワークに接続する必要があります。\nネットワークが不安定なため、アプリを終了してもよろしいでしょうか?\n";

                    }
                    else
                    {
                        title = "Interrupte connection.";
                        msg = "\nThis app you need to connect to the network.\nBecause the network is unstable, you sure you want to end this app?\n";
                    }
                    if (isShowErrorDialog)
                    {
                        return;
                    }
                    isShowErrorDialog = true;
                    DialogManager.instance.SetLabel("YES", "NO", "CLOSE");
                    Time.timeScale = 0f;
                    DialogManager.instance.ShowSelectDialog(title, msg, (b) =>
                    {
                        Time.timeScale = 1f;
                        isShowErrorDialog = false;
                        timerServerError = timeServerError;
                        // Answering yes quits the app; otherwise the retry window simply restarts.
                        if (b)
                        {
                            Application.Quit();
                        }
                    });
                }
            }
        }
        else
        {
            string title = string.Empty;
            string msg = string.Empty;
            if (User.language == "Japanese")
            {
                title = "接続エラー";
                msg = "\nこのアプリはネットワークに接続する必要があります。\n今一度ネットワーク環境をお確かめください。\n";

            }
            else
            {
                title = "Interrupte connection.";
                msg = "\nThis app you need to connect to the network.\nCould you check your network environment again?\n";
            }
            if (isShowErrorDialog)
            {
                return;
            }
            isShowErrorDialog = true;
            Time.timeScale = 0f;
            DialogManager.instance.SetLabel("YES", "NO", "CLOSE");
            DialogManager.instance.ShowSubmitDialog(title, msg,
            (b) =>
            {
                Time.timeScale = 1f;
                isShowErrorDialog = false;
                timerServerError = timeServerError;
            });
        }
    }

    /// <summary>
    /// First starts at most one queued chip request per frame, then polls the download begun by
    /// Download. On error the request is disposed and status returns to 0 without writing anything.
    /// On completion the bytes are saved according to dataType and status returns to 0, which lets
    /// Download accept the next file.
    /// </summary>
    public void Update()
    {
        if (!isChipLock)
        {
            if (chipQueue.Count >= 1)
            {
                isChipLock = true;
                StartCoroutine(_ChipAPI(chipQueue.Dequeue()));
            }
        }

        if (status == 0 || status == 2 || www == null)
        {
            return;
        }



        if (www.error != null)
        {
            Debug.Log("Failed : " + www.error);

            www.Dispose();
            status = 0;

            return;
        }

        // 取得経過を保存する
        progress = www.progress;
        waitTimer += Time.deltaTime;

        //ダウンロード時
        if (www.isDone)
        {
            if (dataType == "txt")
            {
                File.WriteAllText(Application.persistentDataPath + "/" + filename, www.text);
            }
            else if (dataType == "zip")
            {
                // Split parts are only saved here; only a whole archive (splitcnt 0) is extracted
                // at once.
                File.WriteAllBytes(Application.persistentDataPath + "/zip/" + filename, www.bytes);

                if (splitcnt == 0)
                {
                    Zipper.UnZip(Application.persistentDataPath + "/zip/" + filename, 0);
                }
            }
            else
            {
                File.WriteAllBytes(Application.persistentDataPath + "/" + filename, www.bytes);
            }

            www.Dispose();
            status = 0;
        }
    }

    /// <summary>
    /// Regaining focus queues a resume chip request after a 1 second delay, but only once
    /// isServerInited is true.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            if (!this.isServerInited)
            {
                return;
            }

            // サーバ接続
            StartCoroutine(LateConnectChip());
        }
    }

    IEnumerator LateConnectChip()
    {
        yield return new WaitForSeconds(1f);
        ChipAPI("resume", 0, (bool res) =>
        {
            return;
        });
    }

    /// <summary>
    /// Returns false only when another download is running; true means either the result was
    /// already in place or a request was started. An extracted zip folder sets status 2, a saved
    /// zip is unzipped again, and any other saved file returns at once. The type conf always
    /// downloads.
    /// </summary>
    public bool Download(string url, string name, string type, float wait, int split = 0)
    {
        if (status == 1)
        {
            return false;
        }

        if (type == "conf")
        {

        }
        else if (type == "zip")
        {
            string folder = Application.persistentDataPath + "/" + name.Replace(".zip", string.Empty);
            if (Directory.Exists(folder))
            {
                status = 2;
                return true;
            }
            if (File.Exists(Application.persistentDataPath + "/zip/" + name))
            {
                status = 0;
                Zipper.UnZip(Application.persistentDataPath + "/zip/" + name, 0);
                return true;
            }
        }
        else if (File.Exists(Application.persistentDataPath + "/" + name))
        {
            status = 0;
            return true;
        }


        // リクエスト用のフォームを用意
        WWWForm form;
        form = new WWWForm();

        form.AddField("appname", Server.APP_ROOT_DIRECTORY);
        if (type == "zip" && split > 0)
        {
            // Split parts get a numbered suffix on both url and name. For example, split 2 with
            // name data.zip gives data.zip_2.downloadfile, saved under /zip; a part already on
            // disk is not fetched again.
            url = string.Format(url + "_{0}.downloadfile", string.Empty + split);
            name = string.Format(name + "_{0}.downloadfile", string.Empty + split);

            if (File.Exists(Application.persistentDataPath + "/zip/" + name))
            {
                // 前回の続きから
                status = 0;
                return true;
            }
        }
        form.AddField("filename", name);
        form.AddField("datatype", type);
        form.AddField("platform", "Android");

        // 非同期処理(サーバーとの通信)
        www = new WWW(url, form);

        filename = name;
        dataType = type;
        waitTimer = 0f;
        status = 1;
        progress = 0f;
        splitcnt = split;

        return true;
    }

    /// <summary>
    /// Accepts only a positive integer reply. On success, the stored resumeTimer becomes
    /// oldResumeTimer, the server value becomes resumeTimer, both are saved, and the callback gets
    /// true. For example, stored 100 and server 160 give old 100 and resume 160. An error or an
    /// unparsable or non-positive reply gives false, and a null callback is allowed.
    /// </summary>
    public IEnumerator GetNowTime(Action<bool> callback)
    {
        time = string.Empty;
        using (WWW www = new WWW(Server.AMS_TIME))
        {
            yield return www;

            if (www.error != null)
            {
                if(callback != null) {
                    callback(false);
                }
                yield break;
            }

            time = www.text;
            long timer = 0L;
            if (long.TryParse(time, out timer) && timer > 0)
            {
                User.GetData<long>("resumeTimer", out App.resumeTimer);
                User.GetData<long>("oldResumeTimer", out App.oldResumeTimer);

                App.oldResumeTimer = App.resumeTimer;
                App.resumeTimer = timer;

                User.SetData<long>("resumeTimer", App.resumeTimer);
                User.SetData<long>("oldResumeTimer", App.oldResumeTimer);


                if(callback != null) {
                    callback(true);
                }
                yield break;
            }
        }

        if(callback != null) {
            callback(false);
        }
    }

    /// <summary>
    /// Stores the reply text in time only on success; on error, time stays empty.
    /// </summary>
    public IEnumerator GetNowTimeFormat()
    {
        time = string.Empty;
        using (WWW www = new WWW(Server.AMS_TIMEFORMAT))
        {
            yield return www;

            if (www.error != null)
            {
                yield break;
            }

            time = www.text;
        }
    }

    /// <summary>
    /// Uses Rijndael with a 256-bit block, CBC mode and zero padding, with key and IV taken as
    /// UTF-8 bytes, and returns the result as Base64. Zero padding fills the text to a multiple of
    /// 32 bytes: a 20-byte input becomes one 32-byte block, which is 44 Base64 characters. The same
    /// inputs always give the same output.
    /// </summary>
    public static string EncryptRJ256(string prm_key, string prm_iv, string prm_text_to_encrypt)
    {
        string sToEncrypt = prm_text_to_encrypt;
        RijndaelManaged myRijndael = new RijndaelManaged();
        myRijndael.Padding = PaddingMode.Zeros;
        myRijndael.Mode = CipherMode.CBC;
        myRijndael.KeySize = 256;
        myRijndael.BlockSize = 256;

        byte[] key = new byte[0];
        byte[] IV = new byte[0];
        byte[] encrypted = new byte[0];


        key = System.Text.Encoding.UTF8.GetBytes(prm_key);
        IV = System.Text.Encoding.UTF8.GetBytes(prm_iv);

        ICryptoTransform encryptor = myRijndael.CreateEncryptor(key, IV);
        MemoryStream msEncrypt = new MemoryStream();
        CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write);

        byte[] toEncrypt = new byte[0];
        toEncrypt = System.Text.Encoding.UTF8.GetBytes(sToEncrypt);

        csEncrypt.Write(toEncrypt, 0, toEncrypt.Length);
        csEncrypt.FlushFinalBlock();

        encrypted = msEncrypt.ToArray();

        return (System.Convert.ToBase64String(encrypted));

    }
}
