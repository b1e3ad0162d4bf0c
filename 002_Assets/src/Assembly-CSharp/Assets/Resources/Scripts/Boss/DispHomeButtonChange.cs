using UnityEngine;

public class DispHomeButtonChange : MonoBehaviour {

  SpriteRenderer sr;
  public Sprite[] sprites = new Sprite [ 2 ];
  
	// Use this for initialization
	void Start () {
    sr = GetComponent<SpriteRenderer>();
	}
	
	// Update is called once per frame
	void Update () {
    // Checked every frame so the sprite follows scene changes; sprites needs two entries.
    if(VelriNex.App.sceneName=="HomeScene")
    {
      sr.sprite = sprites[1];
    }
    else
    {
      sr.sprite = sprites[0];
    }
	}
}
