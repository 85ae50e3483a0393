// Stand-in for the Unity engine (see README.md): 2D physics with circle colliders only.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // Moved by linearVelocity each physics step; never pushed by contacts.
    public class Rigidbody2D : Component
    {
        public Vector2 linearVelocity { get; set; }

        public float rotation { get; set; }

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        public void SetRotation(float angle) => rotation = angle;
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;

        internal abstract float Radius { get; }

        internal Vector2 Centre => transform.position;

        internal Rigidbody2D Body => GetComponentInParent<Rigidbody2D>();
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override float Radius => radius;
    }

    public class Collision2D
    {
        internal ContactPoint2D contact;

        /// <summary>
        /// This stub always reports one contact, and GetContact returns it whatever index is
        /// passed; Unity reports the real contact count and returns the contact at the given index.
        /// </summary>
        public int contactCount => 1;

        public ContactPoint2D GetContact(int index) => contact;
    }

    public struct ContactPoint2D
    {
        public Vector2 normal { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    public struct ColliderDistance2D
    {
        public bool isOverlapped { get; internal set; }
    }

    public struct LayerMask
    {
        private int value;

        public static implicit operator int(LayerMask mask) => mask.value;

        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public static class Physics2D
    {
        private static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        // The nearest collider on layerMask that the segment meets or starts in.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            direction = direction.normalized;
            RaycastHit2D hit = new RaycastHit2D();

            foreach (Collider2D collider in Colliders(layerMask))
            {
                Vector2 toCentre = collider.Centre - origin;
                float along = Vector2.Dot(toCentre, direction);
                float missSquared = toCentre.sqrMagnitude - along * along;
                float radiusSquared = collider.Radius * collider.Radius;
                float entry = toCentre.sqrMagnitude <= radiusSquared ? 0f : along - Mathf.Sqrt(radiusSquared - missSquared);

                if (missSquared <= radiusSquared && entry >= 0f && entry <= distance)
                {
                    distance = entry;
                    hit.collider = collider;
                }
            }

            return hit;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask) =>
            Colliders(layerMask).Where(c => Overlaps(point, radius, c)).ToArray();

        /// <summary>
        /// Only isOverlapped is filled in here, from the circle centres and radii; Unity's
        /// ColliderDistance2D also carries the distance, normal and nearest points.
        /// </summary>
        public static ColliderDistance2D Distance(Collider2D colliderA, Collider2D colliderB) =>
            new ColliderDistance2D { isOverlapped = Overlaps(colliderA.Centre, colliderA.Radius, colliderB) };

        private static bool Overlaps(Vector2 point, float radius, Collider2D collider) =>
            (collider.Centre - point).magnitude < radius + collider.Radius;

        private static List<Collider2D> Colliders(int layerMask = ~0) =>
            EngineLoop.Live<Collider2D>().Where(c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0).ToList();

        // Moves the bodies, then sends trigger messages to both sides of each trigger pair that has a
        // body, and OnCollisionEnter2D to a body's solid collider on first meeting a wall.
        internal static void Simulate(float deltaTime)
        {
            foreach (Rigidbody2D body in EngineLoop.Live<Rigidbody2D>())
            {
                body.position += body.linearVelocity * deltaTime;
            }

            HashSet<(Collider2D, Collider2D)> current = new HashSet<(Collider2D, Collider2D)>();
            List<Collider2D> colliders = Colliders();
            Rigidbody2D[] bodies = colliders.Select(c => c.Body).ToArray();

            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    Rigidbody2D bodyA = bodies[i], bodyB = bodies[j];
                    bool trigger = a.isTrigger || b.isTrigger;

                    if (ReferenceEquals(a.gameObject, b.gameObject) || (bodyA != null && ReferenceEquals(bodyA, bodyB))
                        || (trigger ? bodyA == null && bodyB == null : (bodyA == null) == (bodyB == null))
                        || !Overlaps(a.Centre, a.Radius, b))
                    {
                        continue;
                    }

                    current.Add((a, b));
                    bool entering = !touching.Contains((a, b));

                    if (trigger)
                    {
                        string message = entering ? "OnTriggerEnter2D" : "OnTriggerStay2D";
                        Tell(a, message, b);
                        Tell(b, message, a);
                    }
                    else if (entering)
                    {
                        // Here only the collider with a body hears OnCollisionEnter2D, and
                        // OnCollisionStay2D and OnCollisionExit2D are never sent; Unity sends
                        // collision messages to both objects and also sends stay and exit.
                        Collider2D moving = bodyA != null ? a : b, wall = bodyA != null ? b : a;
                        Vector2 normal = (moving.Centre - wall.Centre).normalized;
                        Tell(moving, "OnCollisionEnter2D", new Collision2D { contact = new ContactPoint2D { normal = normal } });
                    }
                }
            }

            foreach ((Collider2D a, Collider2D b) in touching.Where(pair => !current.Contains(pair) && (pair.Item1.isTrigger || pair.Item2.isTrigger)))
            {
                Tell(a, "OnTriggerExit2D", b);
                Tell(b, "OnTriggerExit2D", a);
            }

            touching = current;
        }

        internal static void Reset() => touching.Clear();

        private static void Tell(Collider2D receiver, string message, object argument)
        {
            if (receiver.gameObject.activeInHierarchy)
            {
                receiver.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(b => EngineLoop.Send(b, message, argument));
            }
        }
    }
}
