/*
 * Boots the game for the tests and gives helpers to find and tap objects by their path. One local
 * server is started lazily and shared by the whole run, while every Start resets the host and
 * gives it a new data folder. Play.Server must be read before a boot, because that read is what
 * points Server.APP_ROOT and Host's URL map at the local server; ToGame does it itself, and tests
 * that call Start directly read Play.Server first. The assembly attribute turns off parallel runs,
 * since all tests drive the same static host and game singletons.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using GameServer;
using UnityEngine;
using VelriNex;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    // Boots the game as the example does: one server stand-in for the run, a fresh data folder and host per boot.
    public static class Play
    {
        /// <summary>
        /// Created on first access and disposed when the AppDomain unloads.
        /// </summary>
        static LocalServer server;

        public static LocalServer Server
        {
            get
            {
                // Only the first access starts the server and copies its URL map into Host; later
                // accesses skip this block.
                if (server == null)
                {
                    server = new LocalServer();
                    server.Start(Path.Combine(Program.FindRepo(), "ServerData"));
                    AppDomain.CurrentDomain.DomainUnload += (sender, e) => server.Dispose();
                    foreach (var pair in server.UrlMap())
                    {
                        Host.UrlMap[pair.Key] = pair.Value;
                    }
                }
                // Set on every access, so a test that pointed APP_ROOT elsewhere gets the shared
                // server back as soon as it reads Server again.
                VelriNex.Server.APP_ROOT = server.Root;
                return server;
            }
        }

        // A fresh device: new data folder, nothing saved, the "Start" scene loaded. `bind` edits the server's
        // settings as they arrive, before the managers read them.
        public static void Start(string dataPath = null, Action<Dictionary<string, string>> bind = null)
        {
            Host.Reset();
            // When no path is given, a GUID-named temp folder is used, so each boot starts with
            // nothing saved.
            Host.PersistentDataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Host.PersistentDataPath);
            Scenes.Register();
            // Cleared so the wait below only sees settings fetched by this boot, not ones left
            // over from an earlier boot.
            VelriNex.Server.bind = null;
            Host.LoadScene(Scenes.Start);
            // If the settings do not arrive within the limit, the bind callback is skipped without
            // any error.
            if (bind != null && Host.RunUntil(() => VelriNex.Server.bind != null, 300))
            {
                bind(VelriNex.Server.bind);
            }
        }

        // Start, title, one tap, the game scene with the saved game loaded.
        public static void ToGame(bool tutorialDone = true, string dataPath = null, Action<Dictionary<string, string>> bind = null)
        {
            var unused = Server;
            Start(dataPath, bind);
            TitleView title = Program.ToTitle();
            // A null title short-circuits, so Program.ToGame is never called with null.
            if (title == null || !Program.ToGame(title))
            {
                // The message carries the last 20 log lines at most; Math.Max keeps Skip at 0 when
                // the log is shorter than that.
                throw new InvalidOperationException("the game scene was not reached: " + string.Join("\n", Host.Log.Skip(Math.Max(0, Host.Log.Count - 20))));
            }
            if (tutorialDone)
            {
                // Marks every tutorial step as done both in memory and in the save, so later boots
                // on the same folder see it too.
                for (int i = 0; i < App.isTutorial.Length; i++)
                {
                    App.isTutorial[i] = true;
                    User.SetData<bool>("isTutorial_" + i, true);
                }
            }
            Host.RunFrames(2);
        }

        public static GameObject Find(string path)
        {
            GameObject go = GameObject.Find(path);
            if (go == null)
            {
                throw new InvalidOperationException("no object " + path);
            }
            return go;
        }

        public static void Tap(string path)
        {
            Host.Tap(Find(path));
        }

        public static int Chips()
        {
            // The local server's chip balance for this device id, which tests compare against what
            // the game should have paid.
            return Server.GetChip(SystemInfo.deviceUniqueIdentifier);
        }
    }
}
