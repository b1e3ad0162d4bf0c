// Stand-in for the Unity engine: GameObject (components, activation, messages, Find by name, path or tag).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver,
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        readonly Transform tr;
        bool active = true;
        internal bool keepOnLoad;
        bool assetRoot;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            tag = "Untagged";
            tr = new Transform();
            tr.go = this;
            components.Add(tr);
            all.Add(this);
        }

        internal static GameObject CreateAsset(string name)
        {
            return new GameObject(name) { assetRoot = true };
        }

        public Transform transform
        {
            get { return tr; }
        }

        public string tag { get; set; }

        public bool activeSelf
        {
            get { return active; }
        }

        /// <summary>
        /// Internal here, so game code can't read it, whereas Unity's activeInHierarchy is public.
        /// </summary>
        internal bool activeInHierarchy
        {
            get { return active && (ReferenceEquals(tr.parent, null) || tr.parent.gameObject.activeInHierarchy); }
        }

        internal bool IsAsset
        {
            get { return tr.root.gameObject.assetRoot; }
        }

        internal bool Live
        {
            get { return !destroyed && activeInHierarchy && !IsAsset; }
        }

        internal bool Doomed
        {
            get { return doomed || (!ReferenceEquals(tr.parent, null) && tr.parent.gameObject.Doomed); }
        }

        public void SetActive(bool value)
        {
            bool was = Live;
            active = value;
            Engine.LiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type componentType)
        {
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.go = this;
            components.Add(c);
            Engine.FillSerialized(c);
            var mb = c as MonoBehaviour;
            if (mb != null)
            {
                Engine.behaviours.Add(mb);
                if (Live)
                {
                    Engine.Wake(mb);
                }
            }
            return c;
        }

        public T GetComponent<T>()
        {
            return GetComponents<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return components.Where(c => !c.destroyed).OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return tr.Tree().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
        }

        public void SendMessage(string methodName)
        {
            Send(methodName, null, false, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            Send(methodName, value, true, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            Send(methodName, null, false, options);
        }

        void Send(string methodName, object value, bool hasValue, SendMessageOptions options)
        {
            bool received = false;
            foreach (MonoBehaviour mb in Live ? GetComponents<MonoBehaviour>() : new MonoBehaviour[0])
            {
                received |= Engine.Send(mb, methodName, value, hasValue);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            // A leading slash gives an empty first part that no root can match, so "/Root/Child"
            // finds nothing, while Unity takes it as a path from a root object.
            string[] parts = name.Split('/');
            return all.Find(g => g.Live && g.Matches(parts));
        }

        bool Matches(string[] parts)
        {
            Transform t = tr;
            for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
            {
                if (ReferenceEquals(t, null) || t.name != parts[i])
                {
                    return false;
                }
            }
            return true;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return FindGameObjectsWithTag(tag).FirstOrDefault();
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // An unknown tag just yields an empty array, while Unity throws for a tag that is not
            // defined.
            return all.FindAll(g => g.Live && g.tag == tag).ToArray();
        }

        internal GameObject CloneTree(Transform parent, List<GameObject> tree)
        {
            var g = new GameObject(name) { tag = tag, active = active };
            g.tr.localPosition = tr.localPosition;
            g.tr.rotation = tr.rotation;
            g.tr.localScale = tr.localScale;
            g.tr.Attach(parent);
            tree.Add(g);
            foreach (Component c in components)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                // The copy is memberwise, so fields pointing at objects in the source tree still
                // point at the originals and lists and arrays are shared; Unity's Instantiate
                // remaps such references to the clones.
                var copy = (Component)c.Copy();
                copy.go = g;
                g.components.Add(copy);
                var mb = copy as MonoBehaviour;
                if (mb != null)
                {
                    mb.awoken = mb.started = false;
                    Engine.behaviours.Add(mb);
                }
            }
            foreach (Transform child in tr.children.ToArray())
            {
                child.gameObject.CloneTree(g.tr, tree);
            }
            return g;
        }
    }
}
