// Stand-in for the Unity engine: Transform (position = parent's position + localPosition; rotation and scale stored).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component
    {
        Transform par;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion rotation { get; set; } = Quaternion.identity;

        /// <summary>
        /// The parent's rotation and scale never enter this sum, while Unity applies them to
        /// localPosition.
        /// </summary>
        public Vector3 position
        {
            get { return ReferenceEquals(par, null) ? localPosition : par.position + localPosition; }
            set { localPosition = ReferenceEquals(par, null) ? value : value - par.position; }
        }

        public Transform parent
        {
            get { return par; }
            set { SetParent(value); }
        }

        internal Transform root
        {
            get { return ReferenceEquals(par, null) ? this : par.root; }
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 world = position;
            bool was = go.Live;
            Attach(parent);
            if (worldPositionStays)
            {
                position = world;
            }
            Engine.LiveChanged(go, was);
        }

        internal void Attach(Transform parent)
        {
            if (!ReferenceEquals(par, null))
            {
                par.children.Remove(this);
            }
            par = parent;
            if (!ReferenceEquals(par, null))
            {
                par.children.Add(this);
            }
        }

        public void SetAsLastSibling()
        {
            if (!ReferenceEquals(par, null))
            {
                par.children.Remove(this);
                par.children.Add(this);
            }
        }

        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (ReferenceEquals(t, null))
                {
                    return null;
                }
            }
            return t;
        }

        public Transform FindChild(string name)
        {
            return Find(name);
        }

        internal IEnumerable<GameObject> Tree()
        {
            return new[] { go }.Concat(children.ToArray().SelectMany(child => child.Tree()));
        }
    }
}
