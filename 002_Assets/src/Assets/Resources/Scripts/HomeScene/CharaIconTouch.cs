/*
 * A touch records this object as App.uiEventTouchObj unless its Button is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharaIconTouch : MonoBehaviour {
    void OnTouch () {
        var uibutton = GetComponent<Button>();
        if(uibutton && !uibutton.enabled) return;
        VelriNex.App.uiEventTouchObj = gameObject;
    }
}
