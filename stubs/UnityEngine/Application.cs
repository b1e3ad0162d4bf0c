// Stand-in for the Unity engine: Application, Screen, the platform enums and the inspector attributes.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        const string BlankPng = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=";

        public static string persistentDataPath
        {
            get { return Host.PersistentDataPath; }
        }

        public static string streamingAssetsPath
        {
            get
            {
                // as on Android: a jar URL into the package, the asset tree standing for the .apk
                foreach (string root in Host.AssetRoots)
                {
                    if (Directory.Exists(Path.Combine(root, "StreamingAssets")))
                    {
                        return "jar:file://" + root + "!/StreamingAssets";
                    }
                }
                return "jar:file://" + (Host.AssetRoots.Count > 0 ? Host.AssetRoots[0] : ".") + "!/StreamingAssets";
            }
        }

        /// <summary>
        /// Always Android in this stub, where Unity reports the platform the player is actually
        /// running on.
        /// </summary>
        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.Android; }
        }

        public static NetworkReachability internetReachability
        {
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public static SystemLanguage systemLanguage
        {
            get { return Host.Language; }
        }

        public static string loadedLevelName { get; internal set; }

        public static void LoadLevel(string name)
        {
            Host.LoadScene(name);
        }

        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
            Host.OpenedUrls.Add(url);
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            PlayerPrefs.Save();
            Host.QuitRequested = true;
        }

        /// <summary>
        /// Writes the BlankPng bytes at once instead of an image of the rendered frame, which is
        /// what Unity captures.
        /// </summary>
        public static void CaptureScreenshot(string filename)
        {
            string path = Path.IsPathRooted(filename) ? filename : Path.Combine(persistentDataPath, filename);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, Convert.FromBase64String(BlankPng));
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 640 by 1136 here, while Unity reports the current screen or window
        /// size.
        /// </summary>
        public static int width
        {
            get { return 640; }
        }

        public static int height
        {
            get { return 1136; }
        }

        public static bool fullScreen { get; set; }
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public enum RuntimePlatform
    {
        Android,
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork,
    }

    public enum SystemLanguage
    {
        Japanese,
        ChineseTraditional,
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }
}
