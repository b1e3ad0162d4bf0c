/*
 * Copies the saved game between App's static fields and User's keyed save data. UserToApp reads
 * each key into its field by ref, and AppToUser writes the same keys back with their types. Array
 * entries are keyed as name_index, e.g. charaNum_3. Both loops run over App's current array
 * lengths, so the arrays must already have their size before either call.
 */
using VelriNex;

// App の保存する値と User のセーブデータの間のコピー
public class UserDataManager
{
    public static UserDataManager instance = new UserDataManager();

    public void UserToApp()
    {
        User.GetData("stage", ref App.stage);
        User.GetData("floor", ref App.floor);
        User.GetData("stopFloor", ref App.stopFloor);
        User.GetData("loopcnt", ref App.loopcnt);
        User.GetData("prod", ref App.prod);
        User.GetData("ruikeiProd", ref App.ruikeiProd);
        User.GetData("highProd", ref App.highProd);
        User.GetData("ruikeiDamage", ref App.ruikeiDamage);
        User.GetData("touchRuikeiDamage", ref App.touchRuikeiDamage);
        User.GetData("highDamage", ref App.highDamage);
        // After login, InitGame replaces the touchPower read here by recomputing it from
        // charaNum[0] before saving.
        User.GetData("touchPower", ref App.touchPower);
        User.GetData("friendHP", ref App.friendHP);
        User.GetData("spAttackTimer", ref App.spAttackTimer);
        User.GetData("boostTimer", ref App.boostTimer);
        User.GetData("tapCnt", ref App.tapCnt);
        User.GetData("charaClassNum", ref App.charaClassNum);
        User.GetData("enemyEncountCnt", ref App.enemyEncountCnt);
        User.GetData("winCnt", ref App.winCnt);
        User.GetData("loseCnt", ref App.loseCnt);
        User.GetData("firstTimePlay", ref App.firstTimePlay);

        // charaNum and charaSpeed share one loop over charaNum's length, so charaSpeed needs at
        // least as many entries.
        for (int i = 0; i < App.charaNum.Length; i++)
        {
            User.GetData("charaNum_" + i, ref App.charaNum[i]);
            User.GetData("charaSpeed_" + i, ref App.charaSpeed[i]);
        }
        for (int i = 0; i < App.isTutorial.Length; i++)
        {
            // Tutorial flags come back from the save here, including steps 8 and 9, which
            // TutorialSPAttackEnd checks.
            User.GetData("isTutorial_" + i, ref App.isTutorial[i]);
        }
        for (int i = 0; i < App.cntLookedStory.Length; i++)
        {
            User.GetData("cntLookedStory_" + i, ref App.cntLookedStory[i]);
        }
        for (int i = 0; i < App.itemNum.Length; i++)
        {
            User.GetData("itemNum_" + i, ref App.itemNum[i]);
        }
        // Each loop stops at App's array length, so saved entries past that length are not read.
        for (int i = 0; i < App.bossCollectFlags.Length; i++)
        {
            User.GetData("bossCollectFlags_" + i, ref App.bossCollectFlags[i]);
        }
    }

    public void AppToUser()
    {
        User.SetData<int>("stage", App.stage);
        User.SetData<long>("floor", App.floor);
        User.SetData<long>("stopFloor", App.stopFloor);
        User.SetData<int>("loopcnt", App.loopcnt);
        User.SetData<double>("prod", App.prod);
        User.SetData<double>("ruikeiProd", App.ruikeiProd);
        User.SetData<double>("highProd", App.highProd);
        User.SetData<double>("ruikeiDamage", App.ruikeiDamage);
        User.SetData<double>("touchRuikeiDamage", App.touchRuikeiDamage);
        User.SetData<double>("highDamage", App.highDamage);
        User.SetData<double>("touchPower", App.touchPower);
        // BattleController also writes friendHP under this key on each frame the enemy attacks.
        User.SetData<double>("friendHP", App.friendHP);
        // BattleController's CountDown also saves both timers under these same keys on every frame
        // they run.
        User.SetData<float>("spAttackTimer", App.spAttackTimer);
        User.SetData<float>("boostTimer", App.boostTimer);
        User.SetData<int>("tapCnt", App.tapCnt);
        User.SetData<int>("charaClassNum", App.charaClassNum);
        User.SetData<int>("enemyEncountCnt", App.enemyEncountCnt);
        User.SetData<int>("winCnt", App.winCnt);
        User.SetData<int>("loseCnt", App.loseCnt);
        User.SetData<string>("firstTimePlay", App.firstTimePlay);

        // Only AppToUser writes charaNum_MAX, the number of characters saved; UserToApp does not
        // read it back.
        User.SetData<int>("charaNum_MAX", App.charaNum.Length);
        for (int i = 0; i < App.charaNum.Length; i++)
        {
            User.SetData<int>("charaNum_" + i, App.charaNum[i]);
            User.SetData<double>("charaSpeed_" + i, App.charaSpeed[i]);
        }
        for (int i = 0; i < App.isTutorial.Length; i++)
        {
            User.SetData<bool>("isTutorial_" + i, App.isTutorial[i]);
        }
        for (int i = 0; i < App.cntLookedStory.Length; i++)
        {
            User.SetData<int>("cntLookedStory_" + i, App.cntLookedStory[i]);
        }
        for (int i = 0; i < App.itemNum.Length; i++)
        {
            User.SetData<int>("itemNum_" + i, App.itemNum[i]);
        }
        for (int i = 0; i < App.bossCollectFlags.Length; i++)
        {
            User.SetData<bool>("bossCollectFlags_" + i, App.bossCollectFlags[i]);
        }
    }
}
