/*
 * Checks the services around play: what pause and resume do to notifications, SP cooldown and
 * offline gold, and how sounds and the BGM volume slider behave. It also covers device
 * blacklisting and tracking, how the user id is chosen, and how texts, files and split archives
 * are downloaded. Each test boots on a fresh data folder and then changes Server.bind or saved
 * values to set up its case. Time-based cases write resumeTimer in Unix seconds from Now, so the
 * away time is measured on the same clock the game compares against.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.UI;
using VelriNex;
using Xunit;

namespace Game.Tests
{
    public class ServicesTests
    {
        /// <summary>
        /// Unix seconds in UTC, the same scale as the saved resumeTimer.
        /// </summary>
        static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        /// <summary>
        /// Returns the first dialog whose title or message contains the text, or null when none
        /// does.
        /// </summary>
        static DialogManager.Dialog Dialog(string text)
        {
            return DialogManager.instance.dialogs.FirstOrDefault(d => d.title.Contains(text) || d.message.Contains(text));
        }

        // The device last came back `away` seconds ago with 50 s of SP cooldown left, goes to the background and back.
        static void ComeBackAfter(long away)
        {
            // Example: away 7300 stores a resume time 7300 seconds in the past.
            long last = Now() - away;
            User.SetData<long>("resumeTimer", last);
            // A known 50 s lets the tests see how much cooldown the away time used up.
            App.spAttackTimer = 50f;
            Host.Pause(true);
            Host.Pause(false);
            // Resume counts as handled once the game has copied the saved time into
            // oldResumeTimer.
            Assert.True(Host.RunUntil(() => App.oldResumeTimer == last, 300));
        }

        [Fact]
        public void PauseSchedulesTheNotificationAndResumePaysTheTimeAway()
        {
            Play.ToGame();
            // The away time of 7300 s holds two whole 3600 s intervals, so two enemy-gold payments
            // are expected; the leftover 100 s pays nothing.
            double gold = Calc.GetEnemyGold(App.floor, false, false) * 2;
            double prod = App.prod;

            ComeBackAfter(2 * 3600 + 100);

            LocalNotification.Notification sent = LocalNotification.Scheduled.Last();
            // All four fields are compared as one array, so a failure shows every mismatch at
            // once. Both the delay and the timeout are expected to be 3600.
            Assert.Equal(new object[] { App.GetLang("mes_title_0"), App.GetLang("mes_subtitle_0"), 3600L, 3600L }, new object[] { sent.Title, sent.Message, sent.Delay, sent.Timeout });
            // The notification scheduled on pause is cancelled on resume under the same id.
            Assert.Equal(sent.Id, LocalNotification.Cancelled.Last());
            // Seven thousand seconds away clears a 50 s cooldown completely.
            Assert.Equal(0f, App.spAttackTimer);
            Assert.Equal(prod + gold, App.prod);
            // The dialog text uses the paid gold formatted by FormatUnit with two places.
            Assert.NotNull(Dialog(string.Format(App.GetLang("get_prod_mes"), NumberUtility.FormatUnit(gold, 2, false))));
            Assert.True(Host.RunUntil(() => Host.Log.Any(l => l.StartsWith("ChipAPI resume : {\"result\":\"ok\"")), 300));
        }

        [Theory]
        [InlineData(20, 0)]
        public void OfflineGoldIsPaidPerIntervalOnlyFromTheNotificationStart(long away, int intervals)
        {
            Play.ToGame();
            double prod = App.prod;

            ComeBackAfter(away);

            // Expects 50 minus the away time, clamped at 0, with up to one extra second for time
            // passing before resume; for away 20 that is between 29 and 30.
            Assert.InRange(App.spAttackTimer, Math.Max(0f, 50f - away - 1f), Math.Max(0f, 50f - away));
            Assert.Equal(prod + Calc.GetEnemyGold(App.floor, false, false) * intervals, App.prod);
            // The offline-gold dialog appears only when at least one interval was paid.
            Assert.Equal(intervals > 0, Dialog("留守の間に") != null);
        }

        [Fact]
        public void TapsPlayTheDownloadedSoundsAndTheSliderMovesTheBGMVolume()
        {
            Play.ToGame();
            // Component order is relied on: the first source plays BGM, and the next three are the
            // effect channels.
            AudioSource[] sources = SoundManager.instance.gameObject.GetComponents<AudioSource>();
            AudioSource bgm = sources[0];
            AudioSource[] se = sources.Skip(1).Take(3).ToArray();

            Assert.True(bgm.isPlaying && bgm.loop);
            Assert.Equal("STAGE_1", bgm.clip.name);

            // Four taps go to three channels. At the fourth tap the wait for more than three
            // playing can never be met, so it just runs its 10-frame limit, and its result is not
            // checked.
            for (int i = 0; i < 4; i++)
            {
                Play.Tap("HomeScene/TouchProd");
                Host.RunUntil(() => se.Count(s => s.isPlaying) > i, 10);
            }
            Assert.All(se, s => Assert.True(s.isPlaying && s.clip.name == "se/touch.wav"));
            // No failed file opens means the clips were loaded from the downloaded files.
            Assert.DoesNotContain(Host.Log, l => l.StartsWith("Couldn't open file"));
            Host.RunSeconds(1f);
            // After a second the short effect clips have all finished.
            Assert.DoesNotContain(se, s => s.isPlaying);

            Play.Tap("HomeScene/Footer/bt_shop");
            Host.RunFrames(1);
            // The slider value and the mute flag are set directly; two frames then let the sound
            // manager apply them to the sources.
            GameObject.Find("HomeScene/ShopCanvas/BGMSlider").GetComponent<Slider>().value = 0.25f;
            SoundManager.instance.volume.Mute = true;
            Host.RunFrames(2);
            Assert.Equal(0.25f, bgm.volume);
            // Mute reaches every source, BGM included.
            Assert.All(sources, s => Assert.True(s.mute));
            Play.Tap("ShopCanvas/bt_close");
            Assert.True(Host.RunUntil(() => se.Any(s => s.isPlaying && s.clip.name == "se/cancel.wav"), 10));
        }

        [Fact]
        public void ABlacklistedDeviceGetsTheClosingDialogFromTracking()
        {
            var unused = Play.Server;
            string data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            // The folder is set on Host before the device id is read, and the same folder is then
            // handed to Start.
            Host.PersistentDataPath = data;
            string id = SystemInfo.deviceUniqueIdentifier;
            // The server is told to refuse this id before the boot asks about it.
            Play.Server.Blacklist(id);

            Play.Start(data);
            // DialogManager is checked for null because it may not exist yet early in the boot.
            Assert.True(Host.RunUntil(() => DialogManager.instance != null && Dialog("アプリを終了します") != null, 600));

            Assert.Equal(id, IDManager.instance.deviceID);
            Assert.NotEqual(string.Empty, IDManager.instance.trackingID);
            // The tracking id is expected to come from an Android advertising-id request, which
            // the AndroidJavaObject call log records.
            Assert.Contains(AndroidJavaObject.Calls, c => c.Contains("getAdvertisingIdInfo"));
            // Confirming the closing dialog must ask the host to quit.
            DialogManager.instance.Press(Dialog("アプリを終了します").id, true);
            Assert.True(Host.QuitRequested);
        }

        [Theory]
        [InlineData(-60, true, false)]
        [InlineData(3600, false, true)]
        public void EndTrackingCallsBackAfterTheConversionTimeAndAlertsBeforeTheCheatTime(long offset, bool called, bool alert)
        {
            Play.ToGame();
            // Both times are set to the same moment. At -60 it passed a minute ago, so the
            // callback runs and no alert shows; at 3600 it is an hour away, so the callback stays
            // silent and the cheat alert shows.
            Server.bind["conversion_ok_time"] = (Now() + offset).ToString();
            Server.bind["cheat_alert_enable_cv_ok_time"] = (Now() + offset).ToString();
            bool back = false;

            IDManager.instance.EndTracking(1, 100, () => back = true);
            // Waits until the tracking send for PID 1 has succeeded before checking its effects.
            Assert.True(Host.RunUntil(() => Host.Log.Any(l => l.StartsWith("Send Success PID: 1/")), 300));
            // Three frames give the callback or the dialog time to appear.
            Host.RunFrames(3);

            Assert.Equal(called, back);
            Assert.Equal(alert, Dialog(Server.GetBind("cheat_alert_mes")) != null);
        }

        [Theory]
        [InlineData("device", "device")]
        [InlineData("tracking", "tracking")]
        [InlineData("random", "random")]
        [InlineData("other", "device")]
        public void UserIdFollowsUseUserId(string use, string expected)
        {
            Play.ToGame();
            IDManager m = IDManager.instance;
            Server.bind["use_user_id"] = use;
            // Clearing userID makes the game pick it again on the next frame from the changed
            // use_user_id.
            m.userID = string.Empty;

            Host.RunFrames(1);

            // Any value other than tracking or random falls back to the device id, as the "other"
            // case checks.
            Assert.Equal(expected == "tracking" ? m.trackingID : expected == "random" ? m.randomID : m.deviceID, m.userID);
            Assert.Equal(SystemInfo.deviceUniqueIdentifier, m.deviceID);
            // The three ids must all differ, otherwise the choice above could not be told apart.
            Assert.Equal(3, new[] { m.deviceID, m.trackingID, m.randomID }.Distinct().Count());
        }

        [Fact]
        public void DownloadsATextAFileAndAZipInPartsIntoTheDataFolder()
        {
            Play.ToGame();
            string dir = Application.persistentDataPath;
            string served = Path.Combine(Program.FindRepo(), "ServerData");
            // The extracted folder and the whole archive are removed so that the fetches below
            // must recreate them.
            Directory.Delete(Path.Combine(dir, "se"), true);
            File.Delete(Path.Combine(dir, "zip/se.zip"));

            Fetch("in_game_const.txt", "txt", 0);
            Fetch("la_jp/tableItem.txt", "csv", 0);
            // Parts 1 and 2 are fetched first, and the archive is not unpacked until part 0
            // arrives.
            Fetch("se.zip", "zip", 1);
            Fetch("se.zip", "zip", 2);
            Assert.False(Directory.Exists(Path.Combine(dir, "se")));
            Fetch("se.zip", "zip", 0);

            Assert.Equal(File.ReadAllText(Path.Combine(served, "in_game_const.txt")), File.ReadAllText(Path.Combine(dir, "in_game_const.txt")));
            Assert.Equal(File.ReadAllBytes(Path.Combine(served, "la_jp/tableItem.txt")), File.ReadAllBytes(Path.Combine(dir, "la_jp/tableItem.txt")));
            // Each part is stored under zip as name_part.downloadfile, byte for byte as served.
            Assert.Equal(File.ReadAllBytes(Path.Combine(served, "se.zip_2.downloadfile")), File.ReadAllBytes(Path.Combine(dir, "zip/se.zip_2.downloadfile")));
            Assert.Equal(new[] { "cancel.wav", "ok.wav", "touch.wav" }, Directory.GetFiles(Path.Combine(dir, "se")).Select(Path.GetFileName).OrderBy(n => n).ToArray());
            // Asking for the same archive again returns true, but status reads 2 at once rather
            // than the 1 that Fetch waits on.
            Assert.True(ServerManager.instance.Download(Server.AMS_DOWNLOAD, "se.zip", "zip", 0f));
            Assert.Equal(2, ServerManager.instance.status);

            ServerManager.instance.StartCoroutine(ServerManager.instance.GetNowTimeFormat());
            // time stays empty until the server answers.
            Assert.True(Host.RunUntil(() => ServerManager.instance.time != string.Empty, 300));
            // The expected format is yyyy/MM/dd HH:mm:ss.
            Assert.Matches(@"^\d{4}/\d\d/\d\d \d\d:\d\d:\d\d$", ServerManager.instance.time);

            // the time request answers its caller even when the server can't be reached
            string root = Server.APP_ROOT;
            using (var stopped = new GameServer.LocalServer())
            {
                // As in the boot tests, a server disposed right away leaves APP_ROOT pointing at
                // an address that no longer answers.
                stopped.Start(Program.FindRepo());
                Server.APP_ROOT = stopped.Root;
            }
            bool? answer = null;
            try
            {
                ServerManager.instance.StartCoroutine(ServerManager.instance.GetNowTime(ok => answer = ok));
                // The wait's result is ignored; the assertion afterwards reports a missing answer
                // as null instead of false.
                Host.RunUntil(() => answer != null, 300);
            }
            finally
            {
                Server.APP_ROOT = root;
            }
            Assert.Equal(false, answer);
        }

        /// <summary>
        /// Starts one download and waits while status is 1; status 0 is expected afterwards as
        /// success.
        /// </summary>
        static void Fetch(string name, string type, int split)
        {
            Assert.True(ServerManager.instance.Download(Server.AMS_DOWNLOAD, name, type, 0f, split));
            Assert.True(Host.RunUntil(() => ServerManager.instance.status != 1, 300));
            Assert.Equal(0, ServerManager.instance.status);
        }
    }
}
