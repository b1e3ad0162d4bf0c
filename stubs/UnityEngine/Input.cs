// Stand-in for the Unity engine: Time (fixed host step) and Input (mouse and one touch, fed by the host).
namespace UnityEngine
{
    public static class Time
    {
        internal static double scaledTime;
        internal static double unscaledTime;

        public static float timeScale { get; set; } = 1f;

        public static float deltaTime
        {
            get { return Host.FrameTime * timeScale; }
        }

        public static float realtimeSinceStartup
        {
            get { return (float)unscaledTime; }
        }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static Vector3 mouse;
        internal static bool held;
        internal static int downFrame = -1;
        internal static int upFrame = -1;

        public static Vector3 mousePosition
        {
            get { return mouse; }
        }

        public static bool GetMouseButtonDown(int button)
        {
            // Only button 0 ever reports presses here, where Unity also tracks the right and
            // middle buttons.
            return button == 0 && downFrame == Host.Frame;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && upFrame == Host.Frame;
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && held && Host.Frame >= downFrame;
        }

        /// <summary>
        /// The host's mouse doubles as one touch here, never in the Moved phase; in Unity mouse
        /// input does not produce touches.
        /// </summary>
        public static Touch[] touches
        {
            get
            {
                TouchPhase phase;
                if (downFrame == Host.Frame)
                {
                    phase = TouchPhase.Began;
                }
                else if (upFrame == Host.Frame)
                {
                    phase = TouchPhase.Ended;
                }
                else if (held)
                {
                    phase = TouchPhase.Stationary;
                }
                else
                {
                    return new Touch[0];
                }
                return new[] { new Touch { position = mouse, phase = phase } };
            }
        }

        public static int touchCount
        {
            get { return touches.Length; }
        }

        internal static void Reset()
        {
            mouse = Vector3.zero;
            held = false;
            downFrame = upFrame = -1;
        }
    }
}
