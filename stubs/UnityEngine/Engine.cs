// Stand-in for the Unity engine: the player loop (script messages, coroutines, Invoke, destroys, scene loads).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    internal static class Engine
    {
        internal sealed class Timer
        {
            public int frame;
            public double at;
            public Action run;
        }

        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Timer> timers = new List<Timer>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static string pendingScene;
        internal static bool inFrame;

        static readonly Dictionary<Tuple<Type, string>, List<MethodInfo>> methods = new Dictionary<Tuple<Type, string>, List<MethodInfo>>();
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static MethodInfo Find(Type type, string name, object value, bool hasValue)
        {
            var key = Tuple.Create(type, name);
            List<MethodInfo> found;
            if (!methods.TryGetValue(key, out found))
            {
                methods[key] = found = new List<MethodInfo>();
                for (Type t = type; t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    found.AddRange(Array.FindAll(t.GetMethods(Declared), m => m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters));
                }
            }
            MethodInfo one = !hasValue ? null : found.Find(m =>
            {
                ParameterInfo[] p = m.GetParameters();
                return p.Length == 1 && (value == null ? !p[0].ParameterType.IsValueType : p[0].ParameterType.IsInstanceOfType(value));
            });
            return one ?? found.Find(m => m.GetParameters().Length == 0);
        }

        internal static void Guard(Action a)
        {
            try
            {
                a();
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static object Call(MonoBehaviour target, string name)
        {
            MethodInfo m = Find(target.GetType(), name, null, false);
            object result = null;
            if (m != null)
            {
                Guard(() => result = m.Invoke(target, null));
            }
            return result;
        }

        internal static bool Send(MonoBehaviour target, string name, object value, bool hasValue)
        {
            MethodInfo m = Find(target.GetType(), name, value, hasValue);
            if (m != null)
            {
                Guard(() => m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { value }));
            }
            return m != null;
        }

        internal static void FillSerialized(Component c)
        {
            for (Type t = c.GetType(); t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.GetValue(c) != null)
                    {
                        continue;
                    }
                    Type type = f.FieldType;
                    if (type == typeof(string))
                    {
                        f.SetValue(c, string.Empty);
                    }
                    else if (type.IsArray && type.GetArrayRank() == 1)
                    {
                        f.SetValue(c, Array.CreateInstance(type.GetElementType(), 0));
                    }
                    else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        f.SetValue(c, Activator.CreateInstance(type));
                    }
                }
            }
        }

        static IEnumerable<MonoBehaviour> Scripts(GameObject g)
        {
            foreach (Component c in g.components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb != null && !mb.destroyed)
                {
                    yield return mb;
                }
            }
        }

        internal static void Wake(MonoBehaviour mb)
        {
            mb.awoken = true;
            Call(mb, "Awake");
            if (mb.enabled && !mb.destroyed && mb.go.Live)
            {
                Call(mb, "OnEnable");
            }
        }

        internal static void Enable(GameObject g)
        {
            foreach (MonoBehaviour mb in Scripts(g))
            {
                if (!mb.awoken)
                {
                    Wake(mb);
                }
                else if (mb.enabled)
                {
                    Call(mb, "OnEnable");
                }
            }
        }

        static void Disable(GameObject g)
        {
            foreach (MonoBehaviour mb in Scripts(g))
            {
                if (mb.awoken && mb.enabled)
                {
                    Call(mb, "OnDisable");
                }
                StopCoroutines(mb);
            }
        }

        internal static void LiveChanged(GameObject g, bool was)
        {
            if (g.Live == was)
            {
                return;
            }
            Transform[] children = g.transform.children.ToArray();
            if (was)
            {
                Disable(g);
            }
            else
            {
                Enable(g);
            }
            foreach (Transform child in children)
            {
                if (child.gameObject.activeSelf)
                {
                    LiveChanged(child.gameObject, was);
                }
            }
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            coroutines.ForEach(c => c.done |= ReferenceEquals(c.owner, mb));
        }

        internal static void Step(Coroutine c)
        {
            bool more = false;
            Guard(() => more = c.routine.MoveNext());
            c.done |= !more;
            if (c.done)
            {
                return;
            }
            c.wait = c.routine.Current;
            c.frame = Host.Frame;
            c.waited = false;
            var seconds = c.wait as WaitForSeconds;
            if (seconds != null)
            {
                c.until = Time.scaledTime + seconds.seconds;
            }
            var nested = c.wait as IEnumerator;
            if (nested != null)
            {
                c.wait = c.owner.StartCoroutine(nested);
            }
        }

        static bool Ready(Coroutine c)
        {
            if (c.wait is Coroutine)
            {
                return ((Coroutine)c.wait).done;
            }
            if (Host.Frame <= c.frame)
            {
                return false;
            }
            var www = c.wait as WWW;
            // A pending WWW makes the frame after the request block for up to ten seconds of real
            // time until it finishes, whereas Unity never blocks the main thread and only resumes
            // the coroutine on a later frame once the download is done.
            if (www != null && !www.isDone && !c.waited)
            {
                c.waited = true;
                var clock = Stopwatch.StartNew();
                while (!www.isDone && clock.ElapsedMilliseconds < 10000)
                {
                    Thread.Sleep(1);
                }
            }
            // Any yielded value other than a coroutine, a WWW or WaitForSeconds, WaitForEndOfFrame
            // included, resumes on the next frame; Unity resumes WaitForEndOfFrame at the end of
            // the same frame.
            return www != null ? www.isDone : !(c.wait is WaitForSeconds) || Time.scaledTime + 1e-5 >= c.until;
        }

        static void Resume(Coroutine c)
        {
            c.done |= c.owner.destroyed || !c.owner.go.Live;
            if (!c.done && Ready(c))
            {
                Step(c);
            }
        }

        static bool Runs(MonoBehaviour mb)
        {
            return mb.enabled && !mb.destroyed && !mb.doomed && mb.go.Live && !mb.go.Doomed;
        }

        // while a WWW is in flight a frame lasts up to one frame time of real time, as on a device
        internal static void RunFrame()
        {
            var clock = Stopwatch.StartNew();
            inFrame = true;
            try
            {
                Time.unscaledTime += Host.FrameTime;
                Time.scaledTime += Host.FrameTime * Time.timeScale;
                for (bool any = true; any;)
                {
                    any = false;
                    foreach (MonoBehaviour mb in behaviours.FindAll(b => !b.started && b.awoken))
                    {
                        if (Runs(mb))
                        {
                            mb.started = any = true;
                            var routine = Call(mb, "Start") as IEnumerator;
                            if (routine != null)
                            {
                                mb.StartCoroutine(routine);
                            }
                        }
                    }
                }
                // Only Update and LateUpdate are sent each frame; unlike Unity's player loop there
                // is no FixedUpdate, OnGUI or any physics or rendering callback.
                Message("Update");
                Array.ForEach(coroutines.ToArray(), Resume);
                for (bool any = true; any;)
                {
                    List<Coroutine> waiting = coroutines.FindAll(c => !c.done && c.wait is Coroutine && ((Coroutine)c.wait).done);
                    waiting.ForEach(Resume);
                    any = waiting.Count > 0;
                }
                coroutines.RemoveAll(c => c.done);
                foreach (Timer t in timers.FindAll(t => Host.Frame >= t.frame && Time.scaledTime + 1e-5 >= t.at))
                {
                    timers.Remove(t);
                    Guard(t.run);
                }
                Message("LateUpdate");
                Destroys();
                if (pendingScene != null)
                {
                    string scene = pendingScene;
                    pendingScene = null;
                    LoadNow(scene);
                }
            }
            finally
            {
                inFrame = false;
            }
            // With no WWW in flight a frame returns at once, so game time (FrameTime per frame)
            // runs ahead of wall-clock time, unlike a device where each frame takes real time.
            while (WWW.inFlight > 0 && clock.Elapsed.TotalSeconds < Host.FrameTime)
            {
                Thread.Sleep(1);
            }
        }

        static void Message(string name)
        {
            foreach (MonoBehaviour mb in behaviours.FindAll(b => b.started))
            {
                if (Runs(mb))
                {
                    Call(mb, name);
                }
            }
        }

        static void Destroys()
        {
            while (destroyQueue.Count > 0)
            {
                Object[] batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                Array.ForEach(batch, DestroyNow);
            }
            GameObject.all.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        static void DestroyNow(Object o)
        {
            var g = o as GameObject;
            var c = o as Component;
            // Destroying a Transform is silently ignored here, while Unity refuses it with an
            // error in the console.
            if (o.destroyed || c is Transform)
            {
                o.doomed = false;
            }
            else if (g != null)
            {
                var tree = new List<GameObject>(g.transform.Tree());
                if (!g.IsAsset)
                {
                    tree.FindAll(node => node.Live).ForEach(Disable);
                    tree.SelectMany(Scripts).Where(mb => mb.awoken).ToList().ForEach(mb => Call(mb, "OnDestroy"));
                }
                g.transform.Attach(null);
                tree.ForEach(Kill);
            }
            else if (c != null)
            {
                var mb = c as MonoBehaviour;
                if (mb != null && mb.awoken && !c.go.IsAsset)
                {
                    if (mb.enabled && c.go.Live)
                    {
                        Call(mb, "OnDisable");
                    }
                    StopCoroutines(mb);
                    Call(mb, "OnDestroy");
                }
                c.go.components.Remove(c);
                c.destroyed = true;
            }
            else
            {
                o.destroyed = true;
            }
        }

        static void Kill(GameObject g)
        {
            g.destroyed = true;
            g.components.ForEach(part => part.destroyed = true);
        }

        static void DestroyRoots(Predicate<GameObject> which)
        {
            foreach (GameObject g in GameObject.all.ToArray())
            {
                if (!g.destroyed && ReferenceEquals(g.transform.parent, null) && !g.IsAsset && which(g))
                {
                    DestroyNow(g);
                }
            }
        }

        internal static void LoadNow(string name)
        {
            Action build;
            if (!Host.scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            DestroyRoots(g => !g.keepOnLoad);
            Destroys();
            Application.loadedLevelName = name;
            Guard(build);
        }

        internal static void Clear()
        {
            DestroyRoots(g => true);
            GameObject.all.FindAll(g => !g.IsAsset).ForEach(Kill);
            destroyQueue.Clear();
            Destroys();
            coroutines.Clear();
            timers.Clear();
            pendingScene = null;
        }
    }
}
