// Stand-in for Unity's physics (Rigidbody2D, Collider2D, joints, Physics2D queries, the 3-D Rigidbody):
// no collision detection and no joint solving. Bodies move by their velocity each frame; the host
// delivers triggers itself (Host.Trigger), as the physics engine would send them.
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic,
        Kinematic,
        Static
    }

    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float drag;
        public float mass = 1;
        public float gravityScale = 1;
        public RigidbodyType2D bodyType;

        public void AddForce(Vector2 force)
        {
            if (bodyType == RigidbodyType2D.Dynamic) velocity += force / mass * Time.deltaTime;
        }

        // One physics step: drag slows a dynamic body, then every body but a static one moves.
        internal void Step(float deltaTime)
        {
            if (bodyType == RigidbodyType2D.Dynamic) velocity /= 1 + deltaTime * drag;
            if (bodyType != RigidbodyType2D.Static) transform.position += (Vector3)(velocity * deltaTime);
        }
    }

    // A box of the size the host sets, around the object's position.
    public class Collider2D : Behaviour
    {
        public Vector2 size = Vector2.one;

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Rigidbody2D>() is Rigidbody2D body) return body;
                return null;
            }
        }

        internal bool Contains(Vector2 point)
        {
            Vector2 at = transform.position;
            return Mathf.Abs(point.x - at.x) <= size.x / 2 && Mathf.Abs(point.y - at.y) <= size.y / 2;
        }
    }

    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
        public bool enableCollision;
    }

    public sealed class DistanceJoint2D : Joint2D
    {
        public float distance = 1;
        public bool autoConfigureDistance = true;
    }

    public sealed class RelativeJoint2D : Joint2D
    {
        public Vector2 linearOffset;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Rigidbody2D rigidbody => collider.attachedRigidbody;
    }

    public static class Physics2D
    {
        public static Collider2D OverlapPoint(Vector2 point) =>
            Engine.Live<Collider2D>().FirstOrDefault(c => c.enabled && c.Contains(point));

        // The colliders ahead of the origin whose distance from the line is within the radius, nearest first.
        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction)
        {
            var d = direction.normalized;
            return Engine.Live<Collider2D>().Where(c => c.enabled)
                .Select(c => (collider: c, offset: (Vector2)c.transform.position - origin))
                .Where(h => Vector2.Dot(h.offset, d) >= 0 && Mathf.Abs(h.offset.x * d.y - h.offset.y * d.x) <= radius)
                .OrderBy(h => Vector2.Dot(h.offset, d))
                .Select(h => new RaycastHit2D { collider = h.collider }).ToArray();
        }
    }

    public enum ForceMode
    {
        Acceleration = 5
    }

    public sealed class Rigidbody : Component
    {
        public float maxAngularVelocity = 7;
        public Vector3 angularVelocity;

        // Acceleration: torque x delta time, capped by maxAngularVelocity.
        public void AddRelativeTorque(Vector3 torque, ForceMode mode)
        {
            angularVelocity += torque * Time.deltaTime;
            if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
        }
    }
}
