// Stand-in for the Unity engine: UnityEngine.UI (Text, Image, Button, Slider), plain state holders.
namespace UnityEngine.UI
{
    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    public abstract class Graphic : MonoBehaviour
    {
        Color graphicColor = Color.white;

        public Color color
        {
            get { return graphicColor; }
            set { graphicColor = value; }
        }
    }

    public class Text : Graphic
    {
        string content = string.Empty;

        public Text()
        {
            fontSize = 14;
        }

        public string text
        {
            get { return content; }
            set { content = value ?? string.Empty; }
        }

        public int fontSize { get; set; }
    }

    public class Image : Graphic
    {
        float fill = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get { return fill; }
            set { fill = System.Math.Max(0f, System.Math.Min(1f, value)); }
        }
    }

    public class Selectable : MonoBehaviour
    {
        public Selectable()
        {
            interactable = true;
        }

        public bool interactable { get; set; }
    }

    public class Button : Selectable
    {
    }

    public class Slider : Selectable
    {
        float current;

        /// <summary>
        /// This stub clamps to the fixed range 0 to 1, while Unity clamps to the slider's minValue
        /// and maxValue, which default to 0 and 1.
        /// </summary>
        public float value
        {
            get { return current; }
            set { current = System.Math.Max(0f, System.Math.Min(1f, value)); }
        }
    }
}
