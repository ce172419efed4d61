// Engine stand-in (UnityEngine): colliders (world AABBs), Rigidbody, raycasts and the trigger/collision step.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>The Rigidbody on this object or the nearest parent.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.m_Parent)
                {
                    var rb = t.m_GameObject.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        /// <summary>World axis-aligned bounds of the shape.</summary>
        public Bounds bounds
        {
            get { GetWorldBounds(out var min, out var max); var b = new Bounds(); b.SetMinMax(min, max); return b; }
        }

        /// <summary>
        /// Every shape is reduced to a world axis-aligned box here; a collider type that does not
        /// override this becomes a zero-size box at its transform position, where Unity uses the
        /// real shape.
        /// </summary>
        internal virtual void GetWorldBounds(out Vector3 min, out Vector3 max) { min = max = transform.position; }

        /// <summary>AABB of local points carried to world space.</summary>
        internal void BoundsOfLocalBox(Vector3 center, Vector3 size, out Vector3 min, out Vector3 max)
        {
            LocalBoxToWorld(transform, center, size, out min, out max);
        }
        internal static void LocalBoxToWorld(Transform transform, Vector3 center, Vector3 size, out Vector3 min, out Vector3 max)
        {
            Vector3 h = size * 0.5f;
            min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            for (int i = 0; i < 8; i++)
            {
                var p = transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z));
                min = Vector3.Min(min, p);
                max = Vector3.Max(max, p);
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;
        internal override void GetWorldBounds(out Vector3 min, out Vector3 max) { BoundsOfLocalBox(center, size, out min, out max); }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
        internal override void GetWorldBounds(out Vector3 min, out Vector3 max)
        {
            Vector3 s = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            Vector3 c = transform.TransformPoint(center);
            min = c - new Vector3(r, r, r);
            max = c + new Vector3(r, r, r);
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        /// <summary>0 = X, 1 = Y, 2 = Z.</summary>
        public int direction { get; set; } = 1;
        internal override void GetWorldBounds(out Vector3 min, out Vector3 max)
        {
            Vector3 s = transform.lossyScale;
            float sx = Mathf.Abs(s.x), sy = Mathf.Abs(s.y), sz = Mathf.Abs(s.z);
            Vector3 axis; float axisScale, otherScale;
            switch (direction)
            {
                case 0: axis = Vector3.right; axisScale = sx; otherScale = Mathf.Max(sy, sz); break;
                case 2: axis = Vector3.forward; axisScale = sz; otherScale = Mathf.Max(sx, sy); break;
                default: axis = Vector3.up; axisScale = sy; otherScale = Mathf.Max(sx, sz); break;
            }
            float r = radius * otherScale;
            float half = Mathf.Max(height * axisScale * 0.5f - r, 0f);
            Vector3 c = transform.TransformPoint(center);
            Vector3 d = transform.rotation * axis * half;
            Vector3 rr = new Vector3(r, r, r);
            min = Vector3.Min(c - d, c + d) - rr;
            max = Vector3.Max(c - d, c + d) + rr;
        }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public bool detectCollisions { get; set; } = true;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        /// <summary>
        /// Moves the transform at once, unlike Unity, where MovePosition and MoveRotation take
        /// effect during the next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) { transform.position = position; }
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
    }

    /// <summary>
    /// Exposes no public distance, unlike Unity's RaycastHit; the ray distance is kept only in
    /// m_Distance.
    /// </summary>
    public struct RaycastHit
    {
        internal Vector3 m_Point, m_Normal;
        internal float m_Distance;
        internal Collider m_Collider;
        public Vector3 point { get { return m_Point; } set { m_Point = value; } }
        public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
        public Collider collider { get { return m_Collider; } }
        public Transform transform { get { return m_Collider == null ? null : m_Collider.transform; } }
    }

    /// <summary>
    /// Has no public point, normal or collider accessors, unlike Unity's ContactPoint.
    /// </summary>
    public struct ContactPoint
    {
        internal Vector3 m_Point, m_Normal;
        internal Collider m_This, m_Other;
    }

    /// <summary>A collision as one side sees it: the fields describe the other side.</summary>
    public class Collision
    {
        /// <summary>
        /// Unlike Unity's Collision, no collider, rigidbody, transform or relativeVelocity is
        /// public here; only gameObject and contacts are.
        /// </summary>
        internal Collider m_Collider;
        internal Rigidbody m_Rigidbody;
        internal ContactPoint[] m_Contacts = new ContactPoint[0];
        public GameObject gameObject { get { return m_Collider == null ? null : m_Collider.gameObject; } }
        public ContactPoint[] contacts { get { return m_Contacts; } }
    }

    public struct LayerMask
    {
        static readonly string[] s_Names = new string[32];
        static LayerMask() { Reset(); }

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < 32; i++) if (s_Names[i] != null && s_Names[i] == layerName) return i;
            return -1;
        }

        internal static void SetName(int layer, string name) { if (layer >= 0 && layer < 32) s_Names[layer] = name; }
        internal static void Reset()
        {
            Array.Clear(s_Names, 0, 32);
            s_Names[0] = "Default"; s_Names[1] = "TransparentFX"; s_Names[2] = "Ignore Raycast"; s_Names[4] = "Water"; s_Names[5] = "UI";
        }
    }

    public sealed class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        /// <summary>When false, raycasts skip trigger colliders.</summary>
        public static bool queriesHitTriggers { get; set; } = true;

        static readonly bool[,] s_IgnoreLayers = new bool[32, 32];
        static readonly HashSet<long> s_IgnorePairs = new HashSet<long>();

        public static void IgnoreLayerCollision(int layer1, int layer2) { IgnoreLayerCollision(layer1, layer2, true); }
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31) { Debug.LogError("Layer numbers must be between 0 and 31."); return; }
            s_IgnoreLayers[layer1, layer2] = s_IgnoreLayers[layer2, layer1] = ignore;
        }

        // ---- raycasts ----
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
        {
            var hits = Cast(origin, direction, distance, layerMask);
            hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
            return hits.Count > 0;
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) { return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask); }

        public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray.origin, ray.direction, float.PositiveInfinity, DefaultRaycastLayers); }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask) { return Cast(origin, direction, distance, layerMask).ToArray(); }

        internal static bool IsLive(Collider c, bool forQuery)
        {
            if (c.m_Destroyed || !c.enabled) return false;
            var go = c.m_GameObject;
            if (go.m_IsPrefab || !go.activeInHierarchy) return false;
            return !forQuery || queriesHitTriggers || !c.isTrigger;
        }

        /// <summary>Hits nearest first. A collider whose box holds the origin is not hit (like PhysX).</summary>
        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            if (direction.sqrMagnitude < 1e-20f) return hits;
            Vector3 dir = direction.normalized;
            foreach (var comp in Engine.s_Components.ToArray())
            {
                if (!(comp is Collider c) || !IsLive(c, true) || ((layerMask >> c.m_GameObject.layer) & 1) == 0) continue;
                if (CastOne(c, origin, dir, maxDistance, out var hit)) hits.Add(hit);
            }
            // Sorting makes RaycastAll return hits nearest first, an order Unity does not promise
            // for its RaycastAll.
            hits.Sort((a, b) => a.m_Distance.CompareTo(b.m_Distance));
            return hits;
        }

        internal static bool CastOne(Collider c, Vector3 origin, Vector3 dir, float maxDistance, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            // The ray is tested against this axis-aligned box, so spheres, capsules and rotated
            // boxes are hit on their bounds with a face normal, not on their real surface as in
            // Unity.
            c.GetWorldBounds(out var min, out var max);
            float[] o = { origin.x, origin.y, origin.z }, d = { dir.x, dir.y, dir.z };
            float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
            if (o[0] > lo[0] && o[0] < hi[0] && o[1] > lo[1] && o[1] < hi[1] && o[2] > lo[2] && o[2] < hi[2]) return false;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = -1; float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-12f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                float near = Math.Min(t1, t2), far = Math.Max(t1, t2);
                if (near > tmin) { tmin = near; axis = i; sign = d[i] > 0 ? -1f : 1f; }
                if (far < tmax) tmax = far;
            }
            if (tmin > tmax || tmax < 0f) return false;
            float t = Math.Max(tmin, 0f);
            if (t > maxDistance) return false;
            Vector3 normal = axis == 0 ? new Vector3(sign, 0, 0) : axis == 1 ? new Vector3(0, sign, 0) : axis == 2 ? new Vector3(0, 0, sign) : -dir;
            hit = new RaycastHit { m_Point = origin + dir * t, m_Normal = normal, m_Distance = t, m_Collider = c };
            return true;
        }

        // ---- the step: triggers and collisions between overlapping boxes ----
        sealed class Contact
        {
            public Collider A, B;
            public Rigidbody RA, RB;
            public bool Trigger;
            public Vector3 Min, Max; // overlap box
        }
        static Dictionary<long, Contact> s_Contacts = new Dictionary<long, Contact>();

        static long PairKey(Collider a, Collider b)
        {
            long x = a.m_InstanceID, y = b.m_InstanceID;
            return x < y ? (x << 32) | (uint)y : (y << 32) | (uint)x;
        }

        /// <summary>One fixed step: finds overlapping pairs (one side with a Rigidbody), works out Enter/Stay/Exit,
        /// then sends them all.</summary>
        internal static void Step()
        {
            // This step only detects overlaps and moves nothing, where Unity's simulation also
            // separates colliding bodies and applies gravity.
            var cols = new List<Collider>();
            foreach (var comp in Engine.s_Components)
                if (comp is Collider c && IsLive(c, false)) cols.Add(c);
            int n = cols.Count;
            var min = new Vector3[n]; var max = new Vector3[n]; var rbs = new Rigidbody[n];
            var bodies = new List<int>();
            for (int i = 0; i < n; i++)
            {
                cols[i].GetWorldBounds(out min[i], out max[i]);
                var rb = cols[i].attachedRigidbody;
                if (rb != null && rb.detectCollisions) { rbs[i] = rb; bodies.Add(i); }
            }

            var current = new Dictionary<long, Contact>();
            foreach (int i in bodies)
                for (int j = 0; j < n; j++)
                {
                    if (i == j || (rbs[j] != null && j < i) || ReferenceEquals(rbs[i], rbs[j])) continue;
                    if (s_IgnoreLayers[cols[i].m_GameObject.layer & 31, cols[j].m_GameObject.layer & 31]) continue;
                    if (!(min[i].x < max[j].x && max[i].x > min[j].x && min[i].y < max[j].y && max[i].y > min[j].y && min[i].z < max[j].z && max[i].z > min[j].z)) continue;
                    bool trigger = cols[i].isTrigger || cols[j].isTrigger;
                    if (!trigger && !(Dynamic(rbs[i]) || Dynamic(rbs[j]))) continue;
                    long key = PairKey(cols[i], cols[j]);
                    if (s_IgnorePairs.Contains(key)) continue;
                    int a = cols[i].m_Order < cols[j].m_Order ? i : j, b = a == i ? j : i;
                    current[key] = new Contact
                    {
                        A = cols[a], B = cols[b], RA = rbs[a], RB = rbs[b], Trigger = trigger,
                        Min = Vector3.Max(min[a], min[b]), Max = Vector3.Min(max[a], max[b]),
                    };
                }

            var events = new List<Action>();
            foreach (var kv in current)
            {
                s_Contacts.TryGetValue(kv.Key, out var old);
                if (old != null && old.Trigger == kv.Value.Trigger) events.Add(Event(kv.Value, "Stay"));
                else
                {
                    if (old != null) events.Add(Event(old, "Exit"));
                    events.Add(Event(kv.Value, "Enter"));
                }
            }
            foreach (var kv in s_Contacts)
                if (!current.ContainsKey(kv.Key) && !kv.Value.A.m_Destroyed && !kv.Value.B.m_Destroyed)
                    events.Add(Event(kv.Value, "Exit"));
            s_Contacts = current;
            foreach (var e in events) e();
        }

        static bool Dynamic(Rigidbody rb) { return rb != null && !rb.isKinematic; }

        static Action Event(Contact c, string phase)
        {
            if (c.Trigger)
            {
                string msg = "OnTrigger" + phase;
                return () => { Deliver(c.A, c.RA, msg, c.B); Deliver(c.B, c.RB, msg, c.A); };
            }
            else
            {
                string msg = "OnCollision" + phase;
                Collision forA = MakeCollision(c, c.A, c.B, c.RB, phase), forB = MakeCollision(c, c.B, c.A, c.RA, phase);
                return () => { Deliver(c.A, c.RA, msg, forA); Deliver(c.B, c.RB, msg, forB); };
            }
        }

        static Collision MakeCollision(Contact c, Collider self, Collider other, Rigidbody otherRb, string phase)
        {
            var col = new Collision { m_Collider = other, m_Rigidbody = otherRb };
            if (phase == "Exit") return col;
            Vector3 size = c.Max - c.Min;
            Vector3 from = other.bounds.center, to = self.bounds.center;
            Vector3 normal;
            if (size.x <= size.y && size.x <= size.z) normal = new Vector3(to.x >= from.x ? 1 : -1, 0, 0);
            else if (size.y <= size.z) normal = new Vector3(0, to.y >= from.y ? 1 : -1, 0);
            else normal = new Vector3(0, 0, to.z >= from.z ? 1 : -1);
            // One contact at the centre of the overlap box, with its normal along the axis of
            // least overlap, replaces the contact points Unity computes on the actual shapes.
            col.m_Contacts = new[] { new ContactPoint { m_Point = (c.Min + c.Max) * 0.5f, m_Normal = normal, m_This = self, m_Other = other } };
            return col;
        }

        /// <summary>To the collider's own object and, when its Rigidbody lives elsewhere, to that object too.</summary>
        static void Deliver(Collider self, Rigidbody rb, string msg, object arg)
        {
            Messages.SendToObject(self.m_GameObject, msg, arg);
            if (rb != null && !ReferenceEquals(rb.m_GameObject, self.m_GameObject)) Messages.SendToObject(rb.m_GameObject, msg, arg);
        }

        internal static void Reset()
        {
            Array.Clear(s_IgnoreLayers, 0, s_IgnoreLayers.Length);
            s_IgnorePairs.Clear();
            s_Contacts = new Dictionary<long, Contact>();
            queriesHitTriggers = true;
            gravity = new Vector3(0f, -9.81f, 0f);
        }
    }
}
