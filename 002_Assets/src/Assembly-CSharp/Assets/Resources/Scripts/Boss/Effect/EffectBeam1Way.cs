/*
 * Destroys its own game object when AnimEnd is called.
 */
using UnityEngine;

public class EffectBeam1Way : MonoBehaviour {

  void AnimEnd()
  {
    Destroy(this.gameObject);
  }
}
