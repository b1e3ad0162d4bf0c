/*
 * Caps live effects with a shared count, destroying new ones once it exceeds ten, and destroys
 * each on AnimEnd.
 */
using UnityEngine;

public class EffectTishibuki : MonoBehaviour {

  static int tishibukiCnt = 0;
  bool counted = false;
  
	// Use this for initialization
	void Start () {
    if (tishibukiCnt > 10)
    {
      Destroy(this.gameObject);
      return;
    }
    tishibukiCnt ++;
    counted = true;
	}
	
  private void AnimEnd()
  {
    tishibukiCnt --;
    // Keeps OnDestroy from decrementing again.
    counted = false;
    Destroy(this.gameObject);
  }

  void OnDestroy()
  {
    if (counted)
    {
      tishibukiCnt --;
    }
  }
}
