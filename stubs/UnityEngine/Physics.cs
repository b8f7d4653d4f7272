// Stand-in for the Unity engine: rigid bodies and colliders with plain physics (no gravity, no rotation):
// a body moves by its velocity each physics step; touching another collider raises OnCollisionEnter, or
// OnTriggerEnter where either is a trigger, once per contact.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        [SerializeField] Vector3 m_Velocity;
        readonly HashSet<Collider> _touching = new HashSet<Collider>();
        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        // A continuous force on a body of mass 1 for one physics step.
        public void AddForce(Vector3 force) { velocity += force * Time.fixedDeltaTime; }

        internal static void Step()
        {
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                if (body.destroyed) continue;
                body.transform.position += body.velocity * Time.fixedDeltaTime;
                Collider mine = body.GetComponent<Collider>();
                if (mine == null) continue;
                var now = new HashSet<Collider>(Object.FindObjectsOfType<Collider>().Where(c => c != mine && c.Overlaps(mine)));
                foreach (Collider other in now.Where(c => !body._touching.Contains(c)).ToList())
                {
                    if (other.isTrigger || mine.isTrigger)
                    {
                        Send(body.gameObject, "OnTriggerEnter", other);
                        Send(other.gameObject, "OnTriggerEnter", mine);
                    }
                    else
                    {
                        Send(body.gameObject, "OnCollisionEnter", new Collision(other));
                        Send(other.gameObject, "OnCollisionEnter", new Collision(mine));
                    }
                }
                body._touching.Clear();
                body._touching.UnionWith(now);
            }
        }
        static void Send(GameObject go, string message, object arg)
        {
            if (go.destroyed) return;
            foreach (Component c in go.GetComponents<MonoBehaviour>()) Engine.Call(c, message, arg);
        }
    }

    public class Collider : Component
    {
        public bool isTrigger;
        public Vector3 center;
        internal virtual Vector3 Extents { get { return Vector3.zero; } }
        internal bool Overlaps(Collider o)
        {
            Vector3 a = transform.position + center, b = o.transform.position + o.center, e = Extents, f = o.Extents;
            return Mathf.Abs(a.x - b.x) <= e.x + f.x && Mathf.Abs(a.y - b.y) <= e.y + f.y && Mathf.Abs(a.z - b.z) <= e.z + f.z;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = new Vector3(1, 1, 1);
        internal override Vector3 Extents { get { return size * 0.5f; } }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        /// <summary>
        /// The sphere is tested as the cube around it, so two spheres that meet diagonally count as
        /// touching before they would in Unity.
        /// </summary>
        internal override Vector3 Extents { get { return new Vector3(radius, radius, radius); } }
    }

    public class Collision
    {
        public Collision(Collider collider) { this.collider = collider; }
        public Collider collider { get; private set; }
    }
}
