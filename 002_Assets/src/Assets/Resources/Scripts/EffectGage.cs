/*
 * Shows the special-attack cooldown as an image fill and, once the cooldown is nearly over, makes
 * the gage tappable and flashing. Start caches the components and the current attack ID, then
 * applies the collider state and the sprite. Update polls the shared timer and ID every frame, and
 * it only toggles the collider or reloads the sprite when one of those values changes. The Image
 * and the child SpriteRenderer always get the same sprite and the same alpha.
 */
using UnityEngine;
using UnityEngine.UI;

public class EffectGage : MonoBehaviour {
    private Image sr;
    private SpriteRenderer chlidSR;
    private BoxCollider2D bc;
    private Image effect;
    private int id = 1;
    private bool isTouchAble;

    private float flashTimer;
    private int flashAnimCnt;

    
    void Start () {
        this.sr = GetComponent<Image>();
        this.chlidSR = GetComponentInChildren<SpriteRenderer>();
        this.bc = this.GetComponent<BoxCollider2D>();
        this.effect = GetComponent<Image>();
        id = VelriNex.App.spAttackID;
        flashTimer = 0;
        flashAnimCnt = 0;
        UpdateEffectGage();
        UpdateEffectGageSprite();
    }
    void Update () {
        if(isTouchAble){
            FlashAnim();
        }
        // The fill grows as the timer counts down. For example, a timer of 30 with a max of 120
        // gives 1 - 0.25 = 0.75.
        effect.fillAmount = 1f-(VelriNex.App.spAttackTimer/VelriNex.App.spAttackMax);
        // Readiness means a timer of 0.1 or less, not exactly zero. The collider is toggled only
        // on the frame this readiness flips.
        if(isTouchAble!=(VelriNex.App.spAttackTimer <= 0.1f)){
            isTouchAble = VelriNex.App.spAttackTimer <= 0.1f;
            UpdateEffectGage();
        }
        if(id != VelriNex.App.spAttackID){
            id = VelriNex.App.spAttackID;
            UpdateEffectGageSprite();
        }
    }

    private void UpdateEffectGage(){
        if(isTouchAble){
            bc.enabled = true;
        }else{
            bc.enabled = false;
        }
    }

    /// <summary>
    /// Each time more than 0.05 s has passed it steps through three states: opaque, then alpha 0.2,
    /// then a step that only resets the counter. So the gage is bright for one tick and dim for
    /// two.
    /// </summary>
    private void FlashAnim(){
        flashTimer += Time.deltaTime;
        if(flashTimer > 0.05f){
            flashTimer = 0;
            switch(flashAnimCnt){
                case 0:
                    sr.color = new Color(1f, 1f, 1f, 1f);
                    chlidSR.color = new Color(1f, 1f, 1f, 1f);
                    flashAnimCnt++;
                break;
                case 1:
                    sr.color = new Color(1f, 1f, 1f, 0.2f);
                    chlidSR.color = new Color(1f, 1f, 1f, 0.2f);
                    flashAnimCnt++;
                break;
                case 2:
                    flashAnimCnt = 0;
                break;
            }
        }
    }

    private void UpdateEffectGageSprite(){
        // D2 pads the ID to two digits, so ID 3 loads Image/UI/bt_effect03 from Resources.
        Sprite _sprite = Resources.Load<Sprite>(string.Format("Image/UI/bt_effect{0:D2}",id));
        sr.sprite = _sprite;
        chlidSR.sprite = _sprite;
    }
}
