/*
 * Advances the home battle each frame once the game is initialised and not finished. It counts
 * down the SP and boost timers and ends the effect and stage-start animations after fixed times.
 * In HomeScene it applies the characters' summed speeds as damage per second and the enemy attack
 * to friendHP. A win raises the next-stage popup once, and a friendHP of 0 raises the game-over
 * popup.
 */
using UnityEngine;
using VelriNex;

//ホーム画面のバトルの時間経過: クールダウン、キャラの毎秒ダメージ、敵の攻撃、勝敗のポップアップ
public class BattleController : MonoBehaviour {
    const float effectTime = 1.5f;
    const float stageStartTime = 1f;
    float effectTimer;
    float stageStartTimer;

    void Start () {
        SoundManager.instance.Play("bgm/STAGE_1.mp3", true);
    }

    void Update () {
        if(!App.isInit || App.isFinish) return;
        float dt = Time.deltaTime;
        App.spAttackTimer = CountDown("spAttackTimer", App.spAttackTimer, dt);
        App.boostTimer = CountDown("boostTimer", App.boostTimer, dt);
        // The timer goes back to 0 whenever the flag is off, so each effect ends 1.5 s after the
        // flag was first seen on.
        effectTimer = App.isEffectAnim ? effectTimer + dt : 0f;
        if(effectTimer >= effectTime) App.isEffectAnim = false;
        stageStartTimer = App.isStageStartAnim ? stageStartTimer + dt : 0f;
        if(stageStartTimer >= stageStartTime) App.isStageStartAnim = false;

        if(App.sceneName != "HomeScene") return;
        if(!App.isClearAnim && !App.isGameOverAnim && !App.isStageStartAnim && App.isTouchAble){
            double dps = 0;
            foreach(double speed in App.charaSpeed) dps += speed;
            // For example, speeds of 2 and 3 at a dt of 0.02 deal 0.1 damage, and AddDamage's
            // result becomes isClearAnim.
            App.isClearAnim = dps > 0 && App.AddDamage(-dps * dt, false);
            if(!App.isClearAnim && TutorialController.instance.TouchProd()){
                App.friendHP = System.Math.Max(0, App.friendHP - App.enemyAttack * dt);
                User.SetData<double>("friendHP", App.friendHP);
                if(App.friendHP <= 0){
                    App.isGameOverAnim = true;
                    App.loseCnt++;
                    User.SetData<int>("loseCnt", App.loseCnt);
                    Util.CreatePopup("Prefab/Popup/GameOverPopup", "GameOverPopup");
                }
            }
        }
        if(App.isClearAnim && !App.isNextStageAnim){
            App.isNextStageAnim = true;
            App.sharePath = "win_boss01";
            Util.CreatePopup("Prefab/Popup/NextStagePopup", "NextStagePopup");
        }
    }

    static float CountDown(string key, float timer, float dt){
        // A timer already at 0 is neither changed nor saved again.
        if(timer <= 0) return timer;
        timer = System.Math.Max(0f, timer - dt);
        User.SetData<float>(key, timer);
        return timer;
    }
}
