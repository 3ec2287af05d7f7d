// Stand-in for UnityEngine's physics: Physics and PhysicsScene queries (Raycast, SphereCast, Linecast, OverlapSphere)
// tested against the colliders' world bounds, RaycastHit, LayerMask with a fixed layer table, QueryTriggerInteraction;
// and the physics step: rigidbodies move, then trigger overlaps are reported (OnTriggerEnter/Stay/Exit) to the
// behaviours of both objects, but for pairs of layers the project's collision matrix (IgnoreLayerCollision) keeps apart.
// A PhysicsScene of null is the default one: every loaded scene without local physics.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
    }

    public struct LayerMask
    {
        // Unity's built-in layers, then the game's layers (those its code names) from 6 up
        static readonly string[] _layers =
        {
            "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", "AI_Navigation", "CreepObject",
            "Cull Object Render", "Ground", "Interactable", "ItemObject", "OffMeshLink", "PlayerObject", "Player_TriggerCollider",
        };
        [SerializeField] int m_Bits;

        public int value { get => m_Bits; set => m_Bits = value; }
        public static implicit operator int(LayerMask mask) => mask.m_Bits;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Bits = intVal };

        public static int NameToLayer(string layerName) => layerName is null ? -1 : Array.IndexOf(_layers, layerName);
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }

    public static class Physics
    {
        internal const float Skin = 1e-3f;
        internal static readonly Vector3 Gravity = new Vector3(0f, -9.81f, 0f);
        static HashSet<(Collider, Collider)> _overlaps = new HashSet<(Collider, Collider)>();
        static readonly HashSet<(int, int)> _ignoredLayers = new HashSet<(int, int)>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) { _ignoredLayers.Add((layer1, layer2)); _ignoredLayers.Add((layer2, layer1)); }
            else { _ignoredLayers.Remove((layer1, layer2)); _ignoredLayers.Remove((layer2, layer1)); }
        }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => _ignoredLayers.Contains((layer1, layer2));

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
            => default(PhysicsScene).Raycast(origin, direction, out hitInfo, maxDistance, layerMask);
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
            => default(PhysicsScene).SphereCast(origin, radius, direction, out hitInfo, maxDistance, layerMask);
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
            => Cast(null, start, 0f, end - start, out hitInfo, (end - start).magnitude, layerMask, queryTriggerInteraction);
        /// <summary>
        /// This stub tests the sphere against each collider's world-axis bounds, so it also finds
        /// colliders whose box lies within the radius but whose shape does not; Unity tests each
        /// collider's actual shape.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            var found = new List<Collider>();
            foreach (Collider c in Colliders(null, layerMask, QueryTriggerInteraction.UseGlobal))
                if (c.bounds.SqrDistance(position) <= radius * radius) found.Add(c);
            return found.ToArray();
        }

        // ---- the colliders a query or the step sees ----
        internal static SceneData PhysicsSceneOf(GameObject go) => go._scene is not null && go._scene.localPhysics ? go._scene : null;
        // enabled colliders on active objects of loaded scenes; one scaled to nothing on an axis has no shape
        static IEnumerable<Collider> AllColliders()
        {
            foreach (GameObject go in Engine.AllGameObjects())
            {
                if (!go._components.Exists(c => c is Collider)) continue;
                Vector3 scale = go.activeInHierarchy ? go.transform.lossyScale : Vector3.zero;
                if (scale.x == 0f || scale.y == 0f || scale.z == 0f) continue;
                foreach (Component c in go._components.ToArray())
                    if (c is Collider collider && collider.enabled && !collider._destroyed) yield return collider;
            }
        }
        internal static IEnumerable<Collider> Colliders(SceneData scene, int layerMask, QueryTriggerInteraction query)
        {
            foreach (Collider c in AllColliders())
                if (PhysicsSceneOf(c.gameObject) == scene && (layerMask & (1 << c.gameObject.layer)) != 0
                    && !(c.isTrigger && query == QueryTriggerInteraction.Ignore)) yield return c;
        }

        // ---- ray and sphere casts: the nearest box (grown by the radius) the ray enters; none that holds the start ----
        internal static bool Cast(SceneData scene, Vector3 origin, float radius, Vector3 direction, out RaycastHit hit,
            float maxDistance, int layerMask, QueryTriggerInteraction query)
        {
            hit = default;
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero) return false;
            float best = maxDistance;
            foreach (Collider c in Colliders(scene, layerMask, query))
            {
                // This stub sweeps every collider as its world-axis bounds grown by the radius, so
                // spheres, capsules and rotated boxes are hit as boxes, and a sphere cast meets
                // sharp corners; Unity sweeps against each collider's real shape.
                Bounds b = c.bounds, grown = b;
                grown.extents += new Vector3(radius, radius, radius);
                if (!Enter(origin, dir, grown, out float distance, out Vector3 normal) || distance > best) continue;
                best = distance;
                Vector3 at = origin + dir * distance;
                hit = new RaycastHit { point = radius > 0f ? b.ClosestPoint(at) : at, normal = normal, distance = distance, collider = c };
            }
            return hit.collider is not null;
        }
        static bool Enter(Vector3 o, Vector3 d, Bounds b, out float distance, out Vector3 normal)
        {
            float t0 = float.NegativeInfinity, t1 = float.PositiveInfinity;
            normal = Vector3.zero;
            Vector3 lo = b.min, hi = b.max;
            bool inSlabs = Slab(o.x, d.x, lo.x, hi.x, Vector3.right, ref t0, ref t1, ref normal)
                && Slab(o.y, d.y, lo.y, hi.y, Vector3.up, ref t0, ref t1, ref normal)
                && Slab(o.z, d.z, lo.z, hi.z, Vector3.forward, ref t0, ref t1, ref normal);
            distance = Math.Max(t0, 0f);
            return inSlabs && t0 >= -Skin && t0 <= t1;
        }
        static bool Slab(float o, float d, float lo, float hi, Vector3 axis, ref float t0, ref float t1, ref Vector3 normal)
        {
            if (Math.Abs(d) < 1e-8f) return o >= lo && o <= hi;
            float a = (lo - o) / d, b = (hi - o) / d;
            Vector3 face = -axis;
            if (a > b) { (a, b) = (b, a); face = axis; }
            if (a > t0) { t0 = a; normal = face; }
            t1 = Math.Min(t1, b);
            return true;
        }

        // ---- moving a controller or body: sideways freely, then down onto the highest top within reach
        // (up to stepOffset above its bottom), or up to the lowest bottom above ----
        internal static CollisionFlags Move(Transform mover, Collider[] own, Vector3 motion, float stepOffset)
        {
            // Horizontal motion is never blocked in this stub and passes through walls; Unity's
            // CharacterController stops at or slides along colliders in its path sideways as well
            // as vertically.
            mover.position += new Vector3(motion.x, 0f, motion.z);
            if (motion.y == 0f || own.Length == 0)
            {
                mover.position += new Vector3(0f, motion.y, 0f);
                return CollisionFlags.None;
            }
            Bounds box = own[0].bounds;
            foreach (Collider c in own) box.Encapsulate(c.bounds);
            float dy = motion.y;
            CollisionFlags flags = CollisionFlags.None;
            foreach (Collider c in Colliders(PhysicsSceneOf(mover.gameObject), ~0, QueryTriggerInteraction.Ignore))
            {
                if (IsIn(c.transform, mover) || GetIgnoreLayerCollision(c.gameObject.layer, mover.gameObject.layer)) continue;
                Bounds other = c.bounds;
                if (box.min.x >= other.max.x || box.max.x <= other.min.x || box.min.z >= other.max.z || box.max.z <= other.min.z) continue;
                float top = other.max.y - box.min.y, bottom = other.min.y - box.max.y;
                if (motion.y < 0f && top <= stepOffset && top >= dy) { dy = top; flags = CollisionFlags.Below; }
                if (motion.y > 0f && bottom >= -Skin && bottom <= dy) { dy = bottom; flags = CollisionFlags.Above; }
            }
            mover.position += new Vector3(0f, dy, 0f);
            return flags;
        }
        static bool IsIn(Transform t, Transform root)
        {
            for (; t is not null; t = t._parent) if (t == (object)root) return true;
            return false;
        }

        // ---- the step ----
        internal static void Simulate()
        {
            foreach (GameObject go in Engine.AllGameObjects())
                if (go.activeInHierarchy && go.GetComponent<Rigidbody>() is Rigidbody rb) rb.Step(Time.deltaTime);
            ReportTriggers();
        }

        // A pair overlaps when one is a trigger, both are enabled on active objects (different ones, not of one
        // rigidbody) in the same physics scene, and their bounds meet.
        static void ReportTriggers()
        {
            var all = new List<Collider>(AllColliders());
            var boxes = new Bounds[all.Count];
            for (int i = 0; i < all.Count; i++) boxes[i] = all[i].bounds;
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
            {
                if (!all[i].isTrigger) continue;
                for (int j = 0; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    // In this stub a pair counts with no Rigidbody on either collider; Unity sends
                    // trigger messages only when at least one of the two has a Rigidbody or is a
                    // CharacterController.
                    if (b.isTrigger && j <= i || a.gameObject == b.gameObject || !boxes[i].Intersects(boxes[j])) continue;
                    if (GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer)) continue;
                    if (PhysicsSceneOf(a.gameObject) != PhysicsSceneOf(b.gameObject)) continue;
                    Rigidbody ra = a.attachedRigidbody;
                    if (ra is not null && ra == (object)b.attachedRigidbody) continue;
                    now.Add(a._instanceId < b._instanceId ? (a, b) : (b, a));
                }
            }
            HashSet<(Collider, Collider)> before = _overlaps;
            _overlaps = now;
            foreach (var pair in now) Report(pair, before.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var pair in before) if (!now.Contains(pair)) Report(pair, "OnTriggerExit");
        }
        static void Report((Collider a, Collider b) pair, string message)
        {
            Send(pair.a, message, pair.b);
            Send(pair.b, message, pair.a);
        }
        // to the behaviours of the collider's object, and of its rigidbody's object when that is another
        static void Send(Collider self, string message, Collider other)
        {
            GameObject go = self.gameObject;
            Rigidbody rb = self.attachedRigidbody;
            SendTo(go, message, other);
            if (rb is not null && rb.gameObject != go) SendTo(rb.gameObject, message, other);
        }
        static void SendTo(GameObject go, string message, Collider other)
        {
            if (go is null || go._destroyed) return;
            // Disabled behaviours get no trigger messages in this stub; Unity sends
            // OnTriggerEnter, OnTriggerStay and OnTriggerExit to disabled MonoBehaviours too.
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                if (!mb._destroyed && mb.isActiveAndEnabled) Engine.Call(mb, message, other);
        }
    }

    public struct PhysicsScene
    {
        internal readonly SceneData _scene;
        internal PhysicsScene(SceneData scene) { _scene = scene; }

        public bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Physics.Cast(_scene, origin, 0f, direction, out _, maxDistance, layerMask, queryTriggerInteraction);
        public bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Physics.Cast(_scene, origin, 0f, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        public bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Physics.Cast(_scene, origin, radius, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        public int OverlapSphere(Vector3 position, float radius, Collider[] results, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            int count = 0;
            foreach (Collider c in Physics.Colliders(_scene, layerMask, queryTriggerInteraction))
                if (count < results.Length && c.bounds.SqrDistance(position) <= radius * radius) results[count++] = c;
            return count;
        }
    }
}
