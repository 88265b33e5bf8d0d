// Stand-in for Unity's physics: colliders are boxes (their world bounds) for queries and triggers, rigidbodies integrate velocity and gravity without collision response. Written for this project.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }
    [System.Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32,
        FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        public Rigidbody() { Physics.Register(this); }

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float maxAngularVelocity { get; set; } = 7f;
        public RigidbodyConstraints constraints { get; set; }
        public Vector3 centerOfMass { get; set; }
        public Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }
        bool sleeping;

        public bool freezeRotation
        {
            get { return (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation; }
            set { constraints = value ? constraints | RigidbodyConstraints.FreezeRotation : constraints & ~RigidbodyConstraints.FreezeRotation; }
        }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        // Forces change the velocity at once; Force and Acceleration count one fixed step, as Unity applies them over the next step.
        static Vector3 Delta(Vector3 v, ForceMode mode, float m)
        {
            float step = Time.fixedDeltaTime;
            switch (mode)
            {
                case ForceMode.Force: return v / Mathf.Max(m, 1e-6f) * step;
                case ForceMode.Acceleration: return v * step;
                case ForceMode.Impulse: return v / Mathf.Max(m, 1e-6f);
                default: return v;
            }
        }
        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        public void AddForce(Vector3 force, ForceMode mode) { if (isKinematic) return; velocity += Delta(force, mode, mass); sleeping = false; }
        // Rotational inertia is taken as the mass: there is no shape to work it out from.
        public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }
        public void AddTorque(Vector3 torque, ForceMode mode) { if (isKinematic) return; angularVelocity += Delta(torque, mode, mass); sleeping = false; }
        public void AddRelativeTorque(Vector3 torque) { AddTorque(transform.TransformDirection(torque)); }
        public void AddRelativeTorque(Vector3 torque, ForceMode mode) { AddTorque(transform.TransformDirection(torque), mode); }
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius) { AddExplosionForce(explosionForce, explosionPosition, explosionRadius, 0f, ForceMode.Force); }
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier) { AddExplosionForce(explosionForce, explosionPosition, explosionRadius, upwardsModifier, ForceMode.Force); }
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
        {
            // Pushed away from the centre (lowered by upwardsModifier), weaker with distance, nothing beyond the radius.
            Vector3 from = explosionPosition - Vector3.up * upwardsModifier;
            Vector3 dir = worldCenterOfMass - from;
            float dist = Vector3.Distance(worldCenterOfMass, explosionPosition);
            if (explosionRadius > 0f && dist > explosionRadius) return;
            float falloff = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
            AddForce((dir.sqrMagnitude > 1e-8f ? dir.normalized : Vector3.up) * explosionForce * falloff, mode);
        }
        /// <summary>
        /// Sets the transform at once; in Unity, MovePosition on a rigidbody takes effect during
        /// the next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) { transform.position = position; }
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
        public void Sleep() { sleeping = true; velocity = Vector3.zero; angularVelocity = Vector3.zero; }
        public void WakeUp() { sleeping = false; }
        /// <summary>
        /// sleeping changes only through Sleep, WakeUp and the Add calls, so a body at rest never
        /// falls asleep on its own as it would in Unity.
        /// </summary>
        public bool IsSleeping() { return sleeping; }

        // One fixed step of free motion: gravity, drag, constraints, then the transform moves.
        internal void Step(float dt)
        {
            if (isKinematic || sleeping || dt <= 0f) return;
            Vector3 v = velocity;
            if (useGravity) v += Physics.gravity * dt;
            v *= Mathf.Clamp01(1f - drag * dt);
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
            velocity = v;
            Vector3 w = angularVelocity * Mathf.Clamp01(1f - angularDrag * dt);
            if ((constraints & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0f;
            if ((constraints & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0f;
            if (w.magnitude > maxAngularVelocity) w = w.normalized * maxAngularVelocity;
            angularVelocity = w;
            transform.position += v * dt;
            if (w.sqrMagnitude > 1e-12f) transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w.normalized) * transform.rotation;
        }
    }

    public class Collider : Component
    {
        public Collider() { Physics.Register(this); }

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        // The collider's own box in its transform's space; subclasses size it.
        internal virtual Bounds LocalBox { get { return new Bounds(Vector3.zero, Vector3.zero); } }
        public virtual Bounds bounds { get { return MeshBounds.ToWorld(LocalBox, transform); } }
        internal bool Live { get { return !destroyed && enabled && gameObject.activeInHierarchy && gameObject.inScene; } }

        public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }
        public Vector3 ClosestPoint(Vector3 position) { return bounds.ClosestPoint(position); }
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Physics.HitBox(this, bounds, ray, maxDistance, out hitInfo); }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Bounds LocalBox { get { return new Bounds(center, size); } }
    }


    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        // 0, 1, 2: the capsule runs along X, Y or Z.
        public int direction { get; set; } = 1;
        internal override Bounds LocalBox
        {
            get
            {
                // A capsule is boxed in by its length and diameter, so queries and triggers also
                // meet the corner regions a real capsule leaves empty; radius 0.5, height 2 and
                // direction 1 give a 1 x 2 x 1 box.
                float d = radius * 2f, h = Mathf.Max(height, d);
                return new Bounds(center, new Vector3(direction == 0 ? h : d, direction == 1 ? h : d, direction == 2 ? h : d));
            }
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }
        /// <summary>
        /// The mesh's whole bounds stand for the collider, convex or not, so a hollow or concave
        /// mesh is solid across its box; Unity tests against the mesh's triangles.
        /// </summary>
        internal override Bounds LocalBox { get { return sharedMesh != null ? sharedMesh.bounds : base.LocalBox; } }
    }

    public class Cloth : Component
    {
        public bool enabled { get; set; } = true;
        public float damping { get; set; }
        public float stiffnessFrequency { get; set; } = 10f;
        public bool useGravity { get; set; } = true;
        public Vector3 externalAcceleration { get; set; }
        public Vector3 randomAcceleration { get; set; }
        public float worldVelocityScale { get; set; } = 0.5f;
        public float worldAccelerationScale { get; set; } = 1f;
        public CapsuleCollider[] capsuleColliders { get; set; } = new CapsuleCollider[0];
        /// <summary>
        /// Empty, and nothing else here moves cloth: the settings are only stored, unlike Unity,
        /// which simulates the cloth's vertices.
        /// </summary>
        public void ClearTransformMotion() { }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = ~4;
        public const int AllLayers = -1;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers { get; set; } = true;

        struct Pair
        {
            public Collider a, b;
            public Pair(Collider x, Collider y)
            {
                // One key per unordered pair.
                if (x.GetInstanceID() <= y.GetInstanceID()) { a = x; b = y; } else { a = y; b = x; }
            }
        }
        sealed class PairComparer : IEqualityComparer<Pair>
        {
            public bool Equals(Pair p, Pair q) { return ReferenceEquals(p.a, q.a) && ReferenceEquals(p.b, q.b); }
            public int GetHashCode(Pair p) { return RuntimeHelpers.GetHashCode(p.a) * 31 + RuntimeHelpers.GetHashCode(p.b); }
        }

        static readonly List<Collider> colliders = new List<Collider>();
        static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        static HashSet<Pair> touching = new HashSet<Pair>(new PairComparer());
        static readonly HashSet<Pair> ignored = new HashSet<Pair>(new PairComparer());

        internal static void Register(Collider c) { colliders.Add(c); }
        internal static void Register(Rigidbody r) { bodies.Add(r); }

        static Collider[] LiveColliders()
        {
            colliders.RemoveAll(c => c.destroyed);
            return colliders.Where(c => c.Live).ToArray();
        }

        static bool Accepts(Collider c, int layerMask, QueryTriggerInteraction q)
        {
            if ((layerMask & (1 << c.gameObject.layer)) == 0) return false;
            if (c.isTrigger && (q == QueryTriggerInteraction.Ignore || (q == QueryTriggerInteraction.UseGlobal && !queriesHitTriggers))) return false;
            return true;
        }

        // A ray against a box; a ray that starts inside a collider does not hit it, as in Unity.
        internal static bool HitBox(Collider c, Bounds box, Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            if (!box.IntersectRay(ray, out float dist) || dist < 0f || box.Contains(ray.origin) || dist > maxDistance) return false;
            Vector3 point = ray.GetPoint(dist);
            Vector3 local = point - box.center, e = box.extents;
            Vector3 rel = new Vector3(e.x > 0f ? local.x / e.x : 0f, e.y > 0f ? local.y / e.y : 0f, e.z > 0f ? local.z / e.z : 0f);
            Vector3 normal = Mathf.Abs(rel.x) >= Mathf.Abs(rel.y) && Mathf.Abs(rel.x) >= Mathf.Abs(rel.z) ? new Vector3(Mathf.Sign(rel.x), 0f, 0f)
                : Mathf.Abs(rel.y) >= Mathf.Abs(rel.z) ? new Vector3(0f, Mathf.Sign(rel.y), 0f) : new Vector3(0f, 0f, Mathf.Sign(rel.z));
            hit = new RaycastHit { point = point, distance = dist, normal = normal, collider = c };
            return true;
        }

        static List<RaycastHit> Cast(Ray ray, float radius, float maxDistance, int layerMask, QueryTriggerInteraction q)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in LiveColliders())
            {
                if (!Accepts(c, layerMask, q)) continue;
                Bounds box = c.bounds;
                // Expand adds radius*2 to the size, so each face moves out by the radius and the
                // sphere becomes a ray; near box edges and corners this reports hits that a real
                // sphere would miss, unlike Unity's shape sweep.
                if (radius > 0f) box.Expand(radius * 2f);
                if (HitBox(c, box, ray, maxDistance, out RaycastHit h)) hits.Add(h);
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits;
        }
        static bool First(Ray ray, float radius, float maxDistance, int layerMask, QueryTriggerInteraction q, out RaycastHit hit)
        {
            List<RaycastHit> hits = Cast(ray, radius, maxDistance, layerMask, q);
            hit = hits.Count > 0 ? hits[0] : new RaycastHit();
            return hits.Count > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return First(new Ray(origin, direction), 0f, maxDistance, layerMask, queryTriggerInteraction, out _);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return First(new Ray(origin, direction), 0f, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }
        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return First(ray, 0f, maxDistance, layerMask, queryTriggerInteraction, out _);
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return First(ray, 0f, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray, 0f, maxDistance, layerMask, queryTriggerInteraction).ToArray();
        }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return RaycastAll(new Ray(origin, direction), maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Linecast(start, end, out _, layerMask, queryTriggerInteraction);
        }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Vector3 d = end - start;
            hitInfo = new RaycastHit();
            if (d.sqrMagnitude < 1e-12f) return false;
            return First(new Ray(start, d), 0f, d.magnitude, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return First(new Ray(origin, direction), radius, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return First(ray, radius, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // Distance is measured to the collider's box, not its shape, so a sphere that reaches
            // the box corner of a capsule or mesh counts as overlapping, where Unity would test
            // the shape itself.
            return LiveColliders().Where(c => Accepts(c, layerMask, queryTriggerInteraction) && c.bounds.SqrDistance(position) <= radius * radius).ToArray();
        }
        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return OverlapSphere(position, radius, layerMask, queryTriggerInteraction).Length > 0;
        }
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // Bounds are axis-aligned, so a rotated query box becomes the larger box around it and
            // can return colliders outside the oriented box that Unity would test.
            var box = MeshBounds.Rotated(new Bounds(Vector3.zero, halfExtents * 2f), center, orientation);
            return LiveColliders().Where(c => Accepts(c, layerMask, queryTriggerInteraction) && c.bounds.Intersects(box)).ToArray();
        }
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents) { return OverlapBox(center, halfExtents, Quaternion.identity); }

        public static void IgnoreCollision(Collider collider1, Collider collider2) { IgnoreCollision(collider1, collider2, true); }
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
        {
            var p = new Pair(collider1, collider2);
            if (ignore) ignored.Add(p); else ignored.Remove(p);
        }
        public static bool GetIgnoreCollision(Collider collider1, Collider collider2) { return ignored.Contains(new Pair(collider1, collider2)); }
        public static void SyncTransforms() { }

        // Once per fixed step (from Engine.Step): bodies and agents move, then trigger messages go out.
        internal static void RunTriggers()
        {
            float dt = Time.deltaTime;
            bodies.RemoveAll(b => b.destroyed);
            foreach (Rigidbody b in bodies.ToArray())
                if (!b.destroyed && b.gameObject.activeInHierarchy && b.gameObject.inScene) b.Step(dt);
            AI.NavMeshAgent.StepAll(dt);
            ignored.RemoveWhere(p => p.a.destroyed || p.b.destroyed);

            Collider[] live = LiveColliders();
            var boxes = new Bounds[live.Length];
            var body = new Rigidbody[live.Length];
            for (int i = 0; i < live.Length; i++) { boxes[i] = live[i].bounds; body[i] = live[i].attachedRigidbody; }

            var now = new HashSet<Pair>(new PairComparer());
            foreach (var (i, j) in Candidates(boxes))
            {
                Collider a = live[i], b = live[j];
                // As in Unity: one side must be a trigger, one must have a rigidbody, and parts of one body never meet.
                if (!(a.isTrigger || b.isTrigger) || (body[i] == null && body[j] == null) || a.gameObject == b.gameObject) continue;
                if (body[i] != null && ReferenceEquals(body[i], body[j])) continue;
                if (!boxes[i].Intersects(boxes[j])) continue;
                var p = new Pair(a, b);
                if (!ignored.Contains(p)) now.Add(p);
            }

            HashSet<Pair> before = touching;
            touching = now;
            foreach (Pair p in now) Send(p, before.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
            // Like Unity, a collider that was disabled or destroyed sends no exit.
            foreach (Pair p in before)
                if (!now.Contains(p) && p.a.Live && p.b.Live) Send(p, "OnTriggerExit");
        }

        // Pairs of boxes that share a cell of a coarse grid (each pair once); very large boxes are paired with everything.
        static IEnumerable<(int, int)> Candidates(Bounds[] boxes)
        {
            const float cell = 8f;
            const int maxCells = 64;
            var grid = new Dictionary<(int, int, int), List<int>>();
            var big = new List<int>();
            for (int i = 0; i < boxes.Length; i++)
            {
                Vector3 lo = boxes[i].min / cell, hi = boxes[i].max / cell;
                int x0 = Mathf.FloorToInt(lo.x), y0 = Mathf.FloorToInt(lo.y), z0 = Mathf.FloorToInt(lo.z);
                int x1 = Mathf.FloorToInt(hi.x), y1 = Mathf.FloorToInt(hi.y), z1 = Mathf.FloorToInt(hi.z);
                if ((long)(x1 - x0 + 1) * (y1 - y0 + 1) * (z1 - z0 + 1) > maxCells) { big.Add(i); continue; }
                for (int x = x0; x <= x1; x++)
                    for (int y = y0; y <= y1; y++)
                        for (int z = z0; z <= z1; z++)
                        {
                            if (!grid.TryGetValue((x, y, z), out List<int> list)) grid[(x, y, z)] = list = new List<int>();
                            list.Add(i);
                        }
            }
            var seen = new HashSet<(int, int)>();
            foreach (List<int> list in grid.Values)
                for (int m = 0; m < list.Count; m++)
                    for (int n = m + 1; n < list.Count; n++)
                        if (seen.Add((list[m], list[n]))) yield return (list[m], list[n]);
            foreach (int i in big)
                for (int j = 0; j < boxes.Length; j++)
                    if (j != i && (!big.Contains(j) || j > i) && seen.Add((System.Math.Min(i, j), System.Math.Max(i, j)))) yield return (System.Math.Min(i, j), System.Math.Max(i, j));
        }

        // Each side hears about the other: the collider's object and, if different, its rigidbody's object.
        static void Send(Pair p, string message)
        {
            SendTo(p.a, p.b, message);
            SendTo(p.b, p.a, message);
        }
        static void SendTo(Collider self, Collider other, string message)
        {
            if (self.destroyed || other.destroyed) return;
            var targets = new List<GameObject> { self.gameObject };
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) targets.Add(body.gameObject);
            foreach (GameObject go in targets)
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb && !mb.destroyed) Lifecycle.Call(mb, message, other);
        }
    }
}
