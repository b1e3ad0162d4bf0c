using System;
using System.IO;
using GameServer;
using UnityEngine;
using VelriNex;

namespace Example
{
    // Plays Unity's part: starts the game server stand-in, loads "Start", taps the title once and runs the game
    // until its scene is up. Usage: Example.exe [persistentDataPath]
    public static class Program
    {
        public const float MaxSeconds = 20f;

        public static int Main(string[] args)
        {
            string repo = FindRepo();
            if (repo == null)
            {
                Console.WriteLine("failed: no folder holding 001_Assets above " + Directory.GetCurrentDirectory());
                Environment.Exit(1);
            }
            int code;
            using (var server = new LocalServer())
            {
                server.Start(Path.Combine(repo, "ServerData"));
                Server.APP_ROOT = server.Root;
                foreach (var pair in server.UrlMap())
                {
                    Host.UrlMap[pair.Key] = pair.Value;
                }
                if (args.Length > 0)
                {
                    Host.PersistentDataPath = Path.GetFullPath(args[0]);
                    Directory.CreateDirectory(Host.PersistentDataPath);
                }
                code = Run();
            }
            Console.Out.Flush();
            Environment.Exit(code);
            return code;
        }

        static int Run()
        {
            Scenes.Register();
            Host.LoadScene(Scenes.Start);
            TitleView title = ToTitle();
            if (title == null)
            {
                return Fail("the title did not get ready within " + MaxSeconds + " s (scene " + Application.loadedLevelName + ")");
            }
            bool game = ToGame(title);
            if (game)
            {
                // one second of play, so that the scene's scripts have started
                Host.RunSeconds(1f);
            }
            Console.WriteLine("state: scene={0} floor={1} stage={2} enemyHP={3} prod={4} chips={5}",
                Application.loadedLevelName, App.floor, App.stage, App.enemyHP, App.prod, User.chip);
            if (!game)
            {
                return Fail(Application.loadedLevelName != Scenes.Game
                    ? "the tap on the title did not load the game scene"
                    : "App.isInit not set within " + MaxSeconds + " s of the game scene");
            }
            return 0;
        }

        // Runs until the title shows its tap prompt: TitleView hides it, TitleController shows it again once the
        // managers are up. Null when that does not happen within MaxSeconds.
        public static TitleView ToTitle()
        {
            TitleView view = null;
            bool hidden = false;
            bool ready = Host.RunUntil(() =>
            {
                GameObject go = Application.loadedLevelName == Scenes.Title ? GameObject.Find(Scenes.Title) : null;
                view = go == null ? null : go.GetComponent<TitleView>();
                hidden = hidden || (view != null && !view.uiImage_Tap.enabled);
                return hidden && view.uiImage_Tap.enabled;
            }, Frames());
            return ready ? view : null;
        }

        // Taps the title as a player would and runs until the game scene is loaded and the saved game is in App.
        public static bool ToGame(TitleView title)
        {
            Host.Tap(title.gameObject);
            return Host.RunUntil(() => Application.loadedLevelName == Scenes.Game && App.isInit, Frames());
        }

        public static string FindRepo()
        {
            return Host.AssetRoots.Count > 0 ? Path.GetDirectoryName(Host.AssetRoots[0]) : null;
        }

        static int Frames()
        {
            return (int)(MaxSeconds / Host.FrameTime);
        }

        static int Fail(string why)
        {
            Console.WriteLine("failed: " + why);
            return 1;
        }
    }
}
