// Stand-in for the Unity engine: SpriteRenderer, TextMesh, Animator and AudioSource (plain state holders).
namespace UnityEngine
{
    public class SpriteRenderer : Component
    {
        public bool enabled { get; set; } = true;
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public int sortingOrder { get; set; }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = string.Empty;
    }

    public class Animator : Behaviour
    {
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

        /// <summary>
        /// A clip that does not loop counts as playing for one second here, whatever its length,
        /// while Unity tracks the clip's real playback.
        /// </summary>
        public bool isPlaying
        {
            get
            {
                if (playing && !loop)
                {
                    playing = Time.realtimeSinceStartup - startedAt < 1f;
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
