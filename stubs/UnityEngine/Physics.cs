// Stand-in for the engine's physics, with no physics engine: box colliders as world boxes
// (rotation ignored), Physics.Raycast against them, and trigger enter/exit messages after each
// physics step. Rigidbody only keeps its velocity; the vehicle stand-in moves the cars.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool isTrigger;
        public Rigidbody attachedRigidbody
        {
            get { for (var t = transform; t != null; t = t.parent) { var r = t.GetComponent<Rigidbody>(); if (r) return r; } return null; }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal void Bounds(out Vector3 min, out Vector3 max)
        {
            var s = transform.lossyScale;
            var c = transform.position + Vector3.Scale(s, center);
            var h = Vector3.Scale(s, size) / 2f;
            h = new Vector3(Mathf.Abs(h.x), Mathf.Abs(h.y), Mathf.Abs(h.z));
            min = c - h; max = c + h;
        }
    }

    public class WheelCollider : Component { }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform => collider.transform;
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        static HashSet<(BoxCollider, BoxCollider)> touching = new HashSet<(BoxCollider, BoxCollider)>();

        static List<BoxCollider> Active() => Host.objects.Where(g => g.activeInHierarchy)
            .SelectMany(g => g.components.OfType<BoxCollider>()).Where(c => !c.destroyed).ToList();

        // The nearest box the ray enters within maxDistance (a ray that starts inside a box does
        // not hit it), triggers included, on the layers of layerMask.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            var d = direction.normalized;
            float best = float.MaxValue;
            foreach (var c in Active())
            {
                if (((1 << c.gameObject.layer) & layerMask) == 0) continue;
                c.Bounds(out var min, out var max);
                float enter = float.MinValue, exit = float.MaxValue;
                bool miss = false;
                for (int i = 0; i < 3 && !miss; i++)
                {
                    float o = i == 0 ? origin.x : i == 1 ? origin.y : origin.z;
                    float v = i == 0 ? d.x : i == 1 ? d.y : d.z;
                    float lo = i == 0 ? min.x : i == 1 ? min.y : min.z;
                    float hi = i == 0 ? max.x : i == 1 ? max.y : max.z;
                    if (Mathf.Abs(v) < 1e-8f) { miss = o < lo || o > hi; continue; }
                    float t1 = (lo - o) / v, t2 = (hi - o) / v;
                    enter = Mathf.Max(enter, Mathf.Min(t1, t2));
                    exit = Mathf.Min(exit, Mathf.Max(t1, t2));
                }
                if (miss || enter > exit || enter < 0 || enter > maxDistance || enter >= best) continue;
                best = enter;
                hitInfo = new RaycastHit { collider = c, distance = enter };
            }
            return best != float.MaxValue;
        }

        internal static void Step()
        {
            var colliders = Active();
            var now = new HashSet<(BoxCollider, BoxCollider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    BoxCollider a = colliders[i], b = colliders[j];
                    // A pair counts as touching here when one of the two is a trigger, with no
                    // Rigidbody needed. The engine sends trigger messages only when at least one
                    // side has a Rigidbody.
                    if (!a.isTrigger && !b.isTrigger) continue;
                    a.Bounds(out var amin, out var amax);
                    b.Bounds(out var bmin, out var bmax);
                    if (amin.x <= bmax.x && amax.x >= bmin.x && amin.y <= bmax.y && amax.y >= bmin.y && amin.z <= bmax.z && amax.z >= bmin.z)
                        now.Add((a, b));
                }
            var before = touching;
            touching = now;
            foreach (var p in now.Where(p => !before.Contains(p)).ToList()) Notify(p, "OnTriggerEnter");
            foreach (var p in before.Where(p => !now.Contains(p) && colliders.Contains(p.Item1) && colliders.Contains(p.Item2)).ToList()) Notify(p, "OnTriggerExit");
        }

        static void Notify((BoxCollider a, BoxCollider b) p, string message)
        {
            Send(p.a, p.b, message);
            Send(p.b, p.a, message);
        }

        static void Send(Collider to, Collider other, string message)
        {
            var targets = new List<GameObject> { to.gameObject };
            var body = to.attachedRigidbody;
            if (body && body.gameObject != to.gameObject) targets.Add(body.gameObject);
            foreach (var g in targets)
                foreach (var b in g.components.OfType<Behaviour>().ToArray())
                    if (!b.destroyed) Host.Send(b, message, other);
        }

        internal static void Reset() => touching.Clear();
    }
}
