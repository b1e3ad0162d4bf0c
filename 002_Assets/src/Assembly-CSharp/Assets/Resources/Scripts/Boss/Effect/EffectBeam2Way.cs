/*
 * Removes this effect's game object once AnimEnd is called.
 */
using UnityEngine;

public class EffectBeam2Way : MonoBehaviour {

  void AnimEnd()
  {
    Destroy(this.gameObject);
  }
}
