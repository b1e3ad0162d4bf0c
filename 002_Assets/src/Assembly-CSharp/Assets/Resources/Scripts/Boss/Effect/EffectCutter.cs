/*
 * Destroys the cutter effect object when AnimEnd is called.
 */
using UnityEngine;

public class EffectCutter : MonoBehaviour {

  private void AnimEnd()
  {
    Destroy(this.gameObject);
  }
}
