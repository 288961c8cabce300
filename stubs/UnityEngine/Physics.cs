// Stand-in for UnityEngine's physics (Unity engine): Physics, Collider, BoxCollider, Rigidbody, Collision, RaycastHit.
// Plain: raycasts against boxes, velocity integrated in fixed steps, OnCollisionEnter on a new overlap, no collision response.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class PhysicMaterial : Object
    {
        public PhysicMaterial() { }
        public PhysicMaterial(string name) { this.name = name; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
    }

    /// <summary>
    /// Only the other collider is given here; Unity's Collision also carries contact points,
    /// relative velocity, the rigidbody and the gameObject.
    /// </summary>
    public class Collision
    {
        public Collider collider { get; internal set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public PhysicMaterial material { get; set; }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.par)
                {
                    Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        internal bool Live => !destroyed && enabled && go.activeInHierarchy;

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            return Live && Cast(ray.origin, ray.direction.normalized, maxDistance, 0f, out hitInfo);
        }

        /// <summary>
        /// Only BoxCollider overrides this, so rays and sphere casts never hit any other collider
        /// type in this stub.
        /// </summary>
        internal virtual bool Cast(Vector3 origin, Vector3 dir, float maxDistance, float radius, out RaycastHit hit)
        {
            hit = default;
            return false;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds => Physics.WorldBox(transform, center, size);

        // Ray (or, with a radius, a sphere swept along it) against the box, in the box's local space.
        internal override bool Cast(Vector3 origin, Vector3 dir, float maxDistance, float radius, out RaycastHit hit)
        {
            hit = default;
            Transform t = transform;
            Vector3 lo = t.InverseTransformPoint(origin);
            Vector3 ld = t.InverseTransformPoint(origin + dir) - lo;
            Vector3 sc = t.lossyScale;
            float[] o = { lo.x, lo.y, lo.z }, d = { ld.x, ld.y, ld.z };
            float[] c = { center.x, center.y, center.z }, h = { Math.Abs(size.x) / 2, Math.Abs(size.y) / 2, Math.Abs(size.z) / 2 };
            float[] s = { Math.Abs(sc.x), Math.Abs(sc.y), Math.Abs(sc.z) };
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = -1;
            float sign = 0;
            for (int k = 0; k < 3; k++)
            {
                // Widening each slab by the radius sweeps a box rather than a sphere, so near
                // edges and corners a SphereCast hits where Unity's exact sphere sweep would miss.
                float half = h[k] + (radius > 0 && s[k] > 0 ? radius / s[k] : 0);
                float mn = c[k] - half, mx = c[k] + half;
                if (Math.Abs(d[k]) < 1e-12f)
                {
                    if (o[k] < mn || o[k] > mx) return false;
                    continue;
                }
                float t1 = (mn - o[k]) / d[k], t2 = (mx - o[k]) / d[k];
                float sg = -1;
                if (t1 > t2) { (t1, t2) = (t2, t1); sg = 1; }
                if (t1 > tmin) { tmin = t1; axis = k; sign = sg; }
                if (t2 < tmax) tmax = t2;
            }
            if (axis < 0 || tmin > tmax || tmin < 0 || tmin > maxDistance) return false;
            Vector3 nl = new Vector3(axis == 0 ? sign : 0, axis == 1 ? sign : 0, axis == 2 ? sign : 0);
            Vector3 normal = (t.rotation * nl).normalized;
            hit.collider = this;
            hit.distance = tmin;
            hit.normal = normal;
            hit.point = origin + dir * tmin - normal * radius;
            return true;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float mass { get; set; } = 1f;
        public float maxAngularVelocity { get; set; } = 7f;
        [NonSerialized] internal Vector3 force, torque;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: this.force += force; break;
                case ForceMode.Acceleration: this.force += force * mass; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                case ForceMode.VelocityChange: velocity += force; break;
            }
        }
        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddForce(new Vector3(x, y, z), mode);
        public void AddTorque(Vector3 torque) { if (!isKinematic) this.torque += torque; }

        internal void Integrate(float dt)
        {
            Vector3 v = velocity, w = angularVelocity;
            if (useGravity) v += Physics.gravity * dt;
            v += force * (dt / mass);
            // Angular acceleration is torque divided by mass here, not by the inertia tensor as in
            // Unity.
            w += torque * (dt / mass);
            force = torque = Vector3.zero;
            v *= 1f / (1f + drag * dt);
            w *= 1f / (1f + angularDrag * dt);
            RigidbodyConstraints c = constraints;
            if ((c & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
            if ((c & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
            if ((c & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
            if ((c & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0;
            if ((c & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0;
            if ((c & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0;
            if (w.magnitude > maxAngularVelocity) w = w.normalized * maxAngularVelocity;
            velocity = v;
            angularVelocity = w;
            Transform t = transform;
            if (v != Vector3.zero) t.position += v * dt;
            float speed = w.magnitude;
            if (speed > 0f) t.rotation = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, w / speed) * t.rotation;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        static readonly bool[,] ignored = new bool[32, 32];
        static HashSet<(int, int)> contacts = new HashSet<(int, int)>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            ignored[layer1, layer2] = ignore;
            ignored[layer2, layer1] = ignore;
        }

        // Nearest hit among active colliders in the layer mask; triggers are hit too; a collider
        // containing the origin is not hit.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo,
            float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Cast(origin, 0f, direction, out hitInfo, maxDistance, layerMask);

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo,
            float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Cast(origin, radius, direction, out hitInfo, maxDistance, layerMask);

        static bool Cast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            bool any = false;
            Vector3 dir = direction.normalized;
            int n = colliders.Count;
            for (int i = 0; i < n; i++)
            {
                Collider c = colliders[i];
                if (!c.Live || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.Cast(origin, dir, maxDistance, radius, out RaycastHit h) && (!any || h.distance < hitInfo.distance))
                {
                    hitInfo = h;
                    any = true;
                }
            }
            return any;
        }

        internal static Bounds WorldBox(Transform t, Vector3 center, Vector3 size)
        {
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = center + new Vector3(((i & 1) == 0 ? -0.5f : 0.5f) * size.x,
                    ((i & 2) == 0 ? -0.5f : 0.5f) * size.y, ((i & 4) == 0 ? -0.5f : 0.5f) * size.z);
                Vector3 p = t.TransformPoint(corner);
                min = Vector3.Min(min, p);
                max = Vector3.Max(max, p);
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }

        // One fixed step: move the bodies, then report new overlaps as OnCollisionEnter.
        internal static void Step(float dt)
        {
            int nb = bodies.Count;
            for (int i = 0; i < nb; i++)
            {
                Rigidbody rb = bodies[i];
                if (!rb.destroyed && !rb.isKinematic && rb.gameObject.activeInHierarchy) rb.Integrate(dt);
            }

            var items = new List<(Collider c, Rigidbody rb, Vector3 min, Vector3 max)>();
            foreach (Collider c in colliders)
            {
                // Triggers are left out, so OnTriggerEnter is never sent here, unlike Unity.
                if (!c.Live || c.isTrigger) continue;
                // Overlap is tested on world-aligned bounds, so rotated boxes can report contact
                // while their volumes are apart, unlike Unity.
                Bounds b = c.bounds;
                items.Add((c, c.attachedRigidbody, b.min, b.max));
            }
            items.Sort((a, b) => a.min.x.CompareTo(b.min.x));
            const float eps = 1e-4f;
            var now = new HashSet<(int, int)>();
            var events = new List<(Collider, Collider)>();
            for (int i = 0; i < items.Count; i++)
            {
                var a = items[i];
                for (int j = i + 1; j < items.Count && items[j].min.x < a.max.x - eps; j++)
                {
                    var b = items[j];
                    if (a.max.y - b.min.y <= eps || b.max.y - a.min.y <= eps || a.max.z - b.min.z <= eps || b.max.z - a.min.z <= eps) continue;
                    if (a.rb == b.rb && a.rb != null) continue;
                    bool dynA = a.rb != null && !a.rb.isKinematic, dynB = b.rb != null && !b.rb.isKinematic;
                    if (!dynA && !dynB) continue;
                    if (ignored[a.c.gameObject.layer, b.c.gameObject.layer]) continue;
                    var key = a.c.id < b.c.id ? (a.c.id, b.c.id) : (b.c.id, a.c.id);
                    now.Add(key);
                    // Only pairs that are new since the last step raise an event; OnCollisionStay
                    // and OnCollisionExit are never sent here, unlike Unity.
                    if (!contacts.Contains(key)) events.Add((a.c, b.c));
                }
            }
            contacts = now;
            foreach (var (a, b) in events)
            {
                Notify(a, b);
                Notify(b, a);
            }
        }

        // Collision messages go to the object of the collider's rigidbody (or of the collider), disabled scripts too.
        static void Notify(Collider self, Collider other)
        {
            if (self.destroyed || other.destroyed) return;
            Rigidbody rb = self.attachedRigidbody;
            GameObject receiver = rb != null ? rb.gameObject : self.gameObject;
            var collision = new Collision { collider = other };
            foreach (Component c in receiver.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) Messages.Call(mb, "OnCollisionEnter", collision, true);
        }

        internal static void Reset()
        {
            colliders.Clear();
            bodies.Clear();
            contacts.Clear();
            Array.Clear(ignored, 0, ignored.Length);
            gravity = new Vector3(0f, -9.81f, 0f);
        }
    }
}
