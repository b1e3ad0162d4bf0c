/*
 * Runs full boots of the game through Play and the Host frame loop, then checks what each boot
 * leaves behind. It covers a first boot that reaches the game scene on floor one, and a second
 * boot that resumes the save without downloading again. It also covers how the title routes a tap,
 * and how a missing constants table, a comma-decimal culture or an unreachable server change
 * startup. Every test begins its own boot. Tests that point Server.APP_ROOT at another server put
 * the old root back in a finally block, so later boots reach the shared server again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using Example;
using UnityEngine;
using UnityEngine.UI;
using VelriNex;
using Xunit;

namespace Game.Tests
{
    public class BootTests
    {
        [Fact]
        public void BootReachesTheGameSceneWithTheFirstFloorLoaded()
        {
            // With tutorialDone false, ToGame leaves the tutorial flags as the boot set them, so
            // the checks below see a first-time player's state.
            Play.ToGame(tutorialDone: false);

            Assert.True(ManagerManager.instance.isInitedAllManager);
            Assert.True(ServerManager.instance.isServerInited);
            // A non-empty value shows that the served settings reached Server.GetBind before the
            // game scene was entered.
            Assert.NotEmpty(Server.GetBind("tap_interstitial_cnt"));
            Assert.NotEmpty(App.chara);
            Assert.Equal(Scenes.Game, Application.loadedLevelName);
            Assert.True(App.isInit);
            Assert.Equal(1L, App.floor);
            // Row index is floor minus one: floor 1 reads row 0, and column 1 of that row holds
            // the HP that the boot must have put into enemyHP.
            Assert.Equal(double.Parse(App.stagedata[0][1]), App.enemyHP);
            // The chip count held by the local server for this device must equal the client's
            // User.chip after the boot.
            Assert.Equal(Play.Chips(), User.chip);
            // The sound effect must exist as a loose file under the data folder, which shows the
            // downloaded archive was unpacked there.
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "se/touch.wav")));
            Assert.NotNull(Play.Find("HomeScene/CharaContents/AutoProd0").GetComponent<Image>().sprite);
            Assert.NotNull(Play.Find("HomeScene/CharaContents/BOSS0").GetComponent<Image>().sprite);
        }

        /// <summary>
        /// The two boots share one data folder, so whatever the first boot saved is what the second
        /// boot reads.
        /// </summary>
        [Fact]
        public void ASecondBootResumesWhatWasPlayedBeforeThePauseAndDownloadsNothing()
        {
            // A GUID in the folder name keeps this save apart from other tests' folders.
            string data = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-resume-" + System.Guid.NewGuid().ToString("N"));
            Play.ToGame(dataPath: data);
            App.floor = 3;
            // Floor 3 is written into the user save explicitly. The tap and purchase that follow
            // are not, so the second boot only sees them if the pause saves them.
            UserDataManager.instance.AppToUser();
            // The second boot must create this folder again but leave it empty; Directory.GetFiles
            // throws if the folder is absent, and any archive fetched again would show up here.
            Directory.Delete(Path.Combine(data, "zip"), true);
            App.AddProd(50);
            Play.Tap("HomeScene/TouchProd");
            Play.Tap("Footer/bt_home");
            // One frame passes after returning home before the shop canvas object is tapped.
            Host.RunFrames(1);
            Play.Tap("CharaShopCanvas/AutoProd1");
            Play.Tap("CharaPopup/AnimRoot/bt_buy");
            // Pausing is the only save point after the tap and the purchase; the tapCnt and
            // charaNum checks depend on it.
            Host.Pause(true);

            // tutorialDone false keeps ToGame from setting the flags again, so the final tutorial
            // check can only pass if the first boot's flags were read back from the save.
            Play.ToGame(tutorialDone: false, dataPath: data);

            Assert.Empty(Directory.GetFiles(Path.Combine(data, "zip")));
            Assert.Equal(3L, App.floor);
            // Floor 3 maps to row 2 of stagedata, and EnemyMAXHP must come from that row's column
            // 1.
            Assert.Equal(double.Parse(App.stagedata[2][1]), App.EnemyMAXHP);
            Assert.Equal(1, App.tapCnt);
            Assert.Equal(1, App.charaNum[1]);
            Assert.True(App.isTutorial[TutorialController.tutorialMAX]);
        }

        // the title's tap goes once to the frontmost of the colliders under it, children by their world depth
        [Fact]
        public void TitleTapGoesToTheFrontmostColliderOnce()
        {
            // Reading Play.Server starts the shared server and points APP_ROOT at it; Play.Start
            // does not do this itself.
            var unused = Play.Server;
            Play.Start();
            TitleView title = Program.ToTitle();
            GameObject front = Box(title.transform, -1f);
            GameObject back = Box(title.transform, 5f);
            back.GetComponent<BoxCollider2D>().enabled = false;
            // This child sits at local z -3 under back (z 5), which puts it at world depth 2
            // against front's -1. Front is therefore nearer even though -3 is the smallest local
            // z, so a routing that compared local depths would pick this box instead.
            Box(back.transform, -3f);
            var downs = new List<GameObject>();
            // Every object the input manager reports as pressed is recorded, so both a wrong
            // target and a second delivery show up in the list.
            InputManager2.instance.OnButtonDown += downs.Add;

            Assert.True(Program.ToGame(title));
            Assert.Equal(new[] { front }, downs);
        }

        /// <summary>
        /// Adds a child at local depth z under parent, with a 640 by 1136 box collider. All boxes
        /// therefore cover the same area at the same x and y, and only their depth tells them
        /// apart.
        /// </summary>
        static GameObject Box(Transform parent, float z)
        {
            var go = new GameObject("box");
            go.transform.SetParent(parent);
            go.transform.localPosition = new Vector3(0f, 0f, z);
            go.AddComponent<BoxCollider2D>().size = new Vector2(640f, 1136f);
            return go;
        }

        // a table that fails to download stays empty rather than taking the text of the one before it
        [Fact]
        public void AConstantsTableThatFailsToDownloadIsLeftEmpty()
        {
            var unused = Play.Server;
            string root = Server.APP_ROOT;
            string served = Path.Combine(Program.FindRepo(), "ServerData");
            string copy = Path.Combine(Path.GetTempPath(), "game-tests-served-" + Guid.NewGuid().ToString("N"));
            // Copies the whole served tree into a temp folder so one table can be removed without
            // touching the repository.
            foreach (string file in Directory.GetFiles(served, "*", SearchOption.AllDirectories))
            {
                // Substring keeps the leading separator of the relative path, so it appends
                // straight onto copy.
                string to = copy + file.Substring(served.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(file, to);
            }
            File.Delete(Path.Combine(copy, "in_game_const.txt"));
            // The partial server is disposed when the using block ends, which happens after
            // APP_ROOT has already been restored in the finally.
            using (var partial = new GameServer.LocalServer())
            {
                partial.Start(copy);
                Server.APP_ROOT = partial.Root;
                try
                {
                    Play.Start();
                    // The boot must still finish initialising the server layer within the limit,
                    // even with one table missing.
                    Assert.True(Host.RunUntil(() => ServerManager.instance.isServerInited, 600));
                }
                finally
                {
                    Server.APP_ROOT = root;
                }
            }
            // Other tables, such as the language table, still load.
            Assert.NotEmpty(App.GetLang("is_debug"));
            // The constants table that failed stays empty rather than holding another response's
            // text.
            Assert.Empty(App.num);
        }

        // a device whose language writes decimals with a comma reads the served constants as they are written
        [Fact]
        public void ConstantsReadTheSameWhereTheDecimalMarkIsAComma()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // In fr-FR the decimal mark is a comma, so a parse that followed the thread culture
            // would not read the served values as they are written.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("fr-FR");
            try
            {
                Play.ToGame();
            }
            finally
            {
                // The culture is only swapped for the boot itself; the assertions run under the
                // original culture.
                Thread.CurrentThread.CurrentCulture = culture;
            }
            // Exact float matches: 0.02 and 1.15 must come out exactly as the server wrote them.
            Assert.Equal(0.02f, App.num["chara_damage_rate"]);
            Assert.Equal(1.15f, App.num["chara_cost_rate"]);
        }

        [Fact]
        public void UnreachableServerKeepsTheManagersWaiting()
        {
            var unused = Play.Server;
            string root = Server.APP_ROOT;
            using (var stopped = new GameServer.LocalServer())
            {
                // The server is started and disposed again at once, leaving APP_ROOT pointing at
                // an address nothing serves any more.
                stopped.Start(Program.FindRepo());
                Server.APP_ROOT = stopped.Root;
            }
            try
            {
                Play.Start();
                // Five seconds of frames give the managers time to fail; they are expected to keep
                // waiting rather than move on.
                Host.RunSeconds(5f);

                Assert.False(ManagerManager.instance.isInitedAllManager);
                Assert.False(ServerManager.instance.isServerInited);
                // Without the server the boot never leaves the Start scene.
                Assert.Equal(Scenes.Start, Application.loadedLevelName);
            }
            finally
            {
                Server.APP_ROOT = root;
            }
        }
    }
}
