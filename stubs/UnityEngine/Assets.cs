// Stand-in for the Unity engine: the asset types TextAsset, Texture2D, Sprite and AudioClip (plain data holders).
namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; internal set; } = string.Empty;
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; private set; }
        public int height { get; private set; }

        /// <summary>
        /// Only checks for null. No pixels are decoded and the size stays as constructed, unlike
        /// Unity, which resizes to the image.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            return data != null;
        }
    }

    public class Sprite : Object
    {
        Rect rect;
        Vector2 pivot;
        float pixelsPerUnit;

        public Bounds bounds
        {
            get { return new Bounds(new Vector3((0.5f - pivot.x) * rect.width / pixelsPerUnit, (0.5f - pivot.y) * rect.height / pixelsPerUnit, 0f)); }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture.name };
        }
    }

    public class AudioClip : Object
    {
    }
}
