// Stand-in for Unity's physics step (the engine is not available here): trigger and collision messages between colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class PhysicsWorld
    {
        // Two colliders whose world bounds overlapped at a step, as a trigger pair or a collision pair.
        struct Touch
        {
            public Collider a, b;
            public bool trigger;

            public long Key
            {
                get
                {
                    int idA = a.GetInstanceID(), idB = b.GetInstanceID();
                    return ((long)Math.Min(idA, idB) << 32) | (uint)Math.Max(idA, idB);
                }
            }
        }

        static Dictionary<long, Touch> touching = new Dictionary<long, Touch>();

        // The enabled colliders of active objects.
        internal static List<Collider> Colliders()
        {
            List<Collider> colliders = new List<Collider>();
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                if (collider.enabled && collider.gameObject.activeInHierarchy)
                {
                    colliders.Add(collider);
                }
            }
            return colliders;
        }

        // Called by the frame loop once a frame, before Update. A pair counts when one of them has a Rigidbody
        // (on its object or a parent) and not both the same one; it is a trigger pair when either is a trigger.
        internal static void Step()
        {
            List<Collider> colliders = Colliders();
            Bounds[] bounds = new Bounds[colliders.Count];
            Rigidbody[] bodies = new Rigidbody[colliders.Count];
            for (int i = 0; i < colliders.Count; i++)
            {
                bounds[i] = colliders[i].bounds;
                bodies[i] = colliders[i].GetComponentInParent<Rigidbody>();
            }

            Dictionary<long, Touch> now = new Dictionary<long, Touch>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    if ((bodies[i] == null && bodies[j] == null) || bodies[i] == bodies[j] || !bounds[i].Intersects(bounds[j]))
                    {
                        continue;
                    }
                    Touch touch = new Touch { a = colliders[i], b = colliders[j], trigger = colliders[i].isTrigger || colliders[j].isTrigger };
                    now[touch.Key] = touch;
                }
            }

            foreach (Touch old in touching.Values)
            {
                if (!now.TryGetValue(old.Key, out Touch touch) || touch.trigger != old.trigger)
                {
                    Send(old, "Exit");
                }
            }
            foreach (Touch touch in now.Values)
            {
                Send(touch, touching.TryGetValue(touch.Key, out Touch old) && old.trigger == touch.trigger ? "Stay" : "Enter");
            }
            touching = now;
        }

        static void Send(Touch touch, string phase)
        {
            if (touch.trigger)
            {
                Deliver(touch.a, "OnTrigger" + phase, touch.b);
                Deliver(touch.b, "OnTrigger" + phase, touch.a);
            }
            else
            {
                Deliver(touch.a, "OnCollision" + phase, phase == "Exit" ? new Collision(touch.b, new ContactPoint[0]) : Hit(touch.a, touch.b));
                Deliver(touch.b, "OnCollision" + phase, phase == "Exit" ? new Collision(touch.a, new ContactPoint[0]) : Hit(touch.b, touch.a));
            }
        }

        static void Deliver(Collider receiver, string message, object value)
        {
            if (receiver != null)
            {
                receiver.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
            }
        }

        // One contact in the middle of the overlap, its normal along the axis of least depth, pointing from other to self.
        static Collision Hit(Collider self, Collider other)
        {
            Bounds a = self.bounds, b = other.bounds;
            Vector3 min = new Vector3(Math.Max(a.min.x, b.min.x), Math.Max(a.min.y, b.min.y), Math.Max(a.min.z, b.min.z));
            Vector3 max = new Vector3(Math.Min(a.max.x, b.max.x), Math.Min(a.max.y, b.max.y), Math.Min(a.max.z, b.max.z));
            Vector3 depth = max - min, away = a.center - b.center;
            Vector3 normal = depth.x <= depth.y && depth.x <= depth.z ? new Vector3(away.x < 0f ? -1f : 1f, 0f, 0f)
                : depth.y <= depth.z ? new Vector3(0f, away.y < 0f ? -1f : 1f, 0f)
                : new Vector3(0f, 0f, away.z < 0f ? -1f : 1f);
            return new Collision(other, new[] { new ContactPoint((min + max) * 0.5f, normal) });
        }
    }
}
