using Example;
using UnityEngine;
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
        }

        [Fact]
        public void SavedGameResumesItsFloorAndWhatWasPlayedBeforeThePause()
        {
            string data = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-resume-" + System.Guid.NewGuid().ToString("N"));
            Play.ToGame(dataPath: data);
            App.floor = 3;
            UserDataManager.instance.AppToUser();
            App.AddProd(50);
            Play.Tap("HomeScene/TouchProd");
            Play.Tap("Footer/bt_home");
            Host.RunFrames(1);
            Play.Tap("CharaShopCanvas/AutoProd1");
            Play.Tap("CharaPopup/AnimRoot/bt_buy");
            Host.Pause(true);

            Play.ToGame(tutorialDone: false, dataPath: data);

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
            Server.APP_ROOT = "http://127.0.0.1:9";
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
