/*
 * Plays the animator state effect_ plus the attack ID when the shared effect flag turns on (ID 3
 * plays effect_3), and plays Stop when the flag turns off.
 */
using UnityEngine;

public class SpecialAnimation : MonoBehaviour {
    private bool isAnim;
    private Animator animator;
    void Start () {
        animator = GetComponent<Animator>();
        isAnim = VelriNex.App.isEffectAnim;
        // Start plays Stop and caches the flag, so a flag already on at Start plays nothing until
        // it changes.
        animator.Play("Stop");
    }
    void Update () {
        if(isAnim == VelriNex.App.isEffectAnim)return;
        isAnim = VelriNex.App.isEffectAnim;
        UpdateAnim();
    }

    private void UpdateAnim(){
        if(isAnim){
            animator.Play("effect_"+VelriNex.App.spAttackID);
        }else{
            animator.Play("Stop");
        }
    }
}
