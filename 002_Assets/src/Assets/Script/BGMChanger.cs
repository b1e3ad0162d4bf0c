using UnityEngine;
using UnityEngine.UI;
public class BGMChanger : MonoBehaviour
{
    Slider uislider;

    // Use this for initialization
    void Init()
    {
        if (uislider != null)
        {
            return;
        }
        uislider = GetComponent<Slider>();
        uislider.value = SoundManager.instance.volume.BGM;
    }

    // Update is called once per frame
    void Update()
    {
        // Runs every frame, but only the first call loads the stored BGM volume into the slider.
        Init();
        SoundManager.instance.volume.BGM = uislider.value;
    }
}
