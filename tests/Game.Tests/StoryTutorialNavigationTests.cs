/*
 * Drives three areas through the UI: story replays started from the history window, the tutorial
 * on a new save, and the footer buttons with the windows, popups and ads they open. Shared helpers
 * keep the timing steady: Tap runs two frames after each tap, ClosePopup dismisses the tutorial
 * popup, and AssertArrowOver checks that the numbered tutorial arrow sits on its target. The story
 * tests check the camera moving between the home and story positions, the message text while it
 * types out and advances on taps, image commands, skip and exit, and the saved count of views. The
 * tutorial tests walk the steps in order and check that each gate stays shut until its step is
 * reached.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VelriNex;
using Xunit;

namespace Game.Tests
{
    public class StoryTutorialNavigationTests
    {
        /// <summary>
        /// Camera position of the home view, restored whenever a story ends.
        /// </summary>
        static readonly Vector3 HomeCamera = new Vector3(320f, -568f, -15f);
        /// <summary>
        /// Camera position while a story plays.
        /// </summary>
        static readonly Vector3 StoryCamera = new Vector3(4220f, -6418f, -15f);

        static string Message()
        {
            return Play.Find("StoryController/bg_story_mes").GetComponent<Text>().text;
        }

        static void Tap(string path)
        {
            Play.Tap(path);
            // Two frames let the tap's window or popup appear before the test reads it.
            Host.RunFrames(2);
        }

        static void TapMessage()
        {
            Play.Tap("StoryController/bg_story_mes");
        }

        static void ClosePopup()
        {
            Play.Tap("TutorialPopup/bg_popup");
            Host.RunFrames(2);
        }

        static void AssertArrowOver(int n, string target)
        {
            // Five frames let the arrow clone be placed before its position is read.
            Host.RunFrames(5);
            Assert.Equal(n, TutorialController.instance.arrowNum);
            Vector3 arrow = Play.Find("tutorial_arrow" + n + "(Clone)").transform.position;
            Vector3 over = Play.Find(target).transform.position;
            // Compares only x and y, as formatted strings, so the arrow's z may differ from the
            // target's.
            Assert.Equal(over.x + "," + over.y, arrow.x + "," + arrow.y);
        }

        static void OpenHistory()
        {
            Play.ToGame();
            Tap("HomeScene/Footer/bt_history");
            // Opening the history window also shows a tutorial popup, which has to be closed
            // before the story buttons can be clicked.
            ClosePopup();
        }

        static void Replay(int button)
        {
            Host.Click(Play.Find("HistoryCanvas/bt_story_" + button));
            Host.RunFrames(2);
        }

        [Fact]
        public void StoryFromTheHistoryPlaysItsPagesByTapsAndReturnsTheCamera()
        {
            OpenHistory();

            Replay(1);
            Assert.True(App.isStoryModeAnim && App.sceneName == "StoryModeScene");
            Assert.Equal(StoryCamera, Camera.main.transform.position);
            // The line types out one character at a time, so right after the replay starts only
            // its first character shows.
            Assert.Equal("テ", Message());
            Assert.Equal("Stage01", Play.Find("StoryController/bg_stage").GetComponent<SpriteRenderer>().sprite.name);
            Host.RunFrames(1);
            // The cover sits at the story camera moved 0.5 along z: (4220, −6418, −14.5).
            Assert.Equal(StoryCamera + new Vector3(0f, 0f, 0.5f), CoverManager.instance.transform.position);
            TapMessage();
            // Tapping while a line is still typing shows the whole line at once.
            Host.RunFrames(4);
            Assert.Equal("テトラの塔、第一階層。\n魔物たちの声が聞こえる。", Message());
            Host.RunSeconds(5f);
            // After the line is complete the story waits for input rather than moving on.
            Assert.True(App.isInputWait);
            Assert.StartsWith("テトラの塔", Message());

            TapMessage();
            Host.RunFrames(2);
            Assert.DoesNotContain("テトラ", Message());
            Host.RunSeconds(3f);
            Assert.Equal("「ここから先へは通さない!」", Message());
            Assert.True(App.isStoryModeAnim);
            // The last page's tap ends the story: the message clears, the scene returns to home
            // and the camera is restored.
            TapMessage();

            Assert.Equal(string.Empty, Message());
            Assert.False(App.isStoryModeAnim || App.sceneName != "HomeScene");
            Assert.Equal(HomeCamera, Camera.main.transform.position);
            int saved;
            User.GetData("cntLookedStory_1", out saved);
            // Each replay adds one to the saved view count, so the second replay below reaches 2.
            Assert.Equal(1, saved);
            Assert.Contains("セレクトストーリーID:1", Host.Log);
            Replay(1);
            Assert.Equal(2, App.cntLookedStory[1]);
        }

        [Fact]
        public void ImageCommandsShowWaitAndClearATaggedImage()
        {
            OpenHistory();
            Replay(2);

            GameObject image = GameObject.FindGameObjectsWithTag("StoryImage").Single();
            Assert.Equal("chara01", image.name);
            Assert.Equal("chara01", image.GetComponent<SpriteRenderer>().sprite.name);
            // The image is placed at (3900 + 320, −5850 + 120 + 60 − 568, −6) = (4220, −6238, −6).
            Assert.Equal(new Vector3(3900f + 320f, -5850f + 120f + 60f - 568f, -6f), image.transform.position);
            Host.RunSeconds(3f);
            Assert.Equal("塔の上から、誰かがこちらを見下ろしている。", Message());
            Assert.NotEmpty(GameObject.FindGameObjectsWithTag("StoryImage"));

            // The image's wait runs out within 1.5 more seconds; it is removed and the story ends
            // with it.
            Host.RunSeconds(1.5f);
            Assert.Empty(GameObject.FindGameObjectsWithTag("StoryImage"));
            Assert.False(App.isStoryModeAnim);
            Assert.Equal(HomeCamera, Camera.main.transform.position);
        }

        [Fact]
        public void ExitCommandEndsTheStoryBeforeTheLinesAfterIt()
        {
            OpenHistory();
            Replay(3);

            Host.RunSeconds(5f);

            // The last line shown is the one before the exit command, and the story is already
            // over.
            Assert.Equal("すべては、この塔から始まった。", Message());
            Assert.False(App.isStoryModeAnim);
            Assert.Equal("HomeScene", App.sceneName);
        }

        [Fact]
        public void SkipEndsTheStoryAndItsImages()
        {
            OpenHistory();
            Replay(2);

            Tap("StoryController/bt_skip");
            Host.RunSeconds(3f);

            Assert.False(App.isStoryModeAnim);
            Assert.Equal(HomeCamera, Camera.main.transform.position);
            Assert.Empty(GameObject.FindGameObjectsWithTag("StoryImage"));
        }

        [Fact]
        public void StoryManagerEndsStoryModePastTheLastPage()
        {
            OpenHistory();
            Replay(1);

            // Pushing the page past the maximum must end story mode even though no tap happened.
            App.storyPage = App.StoryPageMAX + 1;
            Host.RunFrames(2);

            Assert.False(App.isStoryModeAnim);
            Assert.Equal(HomeCamera, Camera.main.transform.position);
        }

        [Fact]
        public void NewGameTapsWalkTheTutorialToItsEnd()
        {
            Play.ToGame(tutorialDone: false);
            Host.RunFrames(2);
            Assert.Equal("tutorial_popup01", Play.Find("TutorialPopup/bg_popup").GetComponent<SpriteRenderer>().sprite.name);
            // A new game starts with 100 prod and the first tutorial popup.
            Assert.Equal(100d, App.prod);
            ClosePopup();
            ClosePopup();
            Host.RunSeconds(0.5f);
            AssertArrowOver(1, "HomeScene/BOSS");
            double full = App.enemyHP;
            Play.Tap("HomeScene/EffectGage");
            // Tapping the special-attack gauge before its step does no damage.
            Assert.Equal(full, App.enemyHP);

            for (int i = 0; i < 10; i++)
            {
                Play.Tap("HomeScene/TouchProd");
            }
            // Ten taps on TouchProd complete step 2.
            Assert.True(App.isTutorial[2]);
            ClosePopup();
            AssertArrowOver(2, "HomeScene/Footer/bt_home");
            Tap("HomeScene/Footer/bt_home");
            Assert.Equal("CharaShopCanvas", App.nowWindowObj.name);
            AssertArrowOver(3, "CharaShopCanvas/AutoProd1");
            Tap("CharaShopCanvas/AutoProd1");
            Tap("CharaPopup/AnimRoot/bt_buy");
            Assert.True(App.isTutorial[5]);
            Assert.Equal(1, App.charaNum[1]);
            ClosePopup();
            Assert.Null(GameObject.Find("CharaPopup"));
            // Arrow numbers follow the tutorial's own order, 1, 2, 3, 6 and then 5, rather than
            // counting up.
            AssertArrowOver(6, "CharaShopCanvas/AutoProd0");
            Tap("CharaShopCanvas/AutoProd0");
            Tap("CharaPopup/AnimRoot/bt_buy");
            Assert.True(App.isTutorial[7]);
            Assert.Equal(1, App.charaNum[0]);
            Assert.True(App.nowWindowObj == null);
            ClosePopup();
            ClosePopup();
            Assert.Equal(0f, App.spAttackTimer);
            AssertArrowOver(5, "HomeScene/EffectGage");

            double hp = App.enemyHP;
            Tap("HomeScene/EffectGage");
            // The special attack brings the enemy down to at most 1 HP from above 1.
            Assert.True(App.enemyHP <= 1d && hp > 1d);
            Host.RunSeconds(3f);
            // If that attack fells the enemy a next-stage popup may appear; its story is skipped
            // so the remaining popups can be closed either way.
            if (GameObject.Find("NextStagePopup/AnimRoot/bt_next") != null)
            {
                Tap("NextStagePopup/AnimRoot/bt_next");
                Tap("StoryController/bt_skip");
            }
            Host.RunFrames(2);
            for (int i = 0; i < 4; i++)
            {
                ClosePopup();
            }
            Host.RunSeconds(2f);

            Assert.True(App.nowPopupObj == null);
            // The gauge is close to full again after the last step.
            Assert.InRange(App.spAttackTimer, App.spAttackMax - 3f, App.spAttackMax);
            for (int i = 0; i < App.isTutorial.Length; i++)
            {
                bool saved;
                User.GetData("isTutorial_" + i, out saved);
                // Every step must be both set in memory and saved.
                Assert.True(App.isTutorial[i] && saved, "step " + i);
            }
        }

        [Fact]
        public void TutorialGatesStayClosedBeforeTheirStepAndOpenAfter()
        {
            Play.ToGame(tutorialDone: false);
            double hp = App.enemyHP;
            Host.RunSeconds(120f);
            // After 120 seconds of a fresh tutorial the friend's HP is still at its maximum.
            Assert.Equal(App.FriendMAXHP, App.friendHP);
            Play.Tap("HomeScene/TouchProd");
            // TouchProd does no damage before the tutorial reaches its step.
            Assert.Equal(hp, App.enemyHP);
            ClosePopup();
            ClosePopup();
            Tap("HomeScene/Footer/bt_home");
            Assert.True(App.nowWindowObj == null);
            foreach (string button in new[] { "bt_shop", "bt_history", "bt_share" })
            {
                Tap("HomeScene/Footer/" + button);
                Assert.True(App.nowWindowObj == null);
                Assert.True(App.nowPopupObj == null);
            }
            Play.Tap("HomeScene/TouchProd");
            Assert.True(App.enemyHP < hp);

            // The bound is inclusive, so steps 0 to tutorialMAX are all marked done.
            for (int i = 0; i <= TutorialController.tutorialMAX; i++)
            {
                App.isTutorial[i] = true;
            }
            // With every step done, both gates report true and the history window opens.
            Assert.True(TutorialController.instance.CharaBuyTap() && TutorialController.instance.BoostIconTap());
            Tap("HomeScene/Footer/bt_history");
            Assert.Equal("HistoryCanvas", App.nowWindowObj.name);
        }

        [Theory]
        [InlineData("bt_home", "CharaShopCanvas")]
        [InlineData("bt_shop", "ShopCanvas")]
        [InlineData("bt_history", "HistoryCanvas")]
        public void FooterButtonOpensItsWindowAndBtCloseClosesIt(string button, string window)
        {
            Play.ToGame();

            Tap("HomeScene/Footer/" + button);
            if (App.nowPopupObj != null)
            {
                ClosePopup();
            }

            Assert.Equal(window, App.nowWindowObj.name);
            // Windows open centred at x = 320, the same x as the home camera.
            Assert.Equal(320f, App.nowWindowObj.transform.position.x);
            Tap(window + "/bt_close");
            Assert.True(App.nowWindowObj == null);
            Assert.Null(GameObject.Find(window));
        }

        [Theory]
        [InlineData("1", true, true)]
        [InlineData("1", false, false)]
        [InlineData("0", true, false)]
        public void ShopButtonOpensTheOfferWallShopWhenTheWallIsOnAndUnlocked(string wall, bool unlocked, bool on)
        {
            Play.ToGame();
            Server.bind["admode_wall"] = wall;
            // The offer-wall shop needs the wall flag "1" and both unlock prefs; any one missing
            // leaves it off.
            if (unlocked)
            {
                PlayerPrefs.SetInt("unlock_use_share", 1);
                PlayerPrefs.SetInt("unlock_use_virtual_coin_greater_or_equal", 1);
            }

            Tap("HomeScene/Footer/bt_shop");

            Assert.Equal("ShopCanvas", App.nowWindowObj.name);
            Assert.Equal(on, GameObject.Find("ShopCanvas/bt_free") != null);
            // The free button and its tutorial popup appear together.
            Assert.Equal(on, GameObject.Find("TutorialPopup") != null);
        }

        [Fact]
        public void ShareButtonShowsItsNaviOnceThenTheScreenshotPopup()
        {
            Play.ToGame();
            string shot = Path.Combine(Application.persistentDataPath, "Img/src.png");

            Tap("HomeScene/Footer/bt_share");
            Assert.Equal("navi_popup04", Play.Find("TutorialPopup/bg_popup").GetComponent<SpriteRenderer>().sprite.name);
            Assert.True(PlayerPrefs.HasKey("looked_tutorial_share_popup_complete"));
            // The first tap only shows the share navi once and marks it as seen; no screenshot is
            // taken yet.
            Assert.False(File.Exists(shot));
            ClosePopup();

            Tap("HomeScene/Footer/bt_share");
            Host.RunFrames(1);
            // The second tap writes the screenshot and opens the share popup.
            Assert.True(File.Exists(shot));
            Assert.Equal("SharePopup", App.nowPopupObj.name);
            Assert.Equal(new Vector3(0f, -88f, -10.1f), App.nowPopupObj.transform.position);
            Assert.Null(GameObject.Find("TutorialPopup"));
        }

        [Fact]
        public void EveryTransInterstitialCountFooterWindowsShowsAnInterstitial()
        {
            Play.ToGame();
            Host.RunSeconds(6f);
            // The server value sets how many window changes happen between transition
            // interstitials.
            int limit = int.Parse(Server.GetBind("trans_interstitial_cnt"));
            // The first interstitial must come within limit taps; the count then starts again.
            for (int taps = 0; AdManager.ins.interstitial_type != "trans_inter"; taps++)
            {
                Assert.True(taps < limit);
                Tap("HomeScene/Footer/bt_home");
            }

            Host.RunSeconds(6f);
            AdManager.ins.interstitial_type = string.Empty;
            // With limit 3, two taps show nothing and the third shows the interstitial.
            for (int i = 1; i < limit; i++)
            {
                Tap("HomeScene/Footer/bt_home");
            }
            Assert.Equal(string.Empty, AdManager.ins.interstitial_type);
            Tap("HomeScene/Footer/bt_home");
            Assert.Equal("trans_inter", AdManager.ins.interstitial_type);
        }

        [Fact]
        public void ShopButtonsSpeedUpShowTheNaviAndCallTheInputManager()
        {
            Play.ToGame();
            Tap("HomeScene/Footer/bt_shop");
            if (App.nowPopupObj != null)
            {
                ClosePopup();
            }

            GameObject speed = Play.Find("ShopCanvas/bt_speedup");
            Host.Click(speed);
            // The speed button toggles the time scale between 5 and 1 and swaps its label.
            Assert.Equal(5f, Time.timeScale);
            Assert.Equal("SpeedReset", speed.GetComponentInChildren<Text>().text);
            Host.Click(speed);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal("SpeedUp!", speed.GetComponentInChildren<Text>().text);

            Host.Click(Play.Find("ShopCanvas/bt_navi"));
            Assert.NotNull(GameObject.Find("TutorialPopup"));
            ClosePopup();
            Assert.Null(GameObject.Find("TutorialPopup"));

            Host.Click(Play.Find("ShopCanvas/bt_review"));
            Assert.Equal("ReviewPopup", App.nowPopupObj.name);
        }
    }
}
