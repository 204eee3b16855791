// A stand-in for the Unity engine: 2D physics with boxes only. Dynamic bodies fall and are pushed out
// of solid boxes; overlapping boxes get contact messages; rays find the nearest box on a layer.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force,
        Impulse
    }

    /// <summary>
    /// Unity also has a Static body type, but this stub has only Dynamic and Kinematic.
    /// </summary>
    public enum RigidbodyType2D
    {
        Dynamic,
        Kinematic
    }

    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType;
        public float mass = 1f;
        public float gravityScale = 1f;
        public Vector2 linearVelocity;
        private Vector2 _force;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse)
                linearVelocity += force * (1f / mass);
            else
                _force += force;
        }

        // A kinematic body only moves by its velocity.
        internal void Simulate(float dt)
        {
            if (bodyType == RigidbodyType2D.Dynamic)
            {
                linearVelocity += (Physics2D.gravity * gravityScale + _force * (1f / mass)) * dt;
                _force = Vector2.zero;
            }
            position += linearVelocity * dt;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        /// <summary>
        /// Only this object's own Rigidbody2D is found here, while Unity also returns one found on
        /// a parent.
        /// </summary>
        public Rigidbody2D attachedRigidbody => GetComponent<Rigidbody2D>();
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);
        public Vector2 offset;

        /// <summary>
        /// Rotation and scale are ignored here, while in Unity the box follows the transform's
        /// scale and rotation.
        /// </summary>
        internal Vector2 center => (Vector2)transform.position + offset;
    }

    public class Collision2D
    {
        internal Collision2D(Collider2D other)
        {
            collider = other;
        }

        public Collider2D collider { get; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float distance;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0f, -9.81f);
        private static HashSet<(BoxCollider2D, BoxCollider2D)> _touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();

        /// <summary>The nearest box on a mask layer that the segment crosses; direction is a unit vector.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var hit = new RaycastHit2D();
            foreach (var box in Boxes().Where(b => (layerMask & (1 << b.gameObject.layer)) != 0))
            {
                float near = 0f, far = distance;
                if (Slab(origin.x, direction.x, box.center.x, box.size.x / 2f, ref near, ref far)
                    && Slab(origin.y, direction.y, box.center.y, box.size.y / 2f, ref near, ref far)
                    && (hit.collider == null || near < hit.distance))
                    hit = new RaycastHit2D { collider = box, distance = near };
            }
            return hit;
        }

        internal static void Simulate(float dt)
        {
            foreach (var body in Live<Rigidbody2D>()) body.Simulate(dt);
            var boxes = Boxes().ToList();
            // Dynamic boxes are pushed out of non-dynamic ones only, so two dynamic bodies pass
            // through each other here, unlike in Unity.
            foreach (var box in boxes.Where(b => !b.isTrigger && IsDynamic(b)))
                foreach (var other in boxes.Where(b => !b.isTrigger && !IsDynamic(b)))
                    PushOut(box, other);

            // Boxes that start to overlap, touching included, each get a message.
            var touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            for (int i = 0; i < boxes.Count; i++)
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    var (a, b) = (boxes[i], boxes[j]);
                    // Any two boxes get messages here, even with no Rigidbody2D, though Unity
                    // needs one on at least one of them. Unity also sends Stay and Exit messages,
                    // which this stub never does.
                    if (!a || !b || a.gameObject == b.gameObject) continue;
                    var overlap = Overlap(a, b);
                    if (overlap.x < -1e-4f || overlap.y < -1e-4f) continue;
                    touching.Add((a, b));
                    if (_touching.Contains((a, b))) continue;
                    Contact(a, b);
                    Contact(b, a);
                }
            _touching = touching;
        }

        private static List<T> Live<T>() =>
            Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToList();

        private static IEnumerable<BoxCollider2D> Boxes() => Live<BoxCollider2D>().Where(b => b.enabled);

        private static bool IsDynamic(BoxCollider2D box) => box.attachedRigidbody?.bodyType == RigidbodyType2D.Dynamic;

        // How far the two boxes overlap on each axis; negative is a gap.
        private static Vector2 Overlap(BoxCollider2D a, BoxCollider2D b) =>
            new Vector2((a.size.x + b.size.x) / 2f - Math.Abs(a.center.x - b.center.x),
                (a.size.y + b.size.y) / 2f - Math.Abs(a.center.y - b.center.y));

        // The dynamic box leaves along the axis of least overlap, and its velocity into the other stops.
        private static void PushOut(BoxCollider2D box, BoxCollider2D other)
        {
            var overlap = Overlap(box, other);
            if (overlap.x <= 0f || overlap.y <= 0f) return;
            var body = box.attachedRigidbody;
            var velocity = body.linearVelocity;
            if (overlap.x < overlap.y)
            {
                float side = Mathf.Sign(box.center.x - other.center.x);
                body.position += new Vector2(side * overlap.x, 0f);
                if (velocity.x * side < 0f) velocity.x = 0f;
            }
            else
            {
                float side = Mathf.Sign(box.center.y - other.center.y);
                body.position += new Vector2(0f, side * overlap.y);
                if (velocity.y * side < 0f) velocity.y = 0f;
            }
            body.linearVelocity = velocity;
        }

        private static void Contact(BoxCollider2D self, BoxCollider2D other)
        {
            bool trigger = self.isTrigger || other.isTrigger;
            foreach (var behaviour in self.gameObject.components.OfType<MonoBehaviour>().Where(b => b.awake).ToList())
                behaviour.Send(trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D", trigger ? other : new Collision2D(other));
        }

        // Narrows [near, far] to the part of the ray inside the box on one axis.
        private static bool Slab(float origin, float direction, float center, float half, ref float near, ref float far)
        {
            if (Math.Abs(direction) < 1e-6f) return Math.Abs(origin - center) <= half;
            float t1 = (center - half - origin) / direction, t2 = (center + half - origin) / direction;
            near = Math.Max(near, Math.Min(t1, t2));
            far = Math.Min(far, Math.Max(t1, t2));
            return near <= far;
        }
    }
}
