// Stand-in for the Unity engine: rigid bodies and collisions (no simulation runs).
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        // A continuous force on a body of mass 1 for one physics step.
        public void AddForce(Vector3 force) { velocity += force * Time.fixedDeltaTime; }
    }

    public class Collider : Component { }

    public class Collision
    {
        public Collision(Collider collider) { this.collider = collider; }
        public Collider collider { get; private set; }
    }
}
