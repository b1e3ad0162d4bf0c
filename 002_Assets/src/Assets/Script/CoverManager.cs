/*
 * Keeps one sprite cover alive across scene loads, draws it above other sprites and pins it just
 * past the main camera every frame.
 */
using UnityEngine;

public class CoverManager : MonoBehaviour
{
    public static CoverManager instance = null;

    public GameObject cam;

    public SpriteRenderer sr;

    // Use this for initialization
    void Start()
    {
        // Any later copy destroys itself, so the first instance stays.
        if (instance != null)
        {
            Destroy(this.gameObject);
            return;
        }
        instance = this;
        sr = GetComponent<SpriteRenderer>();
        sr.enabled = true;
        sr.sortingOrder = 9999;
        DontDestroyOnLoad(this.gameObject);
    }

    // Update is called once per frame
    void LateUpdate()
    {
        if (cam == null)
        {
            cam = GameObject.FindGameObjectWithTag("MainCamera");
        }
        if (cam != null)
        {
            // A camera at z -10 puts the cover at -9.5.
            transform.position = cam.transform.position + new Vector3(0f, 0f, 0.5f);
        }
    }
}
