// Stand-in for the Unity engine: the host that plays the Unity player's part (settings, frames, scenes, input, pause, reset).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Host
    {
        public static string PersistentDataPath = NewFolder();
        /// <summary>
        /// Fixed to Japanese here, where Unity reports the device's language.
        /// </summary>
        public static SystemLanguage Language = SystemLanguage.Japanese;
        public static List<string> AssetRoots = FindAssetRoots();
        public static Dictionary<string, string> UrlMap = new Dictionary<string, string>();
        /// <summary>
        /// Every frame advances time by this fixed step, unlike Unity, where frame time is measured
        /// and varies.
        /// </summary>
        public static float FrameTime = 1f / 30f;

        public static readonly List<string> Log = new List<string>();
        public static readonly List<string> OpenedUrls = new List<string>();
        public static bool QuitRequested;

        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        public static int Frame { get; private set; }

        static string NewFolder()
        {
            string path = Path.Combine(Path.GetTempPath(), "unity-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        static List<string> FindAssetRoots()
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppDomain.CurrentDomain.BaseDirectory })
            {
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    if (Directory.Exists(Path.Combine(dir.FullName, "001_Assets")))
                    {
                        return new List<string> { Path.Combine(dir.FullName, "001_Assets"), Path.Combine(dir.FullName, "002_Assets") };
                    }
                }
            }
            return new List<string>();
        }

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        public static void LoadScene(string name)
        {
            if (Engine.inFrame)
            {
                Engine.pendingScene = name;
            }
            else
            {
                Engine.LoadNow(name);
            }
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n && !QuitRequested; i++)
            {
                Frame++;
                Engine.RunFrame();
            }
        }

        public static bool RunUntil(Func<bool> cond, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !QuitRequested && !cond(); i++)
            {
                Frame++;
                Engine.RunFrame();
            }
            return cond();
        }

        public static void RunSeconds(float s)
        {
            RunFrames((int)Math.Ceiling(s / FrameTime - 1e-3));
        }

        static void PressMouse(Vector3 screenPos)
        {
            Input.mouse = screenPos;
            Input.held = true;
            Input.downFrame = Frame + 1;
        }

        static void ReleaseMouse()
        {
            if (Input.held)
            {
                Input.held = false;
                Input.upFrame = Frame + 1;
            }
        }

        static Vector3 ScreenPointOf(GameObject o)
        {
            Vector3 world = o.transform.position;
            Camera cam = Camera.main;
            Vector3 screen = cam != null ? cam.WorldToScreenPoint(world) : new Vector3(world.x + Screen.width / 2f, world.y + Screen.height / 2f);
            return new Vector3(screen.x, screen.y, 0f);
        }

        public static void Tap(GameObject o)
        {
            PressMouse(ScreenPointOf(o));
            RunFrames(1);
            ReleaseMouse();
            RunFrames(1);
        }

        public static void Click(GameObject o)
        {
            UI.Button button = o.GetComponent<UI.Button>();
            if (button != null && button.interactable && button.enabled)
            {
                o.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
            }
            RunFrames(1);
        }

        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour mb in GameObject.all.Where(g => g.Live).SelectMany(g => g.GetComponents<MonoBehaviour>()).Where(mb => mb.awoken).ToArray())
            {
                Engine.Send(mb, "OnApplicationPause", paused, true);
            }
            if (paused)
            {
                PlayerPrefs.Save();
            }
        }

        // the device's memory warning, which its native side sends to the object named "MemoryManager"
        public static void MemoryWarning(string message)
        {
            GameObject target = GameObject.Find("MemoryManager");
            if (target != null)
            {
                target.SendMessage("DidReceiveMemoryWarning", message);
            }
        }

        public static void Later(Action a, int frames = 1)
        {
            Engine.timers.Add(new Engine.Timer { frame = Frame + Math.Max(1, frames), at = double.MinValue, run = a });
        }

        public static void Reset()
        {
            Engine.Clear();
            Frame = 0;
            Time.scaledTime = Time.unscaledTime = 0;
            Time.timeScale = 1f;
            Input.Reset();
            Log.Clear();
            OpenedUrls.Clear();
            QuitRequested = false;
            Application.loadedLevelName = null;
            PlayerPrefs.ResetCache();
            AndroidJavaObject.Calls.Clear();
        }
    }
}
