// Stand-in for the Unity engine: Camera (orthographic, one world unit a screen pixel), Physics2D point raycasts on BoxCollider2D.
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public static Camera main
        {
            get { return GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled); }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 at = transform.position;
            return new Vector3(at.x + position.x - Screen.width / 2f, at.y + position.y - Screen.height / 2f, at.z + position.z);
        }

        internal Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 at = transform.position;
            return new Vector3(position.x - at.x + Screen.width / 2f, position.y - at.y + Screen.height / 2f, position.z - at.z);
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(pos.x, pos.y, 0f)), new Vector3(0f, 0f, 1f));
        }
    }

    public sealed class BoxCollider2D : Behaviour
    {
        /// <summary>
        /// The default size here is 100 by 100, while Unity's default is 1 by 1; Holds also ignores
        /// offset, rotation and scale.
        /// </summary>
        public Vector2 size = new Vector2(100f, 100f);

        internal bool Holds(Vector2 p)
        {
            Vector3 at = transform.position;
            return Mathf.Abs(p.x - at.x) <= size.x / 2f && Mathf.Abs(p.y - at.y) <= size.y / 2f;
        }
    }

    public struct RaycastHit2D
    {
        readonly BoxCollider2D hitCollider;

        internal RaycastHit2D(BoxCollider2D collider)
        {
            hitCollider = collider;
        }

        public BoxCollider2D collider
        {
            get { return hitCollider; }
        }

        public Transform transform
        {
            get { return hitCollider != null ? hitCollider.transform : null; }
        }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.hitCollider != null;
        }
    }

    public static class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            return RaycastAll(origin, direction, float.PositiveInfinity).FirstOrDefault();
        }

        /// <summary>
        /// This stub ignores direction and distance: it hits only enabled boxes that contain
        /// origin, ordered by z and then by descending serial, while Unity casts along the
        /// direction and orders hits by distance.
        /// </summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance)
        {
            return GameObject.all.Where(g => g.Live).SelectMany(g => g.GetComponents<BoxCollider2D>()).Where(b => b.enabled && b.Holds(origin))
                .OrderBy(b => b.transform.position.z).ThenByDescending(b => b.serial).Select(b => new RaycastHit2D(b)).ToArray();
        }
    }
}
