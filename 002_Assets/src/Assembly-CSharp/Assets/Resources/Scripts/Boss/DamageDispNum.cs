/*
 * Floats a damage number upward with per-frame decaying speed and fades it out over two seconds,
 * with a shared counter allowing at most 30 alive at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class DamageDispNum : MonoBehaviour {

  Text uitext;
  float lifetimer;
  float vy,ay;
  static int dispcnt = 0;

	// Use this for initialization
	void Start () {
    dispcnt++;
    if (dispcnt > 30)
    {
      // An instance over the cap undoes its own increment, and because lifetimer is still zero,
      // OnDestroy skips a second decrement.
      dispcnt--;
      enabled = false;
      Destroy(this.gameObject);
      return;
    }
    
    vy = 500.0f;
    ay = 0.90f;
    lifetimer = 2.0f;
    uitext = GetComponent<Text> ();
    var color = uitext.color;
	}
	
	// Update is called once per frame
	void Update () {
    lifetimer -= Time.deltaTime;
    if( lifetimer < 0 )
    {
      dispcnt--;
      Destroy(this.gameObject);
      return;
    }
    
    Vector3 pos = this.transform.position;
    vy *= ay;
    this.transform.position = new Vector3( pos.x, pos.y + Time.deltaTime * vy , pos.z );
    uitext.color = new Color( uitext.color.r, uitext.color.g, uitext.color.b , lifetimer / 2.0f );
	}
  
  void OnDestroy () {
    if( lifetimer > 0 )
    {
      dispcnt--;
    }
  }
  
}
