// Stand-in for the Unity engine (UnityEngine): 2D physics bodies and colliders, with the smallest simulation the
// game's code needs: each fixed step, a kinematic body moves by its velocity and turns by its angular velocity (nothing
// stops it); a dynamic body whose object holds a circle collider falls under gravity and is
// pushed out of the solid colliders it meets (the part of its velocity into them is taken away, as with Unity's
// default material, which does not bounce); a contact that begins sends OnCollisionEnter2D to the scripts of both
// objects. A raycast hits the colliders that hold its origin (below). Triggers are found from the colliders' shapes where
// their transforms put them: after each fixed step, a pair that has come to overlap (one a trigger, one on a body)
// sends OnTriggerEnter2D to the scripts of both objects, as Unity's physics does.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2
    }

    [System.Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezePosition = 3,
        FreezeRotation = 4,
        FreezeAll = 7
    }

    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }

    public sealed class PhysicsMaterial2D : Object
    {
    }

    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public RigidbodyType2D bodyType { get; set; }
        public RigidbodyConstraints2D constraints { get; set; }
        public float mass { get; set; } = 1f;

        public bool isKinematic
        {
            get { return bodyType == RigidbodyType2D.Kinematic; }
            set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        }

        public float rotation
        {
            get { return transform.eulerAngles.z; }
            set { MoveRotation(value); }
        }

        public void MoveRotation(float angle)
        {
            Vector3 e = transform.eulerAngles;
            transform.eulerAngles = new Vector3(e.x, e.y, angle);
        }

        // A force changes the velocity as it would over one fixed step (an impulse at once).
        public void AddForce(Vector2 force)
        {
            AddForce(force, ForceMode2D.Force);
        }

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (bodyType != RigidbodyType2D.Dynamic || mass <= 0f)
            {
                return;
            }
            float scale = mode == ForceMode2D.Impulse ? 1f / mass : Time.fixedDeltaTime / mass;
            velocity += force * scale;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public PhysicsMaterial2D sharedMaterial { get; set; }
        public Vector2 offset { get; set; }

        public Bounds bounds
        {
            get { return new Bounds(transform.TransformPoint(offset), Vector3.zero); }
        }

        // The outline in world space (closed for shapes, open for an edge); a circle gives none.
        internal virtual Vector2[] WorldOutline()
        {
            Vector2 c = transform.TransformPoint(offset);
            return new[] { c };
        }

        internal virtual bool Closed
        {
            get { return true; }
        }

        internal Vector2[] ToWorld(Vector2[] local)
        {
            Vector2[] w = new Vector2[local.Length];
            for (int i = 0; i < local.Length; i++)
            {
                w[i] = transform.TransformPoint(local[i] + offset);
            }
            return w;
        }

        // The gap between the two colliders' shapes (negative when they overlap), worked out from their
        // outlines and radii; no physics engine is needed for it.
        public ColliderDistance2D Distance(Collider2D collider)
        {
            ColliderDistance2D result = new ColliderDistance2D();
            if (collider == null)
            {
                return result;
            }
            result.isValid = true;
            float ra = Radius, rb = collider.Radius;
            Vector2[] a = WorldOutline();
            Vector2[] b = collider.WorldOutline();
            float best = float.MaxValue;
            for (int i = 0; i < a.Length; i++)
            {
                best = System.Math.Min(best, PointToOutline(a[i], b, collider.Closed));
            }
            for (int i = 0; i < b.Length; i++)
            {
                best = System.Math.Min(best, PointToOutline(b[i], a, Closed));
            }
            bool inside = (b.Length > 2 && collider.Closed && a.Length > 0 && Inside(a[0], b))
                || (a.Length > 2 && Closed && b.Length > 0 && Inside(b[0], a));
            float d = best - ra - rb;
            result.distance = inside ? -System.Math.Abs(best) - ra - rb : d;
            return result;
        }

        internal virtual float Radius
        {
            get { return 0f; }
        }

        // Whether the point is in the collider's shape (on its outline counts).
        public bool OverlapPoint(Vector2 point)
        {
            Vector2[] outline = WorldOutline();
            return (outline.Length > 2 && Closed && Inside(point, outline)) || PointToOutline(point, outline, Closed) <= Radius;
        }

        static float PointToOutline(Vector2 p, Vector2[] outline, bool closed)
        {
            if (outline.Length == 1)
            {
                return Vector2.Distance(p, outline[0]);
            }
            float best = float.MaxValue;
            int n = closed ? outline.Length : outline.Length - 1;
            for (int i = 0; i < n; i++)
            {
                Vector2 s0 = outline[i];
                Vector2 s1 = outline[(i + 1) % outline.Length];
                Vector2 seg = s1 - s0;
                float len2 = seg.sqrMagnitude;
                float t = len2 > 0f ? Mathf.Clamp01(Vector2.Dot(p - s0, seg) / len2) : 0f;
                best = System.Math.Min(best, Vector2.Distance(p, s0 + seg * t));
            }
            return best;
        }

        // How far a circle at center with that radius reaches into this collider's shape, and the way out of it.
        internal bool Penetration(Vector2 center, float radius, out Vector2 normal, out float depth)
        {
            Vector2[] outline = WorldOutline();
            Vector2 closest = outline[0];
            if (outline.Length > 1)
            {
                float best = float.MaxValue;
                int n = Closed ? outline.Length : outline.Length - 1;
                for (int i = 0; i < n; i++)
                {
                    Vector2 s0 = outline[i];
                    Vector2 seg = outline[(i + 1) % outline.Length] - s0;
                    float t = seg.sqrMagnitude > 0f ? Mathf.Clamp01(Vector2.Dot(center - s0, seg) / seg.sqrMagnitude) : 0f;
                    Vector2 q = s0 + seg * t;
                    if (Vector2.Distance(center, q) < best)
                    {
                        best = Vector2.Distance(center, q);
                        closest = q;
                    }
                }
            }
            Vector2 d = center - closest;
            float dist = d.magnitude;
            bool inside = outline.Length > 2 && Closed && Inside(center, outline);
            normal = dist > 0f ? (inside ? -d : d) / dist : new Vector2(0f, 1f);
            depth = inside ? radius + Radius + dist : radius + Radius - dist;
            return depth > 0f;
        }

        static bool Inside(Vector2 p, Vector2[] poly)
        {
            bool inside = false;
            for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
            {
                if ((poly[i].y > p.y) != (poly[j].y > p.y)
                    && p.x < (poly[j].x - poly[i].x) * (p.y - poly[i].y) / (poly[j].y - poly[i].y) + poly[i].x)
                {
                    inside = !inside;
                }
            }
            return inside;
        }
    }

    public struct ColliderDistance2D
    {
        public float distance { get; set; }
        public bool isValid { get; set; }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override float Radius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * System.Math.Max(System.Math.Abs(s.x), System.Math.Abs(s.y));
            }
        }
    }

    public sealed class EdgeCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

        internal override Vector2[] WorldOutline()
        {
            return ToWorld(points);
        }

        internal override bool Closed
        {
            get { return false; }
        }
    }

    public sealed class PolygonCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = { new Vector2(-0.5f, -0.5f), new Vector2(-0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, -0.5f) };

        internal override Vector2[] WorldOutline()
        {
            return ToWorld(points);
        }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
    }

    public static class Physics2D
    {
        static readonly HashSet<KeyValuePair<Collider2D, Collider2D>> s_Ignored = new HashSet<KeyValuePair<Collider2D, Collider2D>>();

        // The colliders that hold the ray's origin, as Unity's raycast finds them first (at distance 0): a camera's ray through
        // a screen point runs along the view, so its 2D direction is zero and it hits only there; the colliders further along
        // a 2D direction aren't looked for. Of several, the nearest to the camera (the lowest z) is hit, then the first made.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            s_Colliders.RemoveAll(c => c.m_Destroyed);
            Collider2D hit = null;
            foreach (Collider2D c in s_Colliders)
            {
                if (InScene(c) && (layerMask & (1 << c.gameObject.layer)) != 0
                    && c.OverlapPoint(origin) && (hit == null || c.transform.position.z < hit.transform.position.z))
                {
                    hit = c;
                }
            }
            return new RaycastHit2D { collider = hit };
        }

        internal static readonly List<Collider2D> s_Colliders = new List<Collider2D>();

        // A collider that the physics sees: enabled, on an active object of a scene (not a prefab).
        static bool InScene(Collider2D c)
        {
            return c.enabled && !c.gameObject.m_IsPrefab && c.gameObject.activeInHierarchy;
        }
        static readonly HashSet<KeyValuePair<Collider2D, Collider2D>> s_Touching = new HashSet<KeyValuePair<Collider2D, Collider2D>>();

        internal static void SendTriggers()
        {
            s_Colliders.RemoveAll(c => c.m_Destroyed);
            List<Collider2D> colliders = s_Colliders.FindAll(InScene);
            HashSet<KeyValuePair<Collider2D, Collider2D>> touching = new HashSet<KeyValuePair<Collider2D, Collider2D>>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    KeyValuePair<Collider2D, Collider2D> pair = new KeyValuePair<Collider2D, Collider2D>(a, b);
                    if ((a.isTrigger || b.isTrigger) && (a.GetComponentInParent<Rigidbody2D>() != null || b.GetComponentInParent<Rigidbody2D>() != null)
                        && !s_Ignored.Contains(pair) && !s_Ignored.Contains(new KeyValuePair<Collider2D, Collider2D>(b, a)) && a.Distance(b).distance <= 0f)
                    {
                        touching.Add(pair);
                        if (!s_Touching.Contains(pair))
                        {
                            a.gameObject.SendMessage("OnTriggerEnter2D", b, SendMessageOptions.DontRequireReceiver);
                            b.gameObject.SendMessage("OnTriggerEnter2D", a, SendMessageOptions.DontRequireReceiver);
                        }
                    }
                }
            }
            s_Touching.Clear();
            s_Touching.UnionWith(touching);
        }

        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        static readonly HashSet<KeyValuePair<Collider2D, Collider2D>> s_Contacts = new HashSet<KeyValuePair<Collider2D, Collider2D>>();

        // One fixed step for the dynamic bodies: gravity, then the move in steps of at most half the body's radius, so that
        // it cannot pass through a thin part; at each step the body is pushed out of each solid collider it reaches into.
        internal static void Simulate(float dt)
        {
            s_Colliders.RemoveAll(c => c.m_Destroyed);
            List<Collider2D> colliders = s_Colliders.FindAll(c => c.enabled && !c.isTrigger && !c.gameObject.m_IsPrefab && c.gameObject.activeInHierarchy);
            HashSet<KeyValuePair<Collider2D, Collider2D>> contacts = new HashSet<KeyValuePair<Collider2D, Collider2D>>();
            HashSet<Rigidbody2D> kinematic = new HashSet<Rigidbody2D>();
            foreach (Collider2D c in colliders)
            {
                Rigidbody2D body = c.GetComponent<Rigidbody2D>();
                if (body != null && body.bodyType == RigidbodyType2D.Kinematic && kinematic.Add(body))
                {
                    body.transform.position += (Vector3)(body.velocity * dt);
                    if ((body.constraints & RigidbodyConstraints2D.FreezeRotation) == 0)
                    {
                        body.transform.Rotate(0f, 0f, body.angularVelocity * dt);
                    }
                }
            }
            foreach (Collider2D c in colliders)
            {
                CircleCollider2D ball = c as CircleCollider2D;
                Rigidbody2D body = c.GetComponent<Rigidbody2D>();
                if (ball == null || body == null || body.bodyType != RigidbodyType2D.Dynamic)
                {
                    continue;
                }
                body.velocity += gravity * dt;
                float radius = ball.Radius;
                int steps = System.Math.Max(1, (int)System.Math.Ceiling(body.velocity.magnitude * dt / (radius * 0.5f)));
                for (int step = 0; step < steps; step++)
                {
                    body.transform.position += (Vector3)(body.velocity * (dt / steps));
                    foreach (Collider2D other in colliders)
                    {
                        Vector2 normal;
                        float depth;
                        if (other.gameObject == c.gameObject || s_Ignored.Contains(new KeyValuePair<Collider2D, Collider2D>(c, other))
                            || s_Ignored.Contains(new KeyValuePair<Collider2D, Collider2D>(other, c))
                            || !other.Penetration(c.transform.TransformPoint(c.offset), radius, out normal, out depth))
                        {
                            continue;
                        }
                        body.transform.position += (Vector3)(normal * depth);
                        float into = Vector2.Dot(body.velocity, normal);
                        if (into < 0f)
                        {
                            body.velocity -= normal * into;
                        }
                        contacts.Add(new KeyValuePair<Collider2D, Collider2D>(c, other));
                    }
                }
            }
            foreach (KeyValuePair<Collider2D, Collider2D> contact in contacts)
            {
                if (!s_Contacts.Contains(contact))
                {
                    contact.Key.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { collider = contact.Value }, SendMessageOptions.DontRequireReceiver);
                    contact.Value.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { collider = contact.Key }, SendMessageOptions.DontRequireReceiver);
                }
            }
            s_Contacts.Clear();
            s_Contacts.UnionWith(contacts);
        }

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore)
        {
            KeyValuePair<Collider2D, Collider2D> pair = new KeyValuePair<Collider2D, Collider2D>(collider1, collider2);
            if (ignore)
            {
                s_Ignored.Add(pair);
            }
            else
            {
                s_Ignored.Remove(pair);
                s_Ignored.Remove(new KeyValuePair<Collider2D, Collider2D>(collider2, collider1));
            }
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }
}
