using UnityEngine;

public class EffectTishibuki : MonoBehaviour {

  static int tishibukiCnt = 0;
  
	// Use this for initialization
	void Start () {
    if (tishibukiCnt > 10)
    {
      Destroy(this.gameObject);
      return;
    }
    tishibukiCnt ++;
	}
	
  private void AnimEnd()
  {
    tishibukiCnt --;
    Destroy(this.gameObject);
  }
}
