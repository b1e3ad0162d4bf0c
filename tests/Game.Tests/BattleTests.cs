using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VelriNex;
using Xunit;

namespace Game.Tests
{
    public class BattleTests
    {
        /// <summary>
        /// Finds the object by its scene path through Play.Find, then its component of type T.
        /// </summary>
        static T Get<T>(string path) where T : Component
        {
            return Play.Find(path).GetComponent<T>();
        }

        /// <summary>
        /// Every saved value is read back as a double, which is why the tests compare counters such
        /// as tapCnt and floor against 1.0 or 2.0.
        /// </summary>
        static double Saved(string key)
        {
            double value;
            User.GetData(key, out value);
            return value;
        }

        /// <summary>
        /// The damage numbers are found by their tag, so a number counts only while its object is
        /// still in the scene.
        /// </summary>
        static GameObject[] Numbers()
        {
            return GameObject.FindGameObjectsWithTag("DamageDispNum");
        }

        // the floor as a saved game holds it, the party about to fall
        static void LoseAt(long floor)
        {
            App.floor = floor;
            // Keeps stopFloor at least as high as the floor being set, so a lost floor is never
            // above the recorded stop floor.
            App.stopFloor = System.Math.Max(App.stopFloor, floor);
            App.LoadFloorData();
            UserDataManager.instance.AppToUser();
            // Leaves the party only a sliver of HP, so the enemy's next hit ends the fight.
            App.friendHP = 0.01;
            // RunUntil fails the assertion if the game-over popup has not appeared within the
            // limit.
            Assert.True(Host.RunUntil(() => GameObject.Find("GameOverPopup") != null, 10));
        }

        /// <summary>
        /// Counts the log lines that load an interstitial for the ad unit bound to admob_tap_inter,
        /// so other interstitials are not counted.
        /// </summary>
        static int TapInters()
        {
            return Host.Log.Count(l => l.Contains("load interstitial") && l.Contains(Server.GetBind("admob_tap_inter")));
        }

        [Fact]
        public void TapHurtsTheBossCountsShowsTheDamageAndClearsAtZero()
        {
            Play.ToGame();
            double max = App.enemyHP;

            Play.Tap("HomeScene/TouchProd");

            // One tap takes exactly touchPower off the boss and also sets the highest-damage
            // record, as the next asserts show.
            Assert.Equal(max - App.touchPower, App.enemyHP);
            Assert.Equal(1, App.tapCnt);
            Assert.Equal(1.0, Saved("tapCnt"));
            Assert.Equal(App.touchPower, App.highDamage);
            GameObject number = Numbers().Single();
            Assert.Equal("-" + App.touchPower, number.GetComponent<Text>().text);
            Vector3 at = number.transform.position;
            // The stub screen is 640 wide, so a range of 300 to 340 puts the number near the
            // centre (320).
            Assert.InRange(at.x, 300f, 340f);
            Assert.InRange(at.y - App.BOSS.transform.position.y, 70f, 110f);
            // After one second the number has risen and is part way through its fade, with alpha
            // between 0.3 and 0.7.
            Host.RunSeconds(1f);
            Assert.True(number.transform.position.y > at.y);
            Assert.InRange(number.GetComponent<Text>().color.a, 0.3f, 0.7f);

            // Tapping stops once the remaining HP is at most touchPower, so the clear animation
            // must not start early, and the last tap below must clear the boss.
            while (App.enemyHP > App.touchPower)
            {
                Play.Tap("HomeScene/TouchProd");
                Assert.False(App.isClearAnim);
            }
            Play.Tap("HomeScene/TouchProd");
            // HP stops at zero even when the last tap would overshoot.
            Assert.Equal(0.0, App.enemyHP);
            Assert.True(App.isClearAnim);
            Assert.Equal(1, App.winCnt);
            // After 2.1 seconds every damage number has been removed.
            Host.RunSeconds(2.1f);
            Assert.Empty(Numbers());
        }

        [Fact]
        public void SpAttackFiresCoolsDownAndRecharges()
        {
            Play.ToGame();
            // A timer of zero means the special attack is ready; the frame that follows lets the
            // gauge turn its collider on.
            App.spAttackTimer = 0;
            Host.RunFrames(1);
            var gage = Play.Find("HomeScene/EffectGage");
            var anim = Get<Animator>("HomeScene/SpecialAnimation");
            Assert.True(gage.GetComponent<BoxCollider2D>().enabled);
            double max = App.enemyHP, power = Calc.DamageSPAttackToEnemy();

            Play.Tap("HomeScene/EffectGage");

            Assert.Equal(max - power, App.enemyHP);
            Assert.True(App.isEffectAnim);
            Assert.Equal("effect_" + App.spAttackID, anim.currentStateName);
            // The cooldown restarts at spAttackMax, less up to 0.2 seconds for frames that have
            // already run.
            Assert.InRange(App.spAttackTimer, App.spAttackMax - 0.2f, App.spAttackMax);
            Assert.Equal(App.spAttackTimer, Saved("spAttackTimer"), 4);
            // Right after the attack the remaining time is just under a minute, so it shows as
            // 00:59.
            Assert.Equal("00:59", Get<Text>("HomeScene/EffectGage/SPTimer").text);
            Assert.False(gage.GetComponent<BoxCollider2D>().enabled);
            // A tap during the cooldown does nothing: the boss HP is unchanged.
            Play.Tap("HomeScene/EffectGage");
            Assert.Equal(max - power, App.enemyHP);
            Host.RunSeconds(2f);
            Assert.False(App.isEffectAnim);
            Assert.Equal("Stop", anim.currentStateName);
            // After 2 + 28 = 30 seconds, just under 30 remain, which shows as 00:29, and the gauge
            // is about half full.
            Host.RunSeconds(28f);
            Assert.Equal("00:29", Get<Text>("HomeScene/EffectGage/SPTimer").text);
            Assert.InRange(gage.GetComponent<Image>().fillAmount, 0.49f, 0.53f);

            // Another 30 seconds finishes the cooldown: the text is empty, the gauge is full and
            // it can be tapped again.
            Host.RunSeconds(30f);
            Assert.Equal(0f, App.spAttackTimer);
            Assert.Equal(string.Empty, Get<Text>("HomeScene/EffectGage/SPTimer").text);
            Assert.Equal(1f, gage.GetComponent<Image>().fillAmount);
            Assert.True(gage.GetComponent<BoxCollider2D>().enabled);
        }

        [Fact]
        public void BattleRunsOverTimeToTheNextStageOrTheGameOver()
        {
            Play.ToGame();
            // Gives the party one of the second character, so that damage over time (the sum of
            // charaSpeed) is above zero.
            App.charaNum[1] = 1;
            Host.RunFrames(1);
            double dps = App.charaSpeed.Sum(), hp = App.enemyHP, friend = App.friendHP;
            Assert.True(dps > 0);

            Host.RunSeconds(1f);

            // One second of battle takes dps off the boss and enemyAttack off the party, each
            // checked to 3 decimal places.
            Assert.Equal(hp - dps, App.enemyHP, 3);
            Assert.Equal(friend - App.enemyAttack, App.friendHP, 3);
            Assert.Equal(App.friendHP, Saved("friendHP"), 9);
            // The waits are long enough for the boss to fall to damage over time and, after the
            // next ToGame, for the party to fall.
            Assert.True(Host.RunUntil(() => App.isNextStageAnim, 30 * 60));
            Assert.Equal("NextStagePopup", App.nowPopupObj.name);
            Assert.Equal("win_boss01", App.sharePath);
            Assert.Equal(1, App.winCnt);

            Play.ToGame();
            Assert.True(Host.RunUntil(() => App.isGameOverAnim, 30 * 120));
            Assert.Equal(0.0, App.friendHP);
            Assert.Equal("GameOverPopup", App.nowPopupObj.name);
            Assert.Equal(1, App.loseCnt);
            Assert.Equal(1.0, Saved("loseCnt"));
        }

        [Fact]
        public void FloorsAreClearedLostContinuedAndFoughtAgain()
        {
            Play.ToGame();
            while (!App.isClearAnim)
            {
                Play.Tap("HomeScene/TouchProd");
            }
            Host.RunFrames(1);
            // While the NextStagePopup is up, taps on a character button and on the home button
            // open nothing, and the popup stays.
            Play.Tap("HomeScene/CharaContents/AutoProd0");
            Play.Tap("HomeScene/Footer/bt_home");
            Assert.True(App.nowPopupObj.name == "NextStagePopup" && App.nowWindowObj == null);
            Play.Tap("NextStagePopup/AnimRoot/bt_next");

            Assert.Equal(2L, App.floor);
            Assert.Equal(2L, App.stopFloor);
            Assert.Equal(2.0, Saved("floor"));
            Assert.Equal(2.0, Saved("stopFloor"));
            // Floor 2 takes its boss HP from row index 1 of stagedata, one below the floor number.
            Assert.Equal(App.stagedata[1][1], "" + App.enemyHP);
            Assert.Null(GameObject.Find("NextStagePopup"));
            Assert.Equal("StoryModeScene", App.sceneName);
            // Moving to floor 2 plays its story once; skipping it returns to HomeScene.
            Assert.Equal(1, App.cntLookedStory[2]);
            Play.Tap("StoryController/bt_skip");
            Assert.Equal("HomeScene", App.sceneName);

            Assert.True(Host.RunUntil(() => App.isGameOverAnim, 30 * 120));
            Host.RunFrames(1);
            // With no chips, continue keeps the game-over state and shows the shortage dialog for
            // the 10 chips it costs.
            Play.Tap("GameOverPopup/AnimRoot/bt_continue");
            Assert.True(App.isGameOverAnim);
            Assert.Equal(string.Format(App.GetLang("continue_shortage_chip_mes"), 10), DialogManager.instance.dialogs.Last().message);
            ServerManager.instance.ChipAPI("reward", 25, null);
            Assert.True(Host.RunUntil(() => User.chip == 25, 300));
            Play.Tap("GameOverPopup/AnimRoot/bt_continue");
            Assert.True(Host.RunUntil(() => !App.isGameOverAnim, 300));
            // 25 chips granted, less the 10 that continue costs, leaves 15; the party is refilled
            // to full HP.
            Assert.Equal(15, Play.Chips());
            Assert.Equal(App.FriendMAXHP, App.friendHP);
            Host.RunFrames(1);
            Assert.Null(GameObject.Find("GameOverPopup"));

            // Losing on floor 2 and choosing next goes back to floor 1 in the negative-feedback
            // state, where the party is full or at most one enemy hit below full.
            LoseAt(2);
            Play.Tap("GameOverPopup/AnimRoot/bt_next");
            Assert.Equal(1L, App.floor);
            Assert.Equal(1.0, Saved("floor"));
            Assert.True(App.isNegativeFeedBack);
            Assert.InRange(App.friendHP, App.FriendMAXHP - App.enemyAttack, App.FriendMAXHP);

            var fight = Play.Find("HomeScene/FightBoss");
            Assert.Equal(App.GetLang("fight_boss_mes_positive"), fight.GetComponentInChildren<Text>().text);
            // FightBoss returns to stopFloor (floor 2) and starts the stage animation. The button
            // cannot be used during that animation and then offers the way back down.
            Host.Click(fight);
            Assert.Equal(2L, App.floor);
            Assert.False(App.isNegativeFeedBack);
            Assert.True(App.isStageStartAnim);
            Assert.False(fight.GetComponent<Button>().interactable);
            Host.RunSeconds(1.5f);
            Assert.False(App.isStageStartAnim);
            Assert.Equal(App.GetLang("fight_boss_mes_negative"), fight.GetComponentInChildren<Text>().text);
            Host.Click(fight);
            // The second click returns to floor 1 and keeps stopFloor at 2; the boss HP comes from
            // row index 0.
            Assert.Equal(1L, App.floor);
            Assert.Equal(2L, App.stopFloor);
            Assert.True(App.isNegativeFeedBack);
            Assert.Equal(App.stagedata[0][1], "" + App.enemyHP);

            // FightBoss clears the damage numbers that are up; new taps still show theirs
            Host.RunSeconds(1.5f);
            // A huge boss HP keeps the 30 taps from clearing the floor, so their numbers are still
            // up when FightBoss is clicked.
            App.enemyHP = 1e9;
            for (int i = 0; i < 30; i++)
            {
                Play.Tap("HomeScene/TouchProd");
            }
            Host.Click(fight);
            Assert.Empty(Numbers());
            Host.RunSeconds(1.5f);
            App.enemyHP = 1e9;
            // After FightBoss, each new tap adds exactly one number.
            for (int i = 1; i <= 3; i++)
            {
                Play.Tap("HomeScene/TouchProd");
                Host.RunFrames(1);
                Assert.Equal(i, Numbers().Length);
            }
        }

        [Fact]
        public void HudShowsTheBattle()
        {
            Play.ToGame();
            App.floor = 3;
            App.LoadFloorData();
            App.spAttackTimer = 0;
            Host.RunSeconds(0.5f);

            // Floor 3 gives a boss of 70 HP and the Stage02 background.
            Assert.Equal("70/70", Get<Text>("HomeScene/EnemyHPText").text);
            Assert.Equal("Stage02", Get<SpriteRenderer>("HomeScene/StageBG").sprite.name);
            Assert.NotNull(Get<SpriteRenderer>("HomeScene/Footer/bt_home").sprite);
            Host.MemoryWarning("memory warning level 1");
            Assert.Contains("memory warning level 1", Host.Log);
            Play.Tap("HomeScene/EffectGage");
            Host.RunSeconds(0.3f);
            // The special attack took 10 of 70, and the bar's fill is 60 / 70 ≈ 0.857.
            Assert.Equal("60/70", Get<Text>("HomeScene/EnemyHPText").text);
            Assert.InRange(Get<Image>("HomeScene/EnemyHP").fillAmount, 0.85f, 0.86f);
            App.friendHP = 60;
            Host.RunSeconds(0.3f);
            // Set to 60 of 120, the party takes enemy hits for 0.3 seconds, so it shows
            // 59-something and a fill just under 0.5.
            Assert.Matches("^59[.0-9]*/120$", Get<Text>("HomeScene/FriendHPText").text);
            Assert.InRange(Get<Image>("HomeScene/FriendHP").fillAmount, 0.49f, 0.5f);

            LoseAt(3);
            Host.RunSeconds(1f);
            // Losing on floor 3 offers a way back to floor 2, or a continue on floor 3 for 10
            // chips.
            Assert.Equal(string.Format(App.GetLang("back_floor_mes"), 2), Get<Text>("GameOverPopup/AnimRoot/bt_next/mes").text);
            Assert.StartsWith("チップ10枚で3階", Get<Text>("GameOverPopup/AnimRoot/bt_continue/label/mes").text);
            Assert.NotNull(Get<SpriteRenderer>("GameOverPopup/AnimRoot/bg").sprite);
            Assert.Equal("lose_boss01", App.sharePath);
            Assert.DoesNotContain(Host.Log, l => l.Contains("Exception"));
            Play.Tap("GameOverPopup/AnimRoot/bt_next");
            Play.Tap("HomeScene/Footer/bt_history");
            Host.RunFrames(1);
            string status = Get<Text>("HomeScene/HistoryCanvas/status_R").text;
            // The history screen counts the single loss.
            Assert.Contains("敗北数: 1", status);

            var splash = new GameObject("Tishibuki");
            splash.AddComponent<EffectTishibuki>();
            Host.RunFrames(1);
            splash.SendMessage("AnimEnd");
            Host.RunFrames(1);
            // EffectTishibuki destroys itself on AnimEnd; the equality check against null holds
            // for a destroyed Unity object.
            Assert.True(splash == null);

            App.enemyHP = 1e36;
            Host.RunSeconds(0.3f);
            // 1e36 shows as 1000 with the Dc suffix, so the suffix stands for 1e33 here.
            Assert.StartsWith("1000Dc/", Get<Text>("HomeScene/EnemyHPText").text);
        }

        [Fact]
        public void TapInterstitialComesEveryTapInterstitialCntTaps()
        {
            Play.ToGame();
            int every = int.Parse(Server.GetBind("tap_interstitial_cnt"));
            App.floor = 15;
            App.LoadFloorData();
            Host.RunSeconds(6f);
            // Taps until the first tap-interstitial load appears, at most `every` taps, so the
            // later counting starts just after a load.
            for (int i = 0; i < every && TapInters() == 0; i++)
            {
                Play.Tap("HomeScene/TouchProd");
                Host.RunFrames(4);
            }
            // `every` − 1 more taps give no second load; the one tap after them, the `every`th,
            // does. For example, with every = 5, four taps leave one load and the fifth makes two.
            for (int i = 1; i < every; i++)
            {
                Play.Tap("HomeScene/TouchProd");
            }
            Host.RunSeconds(6f);
            Assert.Equal(1, TapInters());
            Play.Tap("HomeScene/TouchProd");
            Host.RunSeconds(2.1f);
            Assert.Equal(2, TapInters());
        }

        [Theory]
        [InlineData(1L, null, 1L)]
        [InlineData(11L, null, 11L)]
        [InlineData(5L, "5", 10L)]
        public void LosingGoesBackAFloorByTheFloorRow(long floor, string warpAt, long expected)
        {
            Play.ToGame();
            // A null row sets the warp floor to "0", which leaves warping off.
            Server.bind["debug_warp_at_floor"] = warpAt ?? "0";
            LoseAt(floor);

            Play.Tap("GameOverPopup/AnimRoot/bt_next");

            // Floors 1 and 11 stay where they are after a loss. Floor 5 with the warp at 5 goes to
            // 10 and sets prod to the debug_warp_getE bind.
            Assert.Equal(expected, App.floor);
            Assert.Equal(expected, Saved("floor"));
            Assert.False(App.isGameOverAnim);
            Assert.Equal(App.EnemyMAXHP, App.enemyHP);
            // This is false in all three rows: in rows 1 and 2 the floor does not change, and row
            // 3 warps.
            Assert.Equal(expected != floor && warpAt == null, App.isNegativeFeedBack);
            if (warpAt != null)
            {
                Assert.Equal(double.Parse(Server.GetBind("debug_warp_getE")), App.prod);
            }
        }
    }
}
