// Stand-in for the Unity engine: plain physics. Bodies are integrated with gravity and no collisions; colliders
// answer sphere casts; a character controller comes to rest on boxes. Not a physics engine.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum RigidbodyConstraints { None }
    public enum QueryTriggerInteraction { Ignore }

    public class Rigidbody : Component
    {
        [field: SerializeField] public float mass { get; set; } = 1f;
        [field: SerializeField] public bool useGravity { get; set; } = true;
        [field: SerializeField] public bool isKinematic { get; set; }
        [field: SerializeField] public RigidbodyConstraints constraints { get; set; }
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float maxAngularVelocity { get; set; } = 7f;

        /// <summary>Changes the velocity at once, by the force spread over one fixed step where the mode says so.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic)
                return;
            velocity += mode switch
            {
                ForceMode.Force => force / mass * Time.fixedDeltaTime,
                ForceMode.Acceleration => force * Time.fixedDeltaTime,
                ForceMode.Impulse => force / mass,
                _ => force,
            };
        }

        internal void Simulate(float deltaTime)
        {
            if (isKinematic)
                return;
            if (useGravity)
                velocity += Physics.gravity * deltaTime;
            if (angularVelocity.magnitude > maxAngularVelocity)
                angularVelocity = angularVelocity.normalized * maxAngularVelocity;
            transform.position += velocity * deltaTime;
            if (angularVelocity != Vector3.zero)
                transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * deltaTime * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
        }
    }

    public abstract class Collider : Component
    {
        [field: SerializeField] public bool enabled { get; set; } = true;
        /// <summary>Distance from a point to the collider's surface, 0 or less inside.</summary>
        internal abstract float Distance(Vector3 point);
    }

    public class BoxCollider : Collider
    {
        [field: SerializeField] public Vector3 center { get; set; }
        [field: SerializeField] public Vector3 size { get; set; } = Vector3.one;
        /// <summary>World box, ignoring rotation.</summary>
        public Bounds bounds => new Bounds(transform.TransformPoint(center), size);

        internal override float Distance(Vector3 point)
        {
            Bounds b = bounds;
            var closest = new Vector3(Mathf.Clamp(point.x, b.min.x, b.max.x), Mathf.Clamp(point.y, b.min.y, b.max.y), Mathf.Clamp(point.z, b.min.z, b.max.z));
            return Vector3.Distance(point, closest);
        }
    }

    public class SphereCollider : Collider
    {
        [field: SerializeField] public Vector3 center { get; set; }
        [field: SerializeField] public float radius { get; set; } = 0.5f;
        internal override float Distance(Vector3 point) => Vector3.Distance(point, transform.TransformPoint(center)) - radius;
    }

    /// <summary>Stored, not simulated.</summary>
    [RequireComponent(typeof(Rigidbody))]
    public class SpringJoint : Component
    {
        [field: SerializeField] public Rigidbody connectedBody { get; set; }
        [field: SerializeField] public float spring { get; set; } = 2f;
        [field: SerializeField] public float damper { get; set; } = 0.2f;
    }

    public struct RaycastHit
    {
        public float distance;
    }

    public struct ContactPoint
    {
        public ContactPoint(Vector3 point, Vector3 normal) { this.point = point; this.normal = normal; }
        public Vector3 point { get; }
        public Vector3 normal { get; }
    }

    /// <summary>What the host hands to OnCollisionEnter and OnCollisionExit.</summary>
    public class Collision
    {
        private readonly ContactPoint[] contacts;
        public Collision(Vector3 impulse, params ContactPoint[] contacts) { this.impulse = impulse; this.contacts = contacts; }
        public Vector3 impulse { get; }
        public ContactPoint GetContact(int index) => contacts[index];
    }

    public static class Physics
    {
        public static Vector3 gravity => new Vector3(0, -9.81f, 0);

        /// <summary>
        /// Sweeps a sphere against the enabled colliders on the mask's layers. A collider that the sphere already
        /// overlaps at its start is not hit.
        /// </summary>
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            hitInfo = default;
            bool found = false;
            var dir = direction.normalized;
            var colliders = Object.FindObjectsOfType<Collider>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0);
            foreach (var collider in colliders)
            {
                Func<float, float> gap = d => collider.Distance(origin + dir * d) - radius;
                if (gap(0f) <= 1e-4f)
                    continue;
                // The gap is convex along the sweep: find its lowest point, then where it first reaches zero.
                float low = 0f, high = maxDistance;
                for (int i = 0; i < 60; i++)
                {
                    float a = low + (high - low) / 3f, b = high - (high - low) / 3f;
                    if (gap(a) < gap(b)) high = b; else low = a;
                }
                if (gap(low) > 1e-4f)
                    continue;
                float before = 0f, hit = low;
                for (int i = 0; i < 40; i++)
                {
                    float mid = (before + hit) / 2f;
                    if (gap(mid) > 0f) before = mid; else hit = mid;
                }
                if (!found || hit < hitInfo.distance)
                    hitInfo = new RaycastHit { distance = hit };
                found = true;
            }
            return found;
        }
    }

    public class CharacterController : Component
    {
        [field: SerializeField] public Vector3 center { get; set; }
        [field: SerializeField] public float height { get; set; } = 2f;
        [field: SerializeField] public float radius { get; set; } = 0.5f;
        [field: SerializeField] public float skinWidth { get; set; } = 0.08f;
        /// <summary>The velocity of the last Move.</summary>
        public Vector3 velocity { get; private set; }

        /// <summary>Moves by the motion; moving down onto the top of a box, it comes to rest there.</summary>
        public void Move(Vector3 motion)
        {
            var start = transform.position;
            var end = start + motion;
            float foot = center.y - height / 2f;
            var boxes = Object.FindObjectsOfType<BoxCollider>().Where(c => c.enabled);
            foreach (var box in boxes)
            {
                Bounds b = box.bounds;
                if (end.x >= b.min.x && end.x <= b.max.x && end.z >= b.min.z && end.z <= b.max.z
                    && start.y + foot >= b.max.y - 1e-4f && end.y + foot < b.max.y)
                    end.y = b.max.y - foot;
            }
            transform.position = end;
            velocity = Time.deltaTime > 0f ? (end - start) / Time.deltaTime : Vector3.zero;
        }
    }
}
