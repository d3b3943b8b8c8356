// Stand-in for the Unity engine's 2D physics, written from the game's calls: colliders as their bounds,
// trigger messages between overlapping enabled colliders where one is a trigger and a Rigidbody2D takes
// part, and rigidbodies moved by their velocity.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic,
        Kinematic,
        Static
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody2D>(); }
        }

        public Bounds bounds
        {
            get
            {
                Rect r = WorldRect();
                return new Bounds(new Vector3(r.x + r.width / 2f, r.y + r.height / 2f, 0f), new Vector3(r.width, r.height, 0f));
            }
        }

        internal virtual Rect LocalRect()
        {
            return new Rect(offset.x, offset.y, 0f, 0f);
        }

        /// <summary>
        /// Contacts are tested on this axis-aligned rectangle, so a circle or polygon meets others
        /// wherever its box does, while Unity tests the true shapes.
        /// </summary>
        internal Rect WorldRect()
        {
            Rect local = LocalRect();
            Vector3 a = transform.TransformPoint(new Vector3(local.xMin, local.yMin, 0f));
            Vector3 b = transform.TransformPoint(new Vector3(local.xMax, local.yMax, 0f));
            return Rect.MinMaxRect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y));
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Rect LocalRect()
        {
            return new Rect(offset.x - size.x / 2f, offset.y - size.y / 2f, size.x, size.y);
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Rect LocalRect()
        {
            return new Rect(offset.x - radius, offset.y - radius, radius * 2f, radius * 2f);
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];

        internal override Rect LocalRect()
        {
            if (points.Length == 0)
            {
                return base.LocalRect();
            }
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            foreach (Vector2 p in points)
            {
                minX = Mathf.Min(minX, p.x + offset.x);
                minY = Mathf.Min(minY, p.y + offset.y);
                maxX = Mathf.Max(maxX, p.x + offset.x);
                maxY = Mathf.Max(maxY, p.y + offset.y);
            }
            return Rect.MinMaxRect(minX, minY, maxX, maxY);
        }
    }

    // Merges the other colliders of its object: its bounds are theirs together.
    public class CompositeCollider2D : Collider2D
    {
        /// <summary>
        /// Every other collider of the object is merged here and each still acts alone as well,
        /// while Unity merges only colliders set to be used by the composite, which then stop
        /// acting alone.
        /// </summary>
        internal override Rect LocalRect()
        {
            Rect merged = base.LocalRect();
            bool found = false;
            foreach (Collider2D collider in GetComponents<Collider2D>())
            {
                if (collider == this)
                {
                    continue;
                }
                Rect r = collider.LocalRect();
                merged = found ? Rect.MinMaxRect(Mathf.Min(merged.xMin, r.xMin), Mathf.Min(merged.yMin, r.yMin), Mathf.Max(merged.xMax, r.xMax), Mathf.Max(merged.yMax, r.yMax)) : r;
                found = true;
            }
            return merged;
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1f;
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        /// <summary>
        /// A field of its own here, while in Unity isKinematic reads and sets bodyType, so changing
        /// one changes the other.
        /// </summary>
        public bool isKinematic;
        public bool simulated = true;
        public bool useAutoMass;
        public float mass = 1f;

        public void AddForce(Vector2 force)
        {
            // All of force/mass goes into velocity at once, as with ForceMode2D.Impulse, while
            // Unity's default Force mode adds force/mass times the step.
            velocity = velocity + force / mass;
        }
    }

    public struct JointAngleLimits2D
    {
        public float min;
        public float max;
    }

    public class HingeJoint2D : Behaviour
    {
        public Vector2 anchor;
        public JointAngleLimits2D limits;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0f, -9.81f);
        static readonly HashSet<KeyValuePair<Collider2D, Collider2D>> touching = new HashSet<KeyValuePair<Collider2D, Collider2D>>();
        static readonly HashSet<KeyValuePair<Collider2D, Collider2D>> ignored = new HashSet<KeyValuePair<Collider2D, Collider2D>>();

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2)
        {
            ignored.Add(new KeyValuePair<Collider2D, Collider2D>(collider1, collider2));
            ignored.Add(new KeyValuePair<Collider2D, Collider2D>(collider2, collider1));
        }

        internal static void Simulate(float step)
        {
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                if (!body.simulated)
                {
                    continue;
                }
                if (body.bodyType == RigidbodyType2D.Dynamic && !body.isKinematic)
                {
                    body.velocity = body.velocity + gravity * body.gravityScale * step;
                }
                // Bodies only move by their velocity; solid colliders never stop or push them and
                // no collision messages are sent, unlike Unity.
                if (body.bodyType != RigidbodyType2D.Static)
                {
                    body.transform.position = body.transform.position + (Vector3)(body.velocity * step);
                }
            }
            List<Collider2D> colliders = new List<Collider2D>();
            foreach (Collider2D collider in Object.FindObjectsOfType<Collider2D>())
            {
                if (collider.enabled)
                {
                    colliders.Add(collider);
                }
            }
            HashSet<KeyValuePair<Collider2D, Collider2D>> now = new HashSet<KeyValuePair<Collider2D, Collider2D>>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i];
                    Collider2D b = colliders[j];
                    // Layers are not checked here, while Unity also skips pairs whose layers
                    // ignore each other in the 2D collision matrix.
                    if (!(a.isTrigger || b.isTrigger) || !Simulated(a) || !Simulated(b) || (a.attachedRigidbody == null && b.attachedRigidbody == null) || a.gameObject == b.gameObject)
                    {
                        continue;
                    }
                    KeyValuePair<Collider2D, Collider2D> pair = new KeyValuePair<Collider2D, Collider2D>(a, b);
                    if (ignored.Contains(pair) || !a.WorldRect().Overlaps(b.WorldRect()))
                    {
                        continue;
                    }
                    now.Add(pair);
                    Send(pair, touching.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
                }
            }
            foreach (KeyValuePair<Collider2D, Collider2D> pair in new List<KeyValuePair<Collider2D, Collider2D>>(touching))
            {
                if (!now.Contains(pair))
                {
                    if (pair.Key && pair.Value)
                    {
                        Send(pair, "OnTriggerExit2D");
                    }
                }
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        // A destroyed collider ends its contacts with exit messages to both sides, as Unity does by default
        // (Physics2D.callbacksOnDisable).
        internal static void ExitDestroyed(List<Component> components)
        {
            foreach (KeyValuePair<Collider2D, Collider2D> pair in new List<KeyValuePair<Collider2D, Collider2D>>(touching))
            {
                if (components.Contains(pair.Key) || components.Contains(pair.Value))
                {
                    touching.Remove(pair);
                    Send(pair, "OnTriggerExit2D");
                }
            }
        }

        static bool Simulated(Collider2D collider)
        {
            Rigidbody2D body = collider.attachedRigidbody;
            return body == null || body.simulated;
        }

        static void Send(KeyValuePair<Collider2D, Collider2D> pair, string message)
        {
            if (pair.Key && pair.Value)
            {
                Engine.SendMessageToObject(pair.Key.gameObject, message, pair.Value);
            }
            if (pair.Key && pair.Value)
            {
                Engine.SendMessageToObject(pair.Value.gameObject, message, pair.Key);
            }
        }
    }
}
