/*
 * Swaps the background sprite whenever backgroundID changes. It loads Image/UI/Stage plus a
 * two-digit ID from Resources, so 4 loads Stage04.
 */
using UnityEngine;

public class StageBGChanger : MonoBehaviour {
    private SpriteRenderer sr;
    private int stage;
    void Start () {
        stage = VelriNex.App.backgroundID;
        sr = GetComponent<SpriteRenderer>();
        UpdateStageBGChanger();
    }

    void Update () {
        if(stage == VelriNex.App.backgroundID)return;
        stage = VelriNex.App.backgroundID;
        UpdateStageBGChanger();
    }

    private void UpdateStageBGChanger(){
        sr.sprite = Resources.Load<Sprite>(string.Format("Image/UI/Stage{0:D2}",VelriNex.App.backgroundID));
    }
}
