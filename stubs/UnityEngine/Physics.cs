// Stand-in for Unity's physics (the engine is not available here): box and sphere colliders, plain rigid bodies, raycasts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        // Axis-aligned, in world space.
        public Bounds bounds => WorldBounds();

        internal virtual Bounds WorldBounds() => new Bounds(transform.position, Vector3.zero);

        // Distance along the (normalised) direction to where the ray enters the shape; a ray that starts inside does not hit.
        internal virtual bool Raycast(Vector3 origin, Vector3 direction, out float distance)
        {
            distance = 0f;
            return false;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds WorldBounds()
        {
            Matrix4x4 m = transform.localToWorldMatrix;
            Vector3 half = size * 0.5f;
            Vector3 extents = new Vector3(
                Math.Abs(m.m00) * half.x + Math.Abs(m.m01) * half.y + Math.Abs(m.m02) * half.z,
                Math.Abs(m.m10) * half.x + Math.Abs(m.m11) * half.y + Math.Abs(m.m12) * half.z,
                Math.Abs(m.m20) * half.x + Math.Abs(m.m21) * half.y + Math.Abs(m.m22) * half.z);
            return new Bounds(m.MultiplyPoint3x4(center), extents * 2f);
        }

        // In the box's own space, where it is axis-aligned; distances along the ray stay the same.
        internal override bool Raycast(Vector3 origin, Vector3 direction, out float distance)
        {
            Matrix4x4 toLocal = transform.localToWorldMatrix.inverse;
            Vector3 o = toLocal.MultiplyPoint3x4(origin) - center, d = toLocal.MultiplyVector(direction), half = size * 0.5f;
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            Slab(o.x, d.x, half.x, ref enter, ref exit);
            Slab(o.y, d.y, half.y, ref enter, ref exit);
            Slab(o.z, d.z, half.z, ref enter, ref exit);
            distance = enter;
            return enter >= 0f && enter <= exit;
        }

        static void Slab(float origin, float direction, float half, ref float enter, ref float exit)
        {
            if (direction == 0f)
            {
                if (Math.Abs(origin) > half)
                {
                    exit = float.NegativeInfinity;
                }
                return;
            }
            float near = (-half - origin) / direction, far = (half - origin) / direction;
            enter = Math.Max(enter, Math.Min(near, far));
            exit = Math.Min(exit, Math.Max(near, far));
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        // The radius grows with the largest scale of the transform.
        void World(out Vector3 worldCenter, out float worldRadius)
        {
            Matrix4x4 m = transform.localToWorldMatrix;
            worldCenter = m.MultiplyPoint3x4(center);
            worldRadius = radius * Math.Max(m.GetColumn(0).magnitude, Math.Max(m.GetColumn(1).magnitude, m.GetColumn(2).magnitude));
        }

        internal override Bounds WorldBounds()
        {
            World(out Vector3 worldCenter, out float worldRadius);
            return new Bounds(worldCenter, Vector3.one * (worldRadius * 2f));
        }

        internal override bool Raycast(Vector3 origin, Vector3 direction, out float distance)
        {
            World(out Vector3 worldCenter, out float worldRadius);
            Vector3 offset = origin - worldCenter;
            float along = Vector3.Dot(offset, direction), outside = offset.sqrMagnitude - worldRadius * worldRadius, discriminant = along * along - outside;
            distance = -along - MathF.Sqrt(Math.Max(discriminant, 0f));
            return outside >= 0f && discriminant >= 0f && distance >= 0f;
        }
    }

    public enum ForceMode { Impulse = 1 }

    // Plain state: nothing moves it but the scripts.
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool useGravity { get; set; } = true;
        public Vector3 position => transform.position;
        public Quaternion rotation => transform.rotation;

        // An impulse on a body of mass 1.
        public void AddForce(Vector3 force, ForceMode mode) { velocity += force; }
        /// <summary>
        /// The position argument is ignored, so the force adds no spin. Unity also changes
        /// angularVelocity by the torque of the force about the centre of mass.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) { velocity += force; }
    }

    public class Collision
    {
        internal Collision(Collider collider, ContactPoint[] contacts)
        {
            this.collider = collider;
            this.contacts = contacts;
        }

        public Collider collider { get; }
        public ContactPoint[] contacts { get; }
    }

    public struct ContactPoint
    {
        internal ContactPoint(Vector3 point, Vector3 normal)
        {
            this.point = point;
            this.normal = normal;
        }

        public Vector3 point { get; }
        public Vector3 normal { get; }
    }

    public struct RaycastHit
    {
        internal RaycastHit(Collider collider, float distance, Vector3 point)
        {
            this.collider = collider;
            this.distance = distance;
            this.point = point;
        }

        public Collider collider { get; }
        public float distance { get; }
        public Vector3 point { get; }
    }

    // Rays hit triggers too, as in Unity 4.
    public class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            return RaycastAll(origin, direction, maxDistance, layerMask).Length > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            RaycastHit[] hits = RaycastAll(origin, direction, maxDistance, layerMask);
            hitInfo = default;
            foreach (RaycastHit hit in hits)
            {
                if (hitInfo.collider is null || hit.distance < hitInfo.distance)
                {
                    hitInfo = hit;
                }
            }
            return hits.Length > 0;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layermask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            Vector3 d = direction.normalized;
            foreach (Collider collider in PhysicsWorld.Colliders())
            {
                if ((layermask & (1 << collider.gameObject.layer)) != 0 && collider.Raycast(origin, d, out float distance) && distance <= maxDistance)
                {
                    hits.Add(new RaycastHit(collider, distance, origin + d * distance));
                }
            }
            return hits.ToArray();
        }
    }
}
