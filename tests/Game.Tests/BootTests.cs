using System.IO;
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
            Play.ToGame(tutorialDone: false);

            Assert.True(ManagerManager.instance.isInitedAllManager);
            Assert.True(ServerManager.instance.isServerInited);
            Assert.NotEmpty(Server.GetBind("tap_interstitial_cnt"));
            Assert.NotEmpty(App.chara);
            Assert.Equal(Scenes.Game, Application.loadedLevelName);
            Assert.True(App.isInit);
            Assert.Equal(1L, App.floor);
            Assert.Equal(double.Parse(App.stagedata[0][1]), App.enemyHP);
            Assert.Equal(Play.Chips(), User.chip);
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "se/touch.wav")));
            Assert.NotNull(Play.Find("HomeScene/CharaContents/AutoProd0").GetComponent<Image>().sprite);
            Assert.NotNull(Play.Find("HomeScene/CharaContents/BOSS0").GetComponent<Image>().sprite);
        }

        [Fact]
        public void ASecondBootResumesWhatWasPlayedBeforeThePauseAndDownloadsNothing()
        {
            string data = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-resume-" + System.Guid.NewGuid().ToString("N"));
            Play.ToGame(dataPath: data);
            App.floor = 3;
            UserDataManager.instance.AppToUser();
            Directory.Delete(Path.Combine(data, "zip"), true);
            App.AddProd(50);
            Play.Tap("HomeScene/TouchProd");
            Play.Tap("Footer/bt_home");
            Host.RunFrames(1);
            Play.Tap("CharaShopCanvas/AutoProd1");
            Play.Tap("CharaPopup/AnimRoot/bt_buy");
            Host.Pause(true);

            Play.ToGame(tutorialDone: false, dataPath: data);

            Assert.Empty(Directory.GetFiles(Path.Combine(data, "zip")));
            Assert.Equal(3L, App.floor);
            Assert.Equal(double.Parse(App.stagedata[2][1]), App.EnemyMAXHP);
            Assert.Equal(1, App.tapCnt);
            Assert.Equal(1, App.charaNum[1]);
            Assert.True(App.isTutorial[TutorialController.tutorialMAX]);
        }

        [Fact]
        public void UnreachableServerKeepsTheManagersWaiting()
        {
            var unused = Play.Server;
            string root = Server.APP_ROOT;
            using (var stopped = new GameServer.LocalServer())
            {
                stopped.Start(Program.FindRepo());
                Server.APP_ROOT = stopped.Root;
            }
            try
            {
                Play.Start();
                Host.RunSeconds(5f);

                Assert.False(ManagerManager.instance.isInitedAllManager);
                Assert.False(ServerManager.instance.isServerInited);
                Assert.Equal(Scenes.Start, Application.loadedLevelName);
            }
            finally
            {
                Server.APP_ROOT = root;
            }
        }
    }
}
