/*
 * Checks sharing, review prompts, interstitial, banner and reward-video ads, and the daily and
 * count limits on them. Each test boots, adjusts Server.bind, drives taps or frames, and reads
 * back Host's log, the URLs it opened, the open dialogs and the chip count on the local server.
 * Networks are recognised by their log lines, which Shown builds per network and counter. Rates
 * writes one rate bind per network in the order given, so a test can force one network or weight
 * several. Several tests run six seconds after boot and then clear the log, so that lines from
 * earlier ads are dropped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using VelriNex;
using Xunit;

namespace Game.Tests
{
    public class SharingAdsTests
    {
        /// <summary>
        /// Order matters: Rates pairs each value with the name at the same index, so the second
        /// value is the amoad rate.
        /// </summary>
        static readonly string[] Banners = { "admob", "amoad", "amoad_webview", "noah", "adstir", "adstir_googleadx" };

        /// <summary>
        /// int.Parse throws if the bind is empty or not a whole number.
        /// </summary>
        static int Bind(string key) { return int.Parse(Server.GetBind(key)); }

        static DialogManager.Dialog Dialog(string key)
        {
            // Matches the message start against the bind text up to its first %, where a
            // placeholder begins. SingleOrDefault throws if two dialogs match.
            return DialogManager.instance.dialogs.SingleOrDefault(d => d.message.StartsWith(Server.GetBind(key).Split('%')[0]));
        }

        static void OpenShop(string button)
        {
            Play.Tap("HomeScene/Footer/bt_shop");
            Host.Click(Play.Find("ShopCanvas/" + button));
        }

        // the boss has one HP left: one tap clears the floor and opens NextStagePopup
        static void Clear()
        {
            App.enemyHP = 1;
            Play.Tap("HomeScene/TouchProd");
            // Two frames let the cleared floor open its popup.
            Host.RunFrames(2);
        }

        // the first log line of an interstitial of that network for that counter
        static string Shown(string network, string counter)
        {
            switch (network)
            {
                case "admob": return "[AdMob] load interstitial '" + Server.GetBind("admob_" + counter + "_inter") + "'";
                case "amoad": return "[AMoAd] interstitial " + Server.GetBind("amoad_" + counter + "_interstitial_sid") + " shown";
                // The chartboost line names the counter's location as counter + "_inter", not a
                // bind value.
                case "chartboost": return "[Chartboost] show interstitial at " + counter + "_inter";
                // adstir and any other name fall through to this line.
                default: return "[AdStir] interstitial adstir_" + counter + "_interstitial shown";
            }
        }

        /// <summary>
        /// names and rates are paired by index; rates must have at least as many entries as names.
        /// </summary>
        static void Rates(string format, string[] names, params float[] rates)
        {
            for (int i = 0; i < names.Length; i++)
            {
                Server.bind[string.Format(format, names[i])] = rates[i].ToString();
            }
        }

        [Fact]
        public void PopupSharesPostToEachNetworkWithTheirPicturePayShareChipsAndPromptReview()
        {
            Play.ToGame();
            PlayerPrefs.SetInt("looked_tutorial_share_popup_complete", 1);
            Play.Tap("HomeScene/CharaContents/AutoProd0");
            // Three shares follow, from the chara popup, the next-stage popup and the share popup,
            // so three share payments are expected.
            Play.Tap("CharaPopup/AnimRoot/share_01");
            Host.RunSeconds(2f);
            Play.Tap("CharaPopup/AnimRoot/bt_close");
            Clear();
            Play.Tap("NextStagePopup/AnimRoot/share_02");
            Host.RunSeconds(2f);
            Play.Tap("NextStagePopup/AnimRoot/bt_next");
            Play.Tap("StoryController/bt_skip");
            Play.Tap("HomeScene/Footer/bt_share");
            Host.RunFrames(3);
            Play.Tap("SharePopup/AnimRoot/share_03");
            Host.RunSeconds(2f);

            string data = Application.persistentDataPath;
            // %newline% becomes a literal backslash-n in the logged intent, and a tab separates
            // the text from the share URL.
            string text = "android.intent.extra.TEXT=" + Server.GetBind("share_text_jp").Replace("%newline%", "\\n") + "\t" + Server.GetBind("share_url");
            Assert.Contains(Host.Log, l => l.Contains("action=android.intent.action.SEND type=text/plain package=com.facebook.katana") && l.Contains(text));
            // This share must attach the popup screenshot saved in the data folder as a file
            // stream.
            Assert.Contains(Host.Log, l => l.Contains("type=image/png package=com.twitter.android") && l.Contains(text) && l.Contains("STREAM=android.net.Uri.fromFile(java.io.File(" + data + "/popup.png))"));
            Assert.Contains("line://msg/image" + data + "/Img/src.png", Host.OpenedUrls);
            // All three pictures must have been written into the data folder.
            Assert.True(new[] { "/chara.png", "/popup.png", "/Img/src.png" }.All(f => File.Exists(data + f)));
            Assert.Equal(3 * Bind("shareChip"), Play.Chips());
            // The review prompt follows the shares.
            Assert.NotNull(Dialog("leadReviewMsg1_jp"));
        }

        [Fact]
        public void ShareOverTheDailyLimitIsRefusedWithTheDialogUntilTheNextDay()
        {
            Play.ToGame();
            // With images turned off, the share opens a plain text URL, which is what the count at
            // the end looks for.
            Server.bind["is_line_using_image"] = "0";
            OpenShop("bt_shareboost");
            int limit = Bind("limitShare_limit");
            try
            {
                // limit + 1 taps: the last one goes past the daily limit and must be refused.
                for (int i = 0; i <= limit; i++)
                {
                    Play.Tap("ShareBoostPopup/AnimRoot/share_03");
                    Host.RunSeconds(2f);
                }
                Assert.Equal(limit * Bind("shareChip"), Play.Chips());
                // Adding 9 hours gives the date in UTC+9, and 24 more gives the following day,
                // which the refusal dialog names as when sharing opens again.
                Assert.Contains(DateTime.UtcNow.AddHours(9 + 24).ToString("yyyy/MM/dd"), Dialog("limitShare_limit_mes_jp").message);

                // Moving the server clock one day ahead makes the next share count as a new day;
                // the finally resets the offset for later tests.
                Play.Server.ClockOffset = 24 * 3600;
                Play.Tap("ShareBoostPopup/AnimRoot/share_03");
                Host.RunSeconds(2f);
            }
            finally
            {
                Play.Server.ClockOffset = 0;
            }
            Assert.Equal((limit + 1) * Bind("shareChip"), Play.Chips());
            string line = "line://msg/text/" + WWW.EscapeURL(Server.GetBind("share_line_text_jp")) + " - " + WWW.EscapeURL(Server.GetBind("share_url"));
            // Every tap opened the URL, the refused one included: with limit 3 that is 5 opens
            // against 4 payments.
            Assert.Equal(limit + 2, Host.OpenedUrls.Count(u => u == line));
        }

        [Fact]
        public void StageCheckPointPromptsAReviewThatPaysTheReviewPointOnce()
        {
            Play.ToGame();
            // Floor 4 is saved and reloaded, so clearing it reaches the stage check point.
            App.floor = 4;
            User.SetData<long>("floor", App.floor);
            App.LoadFloorData();
            Clear();
            // No prompt yet while the popup is showing; it only comes after moving on to the next
            // stage.
            Assert.Null(Dialog("leadReviewMsg1_jp"));

            Play.Tap("NextStagePopup/AnimRoot/bt_next");
            Host.RunFrames(1);
            DialogManager.instance.Press(Dialog("leadReviewMsg1_jp").id, true);
            // The first prompt leads to a second, and confirming both opens the review URL.
            DialogManager.instance.Press(Dialog("leadReviewMsg2_jp").id, true);
            Host.RunSeconds(2f);
            OpenShop("bt_review");
            Play.Tap("ReviewPopup/AnimRoot/bt_review");
            Host.RunSeconds(2f);

            Assert.Equal(5, App.stage);
            // The review URL opens twice, once from the prompt and once from the shop's review
            // popup, yet reviewPoint is paid only once.
            Assert.Equal(2, Host.OpenedUrls.Count(u => u == Server.GetBind("review_url")));
            Assert.Equal(Bind("reviewPoint"), Play.Chips());
        }

        [Fact]
        public void StartsAndPausesUpToTheLimitPromptForAReviewAtTheNextStart()
        {
            string data = Path.Combine(Path.GetTempPath(), "game-tests-starts-" + Guid.NewGuid().ToString("N"));
            Play.ToGame(dataPath: data);
            // Boot plus limitStartUpCnt - 2 pause/resume pairs makes limit - 1 starts. With a
            // limit of 5 that is 1 + 3 = 4 starts, with no prompt yet.
            for (int i = 1; i < Bind("limitStartUpCnt") - 1; i++)
            {
                Host.Pause(true);
                Host.Pause(false);
            }
            Host.RunSeconds(1f);
            Assert.Null(Dialog("leadReviewMsg1_jp"));
            // PlayerPrefs are saved before the second boot reuses the same data folder.
            PlayerPrefs.Save();

            // This boot is the start that reaches the limit, and the prompt must show.
            Play.ToGame(dataPath: data);
            Host.RunSeconds(1f);
            Assert.NotNull(Dialog("leadReviewMsg1_jp"));
        }

        [Theory]
        [InlineData("pause")]
        [InlineData("autoprod")]
        [InlineData("total_prod")]
        public void EachCounterShowsAnInterstitialByRateWithTheIndicator(string counter)
        {
            Play.ToGame();
            // The huge HP keeps the floor from being cleared while the counter runs.
            App.enemyHP = 1e15;
            Host.RunSeconds(6f);
            Host.Log.Clear();
            GameObject ad = AdManager.ins.gameObject;
            if (counter == "pause")
            {
                for (int i = 0; i < Bind("pause_interstitial_cnt"); i++)
                {
                    Host.Pause(true);
                    Host.Pause(false);
                }
            }
            else if (counter == "autoprod")
            {
                App.AddProd(500);
                Play.Tap("HomeScene/CharaContents/AutoProd0");
                // The bind holds several counts separated by |; only the first one is used here.
                for (int i = 0; i < int.Parse(Server.GetBind("autoprod_interstitial_cnt").Split('|')[0]); i++)
                {
                    Play.Tap("CharaPopup/AnimRoot/bt_buy");
                }
            }
            else
            {
                // The first field of the CSV is taken as the production total that triggers the
                // interstitial.
                App.AddProd(int.Parse(File.ReadAllText(Example.Program.FindRepo() + "/ServerData/la_jp/CSVAndroid/MasterTotalProdInter.csv").Split(',')[0]));
                Host.RunFrames(1);
            }

            // The indicator covers the ad object as the interstitial starts and is gone two
            // seconds later.
            Assert.True(IndicatorManager.instance.ContainsObj(ad));
            Host.RunSeconds(2f);
            Assert.False(IndicatorManager.instance.ContainsObj(ad));
            // Either admob or amoad may show, since the default rates are left in place here.
            Assert.Contains(Host.Log, l => l.StartsWith(Shown("admob", counter)) || l.StartsWith(Shown("amoad", counter)));
        }

        [Fact]
        public void BootShowsTheStartInterstitialThenBannersRotateByRateSkippingAClosedNoah()
        {
            Play.ToGame();
            Host.RunSeconds(1f);
            Assert.Contains(Host.Log, l => l.StartsWith("[AdMob] load interstitial '" + Server.GetBind("admob_start_inter") + "'"));
            // One second beyond the switching period makes sure each rotation has taken place.
            float period = Bind("banner_ad_switching_seconds") + 1;

            Rates("banner_rate_jp_{0}", Banners, 0, 100, 0, 0, 0, 0);
            Host.RunSeconds(period);
            // With amoad at 100 the next rotation shows its banner.
            Assert.Equal("[AMoAd] banner " + Server.GetBind("amoad_banner_sid") + " shown", Host.Log.Last(l => l.Contains(" banner ")));

            Rates("banner_rate_jp_{0}", Banners, 100, 0, 0, 0, 0, 0);
            Host.RunSeconds(period);
            Assert.Equal("[AdMob] banner '" + Server.GetBind("admob_banner") + "' shown at Bottom", Host.Log.Last(l => l.Contains(" banner ")));
            // Switching networks hides the banner that was showing before.
            Assert.Contains("[AMoAd] banner " + Server.GetBind("amoad_banner_sid") + " hidden", Host.Log);

            Rates("banner_rate_jp_{0}", Banners, 0, 0, 0, 100, 1, 0);
            // Noah has 100 and adstir 1. Seed 0 makes the draw repeatable, and the test expects
            // Noah to be picked first.
            UnityEngine.Random.InitState(0);
            Host.RunSeconds(period);
            Assert.True(AD_NoahManager.instance.isShowingBanner);
            // Sends Noah's banner-view callback with the Close result, as the SDK would.
            Play.Find("Noah").SendMessage("OnBannerView", "{\"result\":" + (int)NoahUnity.Noah.ResultState.Close + "}");
            Host.RunSeconds(period);
            Assert.False(AD_NoahManager.instance.isShowingBanner);
            // Once Noah's banner is closed, the next rotation passes it over and shows adstir.
            Assert.Equal("[AdStir] banner adstir_banner shown", Host.Log.Last(l => l.Contains(" banner ")));
        }

        // an AdMob interstitial's callback comes once the ad has closed, not while it loads or shows
        [Fact]
        public void AdMobInterstitialCallsBackWhenItCloses()
        {
            Play.ToGame();
            // All tap interstitials go to admob.
            Rates("inter_rate_jp_tap_{0}", new[] { "admob", "amoad", "chartboost", "adstir" }, 100, 0, 0, 0);
            Host.RunSeconds(6f);
            // An interstitial is shown and left to finish first, so that the one under test
            // follows a completed one.
            AdManager.ins.ShowInterstitial("tap_inter");
            Host.RunSeconds(6f);
            bool called = false;
            Host.Log.Clear();

            AdManager.ins.ShowInterstitial("tap_inter", () => called = true);
            Assert.True(Host.RunUntil(() => Host.Log.Contains("HandleInterstitialOpened event received"), 100));
            // Opening alone must not trigger the callback.
            Assert.False(called);
            // The callback must come within 10 frames of opening, and only after the close event.
            Assert.True(Host.RunUntil(() => called, 10));
            Assert.Contains("HandleInterstitialClosed event received", Host.Log);
        }

        // what the server leaves out or turns off: the game still boots, buys and shows no interstitial unasked
        [Theory]
        [InlineData("amoad_banner_sid", "")]
        [InlineData("banner_ad_switching_seconds", "")]
        [InlineData("is_start_interstitial", "0")]
        public void ServerSettingsLeftEmptyOrOffStillBootAndPlay(string key, string value)
        {
            // The bind edit happens as the settings arrive, before the managers read them, so boot
            // runs with the empty or off value.
            Play.ToGame(bind: b => b[key] = value);
            App.AddProd(500);
            Play.Tap("HomeScene/CharaContents/AutoProd0");
            Play.Tap("CharaPopup/AnimRoot/bt_buy");
            Host.RunSeconds(2f);

            Assert.Equal(1, App.charaNum[0]);
            // No exception lines appear anywhere in the log.
            Assert.DoesNotContain(Host.Log, l => l.StartsWith("Exception"));
            if (key == "is_start_interstitial")
            {
                Assert.DoesNotContain(Host.Log, l => l.StartsWith("[AdMob] load interstitial") || l.StartsWith("[AMoAd] interstitial"));
            }
        }

        [Fact]
        public void InterstitialRatesPickTheNetworkWhoseRangeHoldsTheDraw()
        {
            Play.ToGame();
            string[] networks = { "admob", "amoad", "chartboost", "adstir" };
            Rates("inter_rate_jp_tap_{0}", networks, 10, 20, 30, 40);
            // Cumulative ends for rates 10, 20, 30, 40: admob gets [0,10), amoad [10,30),
            // chartboost [30,60) and adstir [60,100).
            float[] ends = { 0, 10, 30, 60, 100 };
            for (int range = 0; range < networks.Length; range++)
            {
                int seed = 0;
                // Starting at -1 forces the first draw. Seeds are tried until a draw falls inside
                // the range, and because seed++ runs after that matching draw too, the matching
                // seed is seed - 1.
                for (float draw = -1; draw < ends[range] || draw >= ends[range + 1]; seed++)
                {
                    UnityEngine.Random.InitState(seed);
                    draw = UnityEngine.Random.Range(0f, 100f);
                }
                Host.RunSeconds(6f);
                Host.Log.Clear();
                // Reseeding just before the call relies on the game's draw being the first Random
                // call after this point.
                UnityEngine.Random.InitState(seed - 1);
                AdManager.ins.ShowInterstitial("tap_inter");
                Host.RunSeconds(1f);
                // Only the network whose range holds the draw may log an interstitial.
                Assert.Equal(networks.Select(n => n == networks[range]), networks.Select(n => Host.Log.Any(l => l.StartsWith(Shown(n, "tap")))));
            }
        }

        [Theory]
        [InlineData("NextStagePopup", "bt_adstir_nextstage", "reward_video_nextstage_order", "admob")]
        [InlineData("GameOverPopup", "bt_adstir_gameover", "reward_video_gameover_order", "noah")]
        [InlineData("GameOverPopup", "bt_adstir_gameover", "reward_video_gameover_order", "chartboost")]
        public void RewardVideoButtonsPlayTheOrderedVideoAndPayItsChips(string popup, string button, string order, string network)
        {
            Play.ToGame();
            Server.bind[order] = network;
            if (popup == "NextStagePopup")
            {
                Clear();
            }
            else
            {
                // Zero friend HP and an attacking enemy end the game within two frames, opening
                // GameOverPopup.
                App.friendHP = 0;
                App.enemyAttack = 1;
                Host.RunFrames(2);
                string mes = Play.Find(popup + "/AnimRoot/" + button + "/mes").GetComponent<UnityEngine.UI.Text>().text;
                // The button text must show the network's own point value in its dialog text.
                Assert.Equal(string.Format(App.GetLang(network + "_reward_dialog_text"), Bind(network + "_video_point")), mes);
            }
            Play.Tap(popup + "/AnimRoot/" + button);
            Host.RunSeconds(3f);

            // chartboost pays the SDK's RewardAmount; the other networks pay their bind point
            // value.
            Assert.Equal(network == "chartboost" ? ChartboostSDK.Chartboost.RewardAmount : Bind(network + "_video_point"), Play.Chips());
        }

        // each play of the popup's reward video counts toward rewardvideo_limit_cnt; past it the limit dialog, until
        // the recovery interval has passed
        [Fact]
        public void RewardVideosStopAtTheLimitAndRecover()
        {
            Play.ToGame();
            int limit = Bind("rewardvideo_limit_cnt"), point = Bind("admob_video_point");
            Clear();
            for (int i = 1; i <= limit + 1; i++)
            {
                Play.Tap("NextStagePopup/AnimRoot/bt_adstir_nextstage");
                Host.RunSeconds(3f);
                // Payments stop growing at the limit: with a limit of 3, the chips read 1, 2, 3
                // and then still 3 times the point value.
                Assert.Equal(Math.Min(i, limit) * point, Play.Chips());
            }
            // The stored play count stays at the limit, since the refused play is not counted.
            Assert.Equal(limit, PlayerPrefs.GetInt("callcnt_rewardvideo"));
            Assert.NotNull(Dialog("limitRewardVideo_limit_mes_jp"));

            // Moving game time past the recovery interval, with 10 s to spare, frees the button
            // again.
            AdManager.ins.gameTime += Bind("rewardvideo_limit_recovery_interval") + 10;
            Play.Tap("NextStagePopup/AnimRoot/bt_adstir_nextstage");
            Host.RunSeconds(3f);
            Assert.Equal((limit + 1) * point, Play.Chips());
        }

        [Theory]
        [InlineData("admob_limit_alert_auto_exit")]
        [InlineData("cheat_alert_auto_exit")]
        public void AdMobOverItsLimitShowsTheLimitAndCheatAlertsThenExits(string autoExit)
        {
            Play.ToGame();
            Host.RunSeconds(6f);
            // One tap triggers an interstitial, a tap limit of 0 puts admob over its limit at
            // once, and the cheat alert is turned on.
            Server.bind["tap_interstitial_cnt"] = "1";
            Server.bind["tap_limit_cnt"] = "0";
            Server.bind["cheat_alert_enable_hide_admob"] = "1";
            Server.bind[autoExit] = "10";
            Play.Tap("HomeScene/TouchProd");
            Host.RunSeconds(1f);

            Assert.NotNull(Dialog("admob_limit_alert_mes"));
            Assert.NotNull(Dialog("cheat_alert_mes"));
            // Auto-exit is 10 s. Six seconds after the tap no quit has been asked for yet; twelve
            // seconds after it, it has.
            Host.RunSeconds(5f);
            Assert.False(Host.QuitRequested);
            Host.RunSeconds(6f);
            Assert.True(Host.QuitRequested);
        }

        // with the offer wall closed, an order of Noah videos only leaves no video to play: the button hides
        [Fact]
        public void RewardVideoButtonHidesWhenItsOrderHasOnlyClosedNoahVideos()
        {
            Play.ToGame();
            // Both entries in the order are Noah videos.
            Server.bind["reward_video_nextstage_order"] = "noah_video|noah";
            // An empty consumer key plus a pause and resume closes the offer wall, as the
            // free-button test checks.
            AD_NoahManager.consumer_key = string.Empty;
            Host.Pause(true);
            Host.Pause(false);
            Host.RunSeconds(1f);
            Clear();

            Assert.NotNull(GameObject.Find("NextStagePopup/AnimRoot/bt_next"));
            Assert.Null(GameObject.Find("NextStagePopup/AnimRoot/bt_adstir_nextstage"));
            // The hidden button must not cause any exception.
            Assert.DoesNotContain(Host.Log, l => l.StartsWith("Exception"));
        }

        // a scene that holds a second Noah manager keeps the first one's connection and banner
        [Fact]
        public void ASecondNoahManagerLeavesTheSdkOpen()
        {
            Play.ToGame();
            // Adds a second manager while the first is running.
            new GameObject("Noah").AddComponent<AD_NoahManager>();
            Host.RunFrames(2);

            Assert.DoesNotContain("[Noah] close", Host.Log);
            Assert.DoesNotContain("[Noah] suspend", Host.Log);
        }

        // a reconnect on resume, while the closed banner's answer is still on its way, runs only its own steps
        [Fact]
        public void ResumeReconnectsNoahInOrderWhileItsBannerCloses()
        {
            Play.ToGame();
            // Noah gets every banner, so its banner is showing before the pause.
            Rates("banner_rate_jp_{0}", Banners, 0, 0, 0, 100, 0, 0);
            Host.RunSeconds(Bind("banner_ad_switching_seconds") + 1);
            Assert.True(AD_NoahManager.instance.isShowingBanner);
            Host.Log.Clear();

            Host.Pause(true);
            Host.Pause(false);
            Host.RunSeconds(1f);

            // Each finish line must appear exactly once and in this order.
            Assert.Equal(new[] { "Noah Connect Finished", "Noah SetGUID Finished" }, Host.Log.Where(l => l.StartsWith("Noah Connect Finished") || l.StartsWith("Noah SetGUID Finished")));
            // The connect callback must come before the connect finish.
            Assert.True(Host.Log.FindIndex(l => l.StartsWith("Noah OnConnect")) < Host.Log.IndexOf("Noah Connect Finished"));
        }

        [Theory]
        [InlineData(true, "1")]
        [InlineData(false, "0")]
        public void FreeAndSaleButtonsFollowTheOfferWallAndTheBind(bool wallOpen, string admodeIab)
        {
            Play.ToGame();
            Server.bind["admode_iab"] = admodeIab;
            // Both unlock flags are set so that the shop's free buttons are not held back by them.
            PlayerPrefs.SetInt("unlock_use_share", 1);
            PlayerPrefs.SetInt("unlock_use_virtual_coin_greater_or_equal", 1);
            if (!wallOpen)
            {
                // Closes the offer wall the same way as the Noah-video test: an empty key, then a
                // pause and resume.
                AD_NoahManager.consumer_key = string.Empty;
                Host.Pause(true);
                Host.Pause(false);
                Host.RunSeconds(1f);
            }
            OpenShop("bt_free");
            Host.RunFrames(2);

            Assert.Equal(wallOpen, AD_NoahManager.instance.IsOpenWallCheck());
            // transform.Find is used because GameObject.Find does not return inactive objects, and
            // the sale button is expected to be inactive when the bind is 0.
            Assert.Equal(admodeIab == "1", Play.Find("ShopCanvas").transform.Find("bt_sale").gameObject.activeSelf);
            // Free buttons 1 and 2 show only with the wall open, and 3 only with it closed.
            Assert.Equal(new[] { wallOpen, wallOpen, !wallOpen }, new[] { 1, 2, 3 }.Select(i => GameObject.Find("FreePopup/AnimRoot/free_" + i) != null));
            if (wallOpen)
            {
                Play.Tap("FreePopup/AnimRoot/free_1");
                Host.RunSeconds(1f);
                // Tapping the first free button must open the offer.
                Assert.Contains(Host.Log, l => l.StartsWith("OnOffer"));
            }
        }
    }
}
