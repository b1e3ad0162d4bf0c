/*
 * Hides the title screen's tap prompt at start; Init shows it again.
 */
using UnityEngine;
using UnityEngine.UI;
using VelriNex;


public class TitleView : MonoBehaviour
{
    TitleController titleController;
    TitleModel titleModel;

    public Image uiImage_Tap;
    // Use this for initialization
    void Start()
    {
        titleController = GetComponent<TitleController>();
        titleModel = GetComponent<TitleModel>();
        uiImage_Tap.enabled = false;

    }
    /// <summary>
    /// Init after Start leaves the prompt visible, but if it runs before Start, Start hides it
    /// again.
    /// </summary>
    public void Init()
    {
        uiImage_Tap.enabled = true;
    }
}
