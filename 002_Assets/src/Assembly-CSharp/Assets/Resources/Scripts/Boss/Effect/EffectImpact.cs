/*
 * Destroys the impact effect object when AnimEnd is called.
 */
using UnityEngine;

public class EffectImpact : MonoBehaviour {

  private void AnimEnd()
  {
    Destroy(this.gameObject);
  }
}
