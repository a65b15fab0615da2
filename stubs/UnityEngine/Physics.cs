// Stand-in for Unity's physics: rigidbodies moved by their velocity, colliders as bounds/spheres, enter events, ray and sphere casts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's physics with a step that moves non-kinematic bodies by velocity times dt
    /// and then tests pairs of live colliders, first by world bounds and then by sphere or box
    /// overlap. Overlapping pairs are remembered by a key made from both instance ids, so only
    /// pairs that start to overlap get OnTriggerEnter or OnCollisionEnter, sent through Host. Casts
    /// test a ray or a swept sphere against each live collider.
    /// </summary>
    public enum ForceMode { Impulse = 1 }
    public enum QueryTriggerInteraction { Collide = 2 }

    public class Rigidbody : Component
    {
        [SerializeField] bool m_IsKinematic;
        /// <summary>
        /// Velocity changes only through AddForce or direct writes: the step applies no gravity,
        /// drag or collision response, unlike Unity's simulation.
        /// </summary>
        public Vector3 velocity;
        public float mass = 1;
        public float sleepThreshold = 0.005f;
        public bool isKinematic
        {
            get { return m_IsKinematic; }
            set { m_IsKinematic = value; if (value) velocity = Vector3.zero; }
        }
        public bool IsSleeping() { return 0.5f * velocity.sqrMagnitude < sleepThreshold; }
        public void AddForce(Vector3 force, ForceMode mode) { if (!m_IsKinematic) velocity += force / mass; }
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;
        public Rigidbody attachedRigidbody { get { for (var t = transform; t != null; t = t._parent) { var r = t.gameObject.GetComponent<Rigidbody>(); if (r != null) return r; } return null; } }
        public abstract Bounds bounds { get; }
        internal virtual bool IsSphere(out Vector3 c, out float r) { c = default(Vector3); r = 0; return false; }
        internal virtual bool Empty => false;
        internal bool Live => !_destroyed && gameObject._inScene && gameObject.activeInHierarchy && !Empty;

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Physics.Cast(this, ray, 0, maxDistance, out hitInfo); }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override bool IsSphere(out Vector3 c, out float r)
        {
            var s = transform.lossyScale;
            c = transform.TransformPoint(center);
            r = radius * Mathf.Max(Math.Abs(s.x), Mathf.Max(Math.Abs(s.y), Math.Abs(s.z)));
            return true;
        }
        public override Bounds bounds { get { IsSphere(out var c, out var r); return new Bounds(c, Vector3.one * 2 * r); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public override Bounds bounds => Physics.WorldBounds(transform, new Bounds(center, size));
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        internal override bool Empty => sharedMesh == null || sharedMesh.vertices.Length == 0;
        public override Bounds bounds => Empty ? new Bounds(transform.position, Vector3.zero) : Physics.WorldBounds(transform, sharedMesh.bounds);
    }

    public struct ContactPoint
    {
        public Vector3 point, normal;
    }

    public class Collision
    {
        internal ContactPoint[] _contacts;
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody => collider.attachedRigidbody;
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
        public ContactPoint[] contacts => _contacts;
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        public static bool autoSimulation = true;
        static HashSet<long> _pairs = new HashSet<long>();

        internal static void Clear() { _pairs.Clear(); }

        internal static Bounds WorldBounds(Transform t, Bounds local)
        {
            Bounds? b = null;
            for (int i = 0; i < 8; i++)
            {
                var p = t.TransformPoint(local.center + Vector3.Scale(local.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1)));
                if (b == null) b = new Bounds(p, Vector3.zero); else { var x = b.Value; x.Encapsulate(p); b = x; }
            }
            return b.Value;
        }

        static Collider[] LiveColliders() { return Host.Live<Collider>().Where(c => c.Live).ToArray(); }

        // One fixed step: move bodies, then send enter events for pairs that start to overlap.
        internal static void Step(float dt)
        {
            foreach (var rb in Host.Live<Rigidbody>())
                if (!rb.isKinematic && rb.gameObject.activeInHierarchy) rb.transform.position += rb.velocity * dt;
            var cs = LiveColliders();
            var rbs = cs.Select(c => c.attachedRigidbody).ToArray();
            var bs = cs.Select(c => c.bounds).ToArray();
            var now = new HashSet<long>();
            var enters = new List<KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < cs.Length; i++)
                for (int j = i + 1; j < cs.Length; j++)
                {
                    if (rbs[i] == null && rbs[j] == null || rbs[i] == rbs[j] || !bs[i].Intersects(bs[j]) || !Overlap(cs[i], cs[j])) continue;
                    var key = (long)cs[i].GetInstanceID() << 32 | (uint)cs[j].GetInstanceID();
                    now.Add(key);
                    if (!_pairs.Contains(key)) enters.Add(new KeyValuePair<Collider, Collider>(cs[i], cs[j]));
                }
            _pairs = now;
            foreach (var e in enters)
            {
                Collider a = e.Key, b = e.Value;
                if (!a.Live || !b.Live) continue;
                Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                // The moving body hears first.
                if ((ra == null || ra.isKinematic) && rb != null && !rb.isKinematic) { a = e.Value; b = e.Key; var r = ra; ra = rb; rb = r; }
                if (a.isTrigger || b.isTrigger) { Deliver(a, "OnTriggerEnter", b); Deliver(b, "OnTriggerEnter", a); }
                else if (ra != null && !ra.isKinematic || rb != null && !rb.isKinematic) { Deliver(a, "OnCollisionEnter", Contact(a, b)); Deliver(b, "OnCollisionEnter", Contact(b, a)); }
            }
        }

        static void Deliver(Collider self, string message, object arg)
        {
            var targets = new List<GameObject> { self.gameObject };
            var rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) targets.Add(rb.gameObject);
            foreach (var go in targets)
                foreach (var c in go._components.ToArray())
                    if (c is MonoBehaviour mb && mb._enabledCalled && !c._destroyed) Host.Send(c, message, arg);
        }

        static bool Overlap(Collider a, Collider b)
        {
            var sa = a.IsSphere(out var ca, out var ra);
            var sb = b.IsSphere(out var cb, out var rb);
            if (sa && sb) return (ca - cb).sqrMagnitude <= (ra + rb) * (ra + rb);
            if (sa) return (b.bounds.ClosestPoint(ca) - ca).sqrMagnitude <= ra * ra;
            if (sb) return (a.bounds.ClosestPoint(cb) - cb).sqrMagnitude <= rb * rb;
            // Boxes and meshes overlap here only by their world-aligned bounds, so rotated boxes
            // and meshes collide as their enclosing boxes, unlike Unity's tests against the exact
            // shapes.
            return a.bounds.Intersects(b.bounds);
        }

        // The collision as the owner of "self" receives it: the other collider, the contact on it.
        static Collision Contact(Collider self, Collider other)
        {
            Bounds bs = self.bounds, bo = other.bounds;
            var point = (bs.ClosestPoint(bo.center) + bo.ClosestPoint(bs.center)) * 0.5f;
            Vector3 normal;
            if (other.IsSphere(out var co, out var ro)) { normal = (bs.center - co).normalized; point = co + normal * ro; }
            else
            {
                var d = bs.center - bo.center;
                var pen = bs.extents + bo.extents - new Vector3(Math.Abs(d.x), Math.Abs(d.y), Math.Abs(d.z));
                int axis = pen.x <= pen.y && pen.x <= pen.z ? 0 : pen.y <= pen.z ? 1 : 2;
                normal = Vector3.zero;
                normal[axis] = d[axis] >= 0 ? 1 : -1;
            }
            return new Collision
            {
                collider = other,
                _contacts = new[] { new ContactPoint { point = point, normal = normal } }
            };
        }

        // Ray (radius 0) or swept sphere against one collider; colliders the cast starts inside are not hit.
        internal static bool Cast(Collider c, Ray ray, float radius, float maxDistance, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            Vector3 o = ray.origin, d = ray.direction;
            float t; Vector3 n;
            if (c.IsSphere(out var cc, out var r))
            {
                r += radius;
                var oc = o - cc;
                float b = Vector3.Dot(oc, d), k = oc.sqrMagnitude - r * r;
                if (k <= 0) return false;
                var disc = b * b - k;
                if (disc < 0) return false;
                t = -b - (float)Math.Sqrt(disc);
                if (t < 0) return false;
                n = (o + d * t - cc).normalized;
            }
            else
            {
                var bb = c.bounds;
                bb.extents += Vector3.one * radius;
                float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
                int axis = 0;
                for (int i = 0; i < 3; i++)
                {
                    if (Math.Abs(d[i]) < 1e-8f) { if (o[i] < bb.min[i] || o[i] > bb.max[i]) return false; continue; }
                    float t1 = (bb.min[i] - o[i]) / d[i], t2 = (bb.max[i] - o[i]) / d[i];
                    if (t1 > t2) { var s = t1; t1 = t2; t2 = s; }
                    if (t1 > tmin) { tmin = t1; axis = i; }
                    tmax = Math.Min(tmax, t2);
                }
                if (tmin > tmax || tmin < 0) return false;
                t = tmin;
                n = Vector3.zero;
                n[axis] = d[axis] > 0 ? -1 : 1;
            }
            if (t > maxDistance) return false;
            hit = new RaycastHit { collider = c, distance = t, normal = n, point = o + d * t - n * radius };
            return true;
        }

        // Triggers are hit too.
        internal static RaycastHit[] CastAll(Ray ray, float radius, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in LiveColliders())
                if ((layerMask & 1 << c.gameObject.layer) != 0 && Cast(c, ray, radius, maxDistance, out var h)) hits.Add(h);
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            var all = CastAll(new Ray(origin, direction), radius, maxDistance, layerMask);
            hitInfo = all.FirstOrDefault();
            return all.Length > 0;
        }
    }

    public static class GeometryUtility
    {
        // Orthographic frustum: left, right, bottom, top, near, far; normals point inwards.
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            var t = camera.transform;
            Vector3 p = t.position, f = t.forward, r = t.right, u = t.up;
            // Always builds an orthographic box from orthographicSize and aspect, even for a
            // perspective camera, whereas Unity derives the planes from the camera's actual
            // projection.
            float h = camera.orthographicSize, w = h * camera.aspect;
            return new[]
            {
                new Plane(r, p - r * w), new Plane(-r, p + r * w), new Plane(u, p - u * h), new Plane(-u, p + u * h),
                new Plane(f, p + f * camera.nearClipPlane), new Plane(-f, p + f * camera.farClipPlane)
            };
        }

        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            foreach (var pl in planes)
            {
                var e = bounds.extents;
                var rad = e.x * Math.Abs(pl.normal.x) + e.y * Math.Abs(pl.normal.y) + e.z * Math.Abs(pl.normal.z);
                if (pl.GetDistanceToPoint(bounds.center) + rad < 0) return false;
            }
            return true;
        }
    }
}
