// Stand-in for the Unity engine: UnityEngine.Object (name, null once destroyed, Destroy, DontDestroyOnLoad, Instantiate).
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        static long made;
        internal long serial = Interlocked.Increment(ref made);
        internal bool destroyed;
        internal bool doomed;
        string objectName = string.Empty;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        internal static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNull(exists);
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            return xNull || yNull ? xNull && yNull : ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public override bool Equals(object other)
        {
            return other is Object ? this == (Object)other : other == null && IsNull(this);
        }

        public override int GetHashCode()
        {
            return serial.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static void Destroy(Object obj)
        {
            if (!IsNull(obj) && !obj.doomed)
            {
                obj.doomed = true;
                Engine.destroyQueue.Add(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
            if (go != null)
            {
                go.keepOnLoad = true;
            }
        }

        public static Object Instantiate(Object original)
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            // Only GameObjects can be cloned here; passing a component throws
            // InvalidCastException, whereas Unity clones the component's GameObject and returns
            // the copied component.
            var source = (GameObject)original;
            var tree = new List<GameObject>();
            GameObject clone = source.CloneTree(null, tree);
            clone.name = source.name + "(Clone)";
            clone.transform.localPosition = source.transform.position;
            foreach (GameObject g in tree)
            {
                if (g.Live)
                {
                    Engine.Enable(g);
                }
            }
            return clone;
        }

        internal Object Copy()
        {
            var copy = (Object)MemberwiseClone();
            copy.serial = Interlocked.Increment(ref made);
            copy.doomed = false;
            return copy;
        }
    }
}
