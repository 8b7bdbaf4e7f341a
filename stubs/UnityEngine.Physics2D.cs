// Stand-in for Unity's 2D physics (UnityEngine): only what a round needs. A Rigidbody2D falls under
// gravity each frame and rests on a solid BoxCollider2D; touching a solid collider sends
// OnCollisionEnter2D to both objects once a contact, overlapping a trigger sends OnTriggerEnter2D once.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public float gravityScale { get; set; } = 1f;
        public Vector2 velocity { get; set; }

        public void AddForce(Vector2 force) => velocity = velocity + force * Time.FrameTime;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1, 1);
        public Vector2 offset { get; set; }

        internal (float minX, float minY, float maxX, float maxY) Bounds()
        {
            Vector3 s = transform.lossyScale, p = transform.position;
            float cx = p.x + offset.x * s.x, cy = p.y + offset.y * s.y;
            float hw = System.Math.Abs(size.x * s.x) / 2, hh = System.Math.Abs(size.y * s.y) / 2;
            return (cx - hw, cy - hh, cx + hw, cy + hh);
        }
    }

    public class Collision2D
    {
        internal Collision2D(Collider2D other) => collider = other;
        public Collider2D collider { get; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    internal static class Physics2D
    {
        private const float Gravity = -9.81f, Touch = 0.001f;
        internal static readonly HashSet<(BoxCollider2D, BoxCollider2D)> contacts = new HashSet<(BoxCollider2D, BoxCollider2D)>();

        internal static void Step(float dt)
        {
            // Unlike Unity, which pushes overlapping colliders apart in any direction, this stub
            // only lifts a falling body onto the top of a solid collider and leaves sideways or
            // upward overlaps in place.
            if (dt <= 0) return;
            List<BoxCollider2D> colliders = Engine.ActiveComponents<BoxCollider2D>().Where(c => c.enabled).ToList();
            var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            foreach (Rigidbody2D body in Engine.ActiveComponents<Rigidbody2D>())
            {
                if (body.destroyed) continue;
                body.velocity = body.velocity + new Vector2(0, Gravity * body.gravityScale * dt);
                Vector3 p = body.transform.position;
                float oldBottom = float.MaxValue;
                BoxCollider2D own = body.GetComponent<BoxCollider2D>();
                if (own != null) oldBottom = own.Bounds().minY;
                body.transform.position = new Vector3(p.x + body.velocity.x * dt, p.y + body.velocity.y * dt, p.z);
                if (own == null) continue;
                foreach (BoxCollider2D other in colliders)
                {
                    if (other.gameObject == body.gameObject || other.destroyed) continue;
                    var a = own.Bounds();
                    var b = other.Bounds();
                    bool overlap = a.minX < b.maxX && b.minX < a.maxX && a.minY < b.maxY + Touch && b.minY < a.maxY + Touch;
                    if (!overlap) continue;
                    if (!own.isTrigger && !other.isTrigger && body.velocity.y <= 0 && oldBottom >= b.maxY - Touch)
                    {
                        Vector3 q = body.transform.position;
                        body.transform.position = new Vector3(q.x, q.y + (b.maxY - a.minY), q.z);
                        body.velocity = new Vector2(body.velocity.x, 0);
                    }
                    now.Add((own, other));
                }
            }
            foreach (var pair in now.Where(p => !contacts.Contains(p)).ToList())
            {
                (BoxCollider2D own, BoxCollider2D other) = pair;
                bool trigger = own.isTrigger || other.isTrigger;
                if (trigger)
                {
                    Send(own, "OnTriggerEnter2D", other);
                    Send(other, "OnTriggerEnter2D", own);
                }
                else
                {
                    Send(own, "OnCollisionEnter2D", new Collision2D(other));
                    Send(other, "OnCollisionEnter2D", new Collision2D(own));
                }
            }
            // Pairs are remembered only so that the enter messages are not sent twice. Unlike
            // Unity, this stub never sends OnCollisionStay2D, OnCollisionExit2D, OnTriggerStay2D
            // or OnTriggerExit2D.
            contacts.Clear();
            contacts.UnionWith(now);
        }

        private static void Send(BoxCollider2D to, string message, object arg)
        {
            if (!to.destroyed && !to.gameObject.destroyed) to.gameObject.SendMessage(message, arg);
        }
    }
}
