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

        public bool LoadImage(byte[] data)
        {
            int w, h;
            bool ok = Measure(data, out w, out h);
            width = ok ? w : 8;
            height = ok ? h : 8;
            return ok;
        }

        static bool Measure(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null)
            {
                return false;
            }
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
                h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
                return true;
            }
            bool jpeg = d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8;
            for (int i = 2; jpeg && i + 8 < d.Length && d[i] == 0xFF; i += 2 + (d[i + 2] << 8 | d[i + 3]))
            {
                byte m = d[i + 1];
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                {
                    h = d[i + 5] << 8 | d[i + 6];
                    w = d[i + 7] << 8 | d[i + 8];
                    return true;
                }
            }
            return false;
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
