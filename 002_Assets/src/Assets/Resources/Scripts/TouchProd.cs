/*
 * Calls UpdateTouchProd when the shared touchID changes, but only while no finish, clear,
 * game-over, coin, next-stage, retry or loading state is set. During those states the old ID stays
 * cached, so a change is handled once they end.
 */
using UnityEngine;

public class TouchProd : MonoBehaviour {
    private int touchID;
    void Start () {
        touchID = VelriNex.App.touchID;
        UpdateTouchProd();
    }

    void Update () {
        if(VelriNex.App.isFinish)return;
        if(VelriNex.App.isClearAnim)return;
        if(VelriNex.App.isGameOverAnim)return;
        if(VelriNex.App.isCoinGetAnim)return;
        if(VelriNex.App.isNextStageAnim)return;
        if(VelriNex.App.isRetryStageAnim)return;
        if(VelriNex.App.isLoadingAnim)return;
        if(touchID == VelriNex.App.touchID)return;
        touchID = VelriNex.App.touchID;
        UpdateTouchProd();
    }

    private void UpdateTouchProd(){
    }
}
