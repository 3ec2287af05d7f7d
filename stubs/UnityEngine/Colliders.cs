// Stand-in for UnityEngine's colliders and bodies: Collider (as its world bounds), BoxCollider, SphereCollider,
// CapsuleCollider, MeshCollider and TerrainCollider (a box the host sizes), CharacterController (Move stops on
// top of colliders below and under colliders above) and Rigidbody (forces by ForceMode, gravity, velocity moving
// it each physics step with the same stops, slowed by its drag). No rotation dynamics, friction or side collisions.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    [Flags]
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Bounds bounds => WorldBounds();

        internal virtual Bounds WorldBounds() => new Bounds(transform.position, Vector3.zero);

        /// <summary>
        /// This is internal in this stub, so game scripts cannot read it, unlike Unity's public
        /// attachedRigidbody. It walks from this object up through its parents and returns the
        /// first Rigidbody found.
        /// </summary>
        internal Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t is not null; t = t._parent)
                    if (t.gameObject.GetComponent<Rigidbody>() is Rigidbody rb) return rb;
                return null;
            }
        }

        // the world box of a local box turned, scaled and placed by the transform
        internal Bounds Box(Vector3 center, Vector3 size)
        {
            Vector3 half = Vector3.Scale(size * 0.5f, Abs(transform.lossyScale));
            Quaternion r = transform.rotation;
            Vector3 ax = Abs(r * new Vector3(half.x, 0f, 0f)), ay = Abs(r * new Vector3(0f, half.y, 0f)), az = Abs(r * new Vector3(0f, 0f, half.z));
            return new Bounds(transform.TransformPoint(center), (ax + ay + az) * 2f);
        }
        // the world box of a capsule along local axis 0, 1 or 2 (X, Y, Z)
        internal Bounds Capsule(Vector3 center, float radius, float height, int direction)
        {
            Vector3 s = Abs(transform.lossyScale);
            float along = direction == 0 ? s.x : direction == 2 ? s.z : s.y;
            float across = direction == 0 ? Math.Max(s.y, s.z) : direction == 2 ? Math.Max(s.x, s.y) : Math.Max(s.x, s.z);
            float r = radius * across, half = Math.Max(height * along * 0.5f - r, 0f);
            Vector3 axis = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
            Vector3 segment = Abs(transform.rotation * axis) * half;
            return new Bounds(transform.TransformPoint(center), (segment + new Vector3(r, r, r)) * 2f);
        }
        internal static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Bounds WorldBounds() => Box(center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override Bounds WorldBounds()
        {
            Vector3 s = Abs(transform.lossyScale);
            float r = radius * Math.Max(s.x, Math.Max(s.y, s.z));
            return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f);
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
        internal override Bounds WorldBounds() => Capsule(center, radius, height, direction);
    }

    // The stand-in has no meshes: center and size (the host's side) give the mesh's box.
    public class MeshCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Bounds WorldBounds() => Box(center, size);
    }

    public sealed class TerrainData : Object
    {
        public Vector3 size { get; set; }
    }

    // A terrain is flat here: the box from the transform's position to position + terrainData.size.
    public class TerrainCollider : Collider
    {
        public TerrainData terrainData { get; set; }
        internal override Bounds WorldBounds()
        {
            Vector3 size = terrainData ? terrainData.size : Vector3.zero;
            return new Bounds(transform.position + size * 0.5f, size);
        }
    }

    public class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public float slopeLimit { get; set; } = 45f;
        public float stepOffset { get; set; } = 0.3f;
        public Vector3 velocity { get; private set; }
        public CollisionFlags collisionFlags { get; private set; }
        public bool isGrounded => (collisionFlags & CollisionFlags.Below) != 0;
        internal override Bounds WorldBounds() => Capsule(center, radius, height, 1);

        public CollisionFlags Move(Vector3 motion)
        {
            if (!enabled || !gameObject.activeInHierarchy) return CollisionFlags.None;
            Vector3 before = transform.position;
            collisionFlags = Physics.Move(transform, new Collider[] { this }, motion, Math.Max(stepOffset, Physics.Skin));
            velocity = Time.deltaTime > 0f ? (transform.position - before) / Time.deltaTime : Vector3.zero;
            return collisionFlags;
        }
    }

    public class Rigidbody : Component
    {
        Vector3 _acceleration, _velocityChange;
        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        /// <summary>
        /// Setting position moves the transform at once in this stub. In Unity, setting
        /// Rigidbody.position moves the body, and the transform follows only after the next physics
        /// step.
        /// </summary>
        public Vector3 position { get => transform.position; set => transform.position = value; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: _acceleration += force / mass; break;
                case ForceMode.Acceleration: _acceleration += force; break;
                case ForceMode.Impulse: _velocityChange += force / mass; break;
                case ForceMode.VelocityChange: _velocityChange += force; break;
            }
        }
        public void AddForce(float x, float y, float z, ForceMode mode) => AddForce(new Vector3(x, y, z), mode);
        public void AddRelativeForce(Vector3 force, ForceMode mode) => AddForce(transform.rotation * force, mode);
        public void AddRelativeForce(float x, float y, float z, ForceMode mode) => AddRelativeForce(new Vector3(x, y, z), mode);

        // one physics step: the forces added since the last step, gravity, then the move
        internal void Step(float dt)
        {
            Vector3 change = _velocityChange + _acceleration * dt;
            _velocityChange = _acceleration = Vector3.zero;
            if (isKinematic) return;
            velocity += change;
            if (useGravity) velocity += Physics.Gravity * dt;
            velocity *= Math.Max(0f, 1f - drag * dt);
            CollisionFlags flags = Physics.Move(transform, OwnColliders(), velocity * dt, Physics.Skin);
            if ((flags & CollisionFlags.Below) != 0 && velocity.y < 0f || (flags & CollisionFlags.Above) != 0 && velocity.y > 0f)
                velocity = new Vector3(velocity.x, 0f, velocity.z);
        }
        Collider[] OwnColliders()
        {
            var own = new System.Collections.Generic.List<Collider>();
            foreach (Collider c in GetComponentsInChildren<Collider>())
                if (c.enabled && !c.isTrigger && c.attachedRigidbody == this) own.Add(c);
            return own.ToArray();
        }
    }
}
