// Stand-in for the Unity engine: Renderer, SpriteRenderer, TextMesh, Animator and AudioSource (plain state holders).
namespace UnityEngine
{
    public class Renderer : Component
    {
        public Renderer()
        {
            enabled = true;
        }

        public bool enabled { get; set; }
        public int sortingOrder { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public SpriteRenderer()
        {
            color = Color.white;
        }

        public Sprite sprite { get; set; }
        public Color color { get; set; }
    }

    public class TextMesh : Component
    {
        public TextMesh()
        {
            text = string.Empty;
            color = Color.white;
        }

        public string text { get; set; }
        public Color color { get; set; }
    }

    public class Animator : Behaviour
    {
        public Animator()
        {
            speed = 1f;
        }

        public float speed { get; set; }
        public string currentStateName { get; private set; }

        public void Play(string stateName)
        {
            currentStateName = stateName;
        }
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        float startedAt;

        public AudioSource()
        {
            volume = 1f;
        }

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float volume { get; set; }

        public bool isPlaying
        {
            get
            {
                if (playing && !loop)
                {
                    float length = clip == null ? 0f : clip.length;
                    float elapsed = Time.realtimeSinceStartup - startedAt;
                    playing = elapsed >= 0f && elapsed < (length > 0f ? length : 1f);
                }
                return playing;
            }
        }

        public void Play()
        {
            playing = clip != null;
            startedAt = Time.realtimeSinceStartup;
        }

        public void Stop()
        {
            playing = false;
        }
    }
}
