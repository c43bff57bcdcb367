// Stand-in for Unity (UnityEngine physics): each enabled collider is the world box around its shape; rays hit them, two
// begin or stop overlapping (one a trigger, one side with a Rigidbody) and their objects get OnTriggerEnter/Exit, and the
// collider under the pointer gets OnMouseDown/Drag/Up. Nothing falls or bounces.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        /// <summary>
        /// Every collider is tested as the axis-aligned box around its local box. Rotated boxes,
        /// spheres and capsules therefore hit and overlap over a larger space than in Unity, which
        /// uses the exact shapes.
        /// </summary>
        internal virtual Bounds LocalBox => new Bounds(Vector3.zero, Vector3.one);

        // The axis-aligned world box around the shape's corners.
        internal Bounds WorldBox
        {
            get
            {
                Bounds local = LocalBox;
                Vector3 min = Vector3.one * float.PositiveInfinity, max = Vector3.one * float.NegativeInfinity;
                for (var i = 0; i < 8; i++)
                {
                    var corner = local.center + Vector3.Scale(local.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                    Vector3 p = transform.TransformPoint(corner);
                    min = Vector3.Min(min, p);
                    max = Vector3.Max(max, p);
                }
                return new Bounds((min + max) / 2f, max - min);
            }
        }

        internal bool Live => this && enabled && gameObject.activeInHierarchy;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds LocalBox => new Bounds(center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override Bounds LocalBox => new Bounds(center, Vector3.one * radius * 2f);
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;

        internal override Bounds LocalBox => new Bounds(center, new Vector3(radius * 2f, Mathf.Max(height, radius * 2f), radius * 2f));
    }

    /// <summary>
    /// A mesh collider is always the unit cube around its transform, whatever mesh it has, while
    /// Unity tests the mesh itself.
    /// </summary>
    public class MeshCollider : Collider
    {
    }

    public class Rigidbody : Component
    {
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Collider collider { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public class Physics
    {
        private static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        private static Collider _pressed;

        internal static void Reset()
        {
            touching.Clear();
            _pressed = null;
        }

        private static Collider[] Colliders() => Engine.ActiveComponents<Collider>().Where(c => c.enabled).ToArray();

        // The nearest enabled collider of an active object that the ray meets.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, -1);

        /// <summary>
        /// The public overload passes -1, so every layer is tested, while Unity's default mask
        /// leaves out the Ignore Raycast layer. A ray that starts inside a box hits it at distance
        /// 0, while Unity skips colliders that contain the ray's origin.
        /// </summary>
        private static bool Raycast(Ray ray, out RaycastHit hitInfo, int layerMask)
        {
            hitInfo = default;
            var nearest = float.PositiveInfinity;
            foreach (var collider in Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                Bounds box = collider.WorldBox;
                Vector3 from = ray.origin - box.center, to = ray.direction, half = box.extents;
                float[] halves = { half.x, half.y, half.z }, origins = { from.x, from.y, from.z }, directions = { to.x, to.y, to.z };
                float near = 0f, far = float.PositiveInfinity;
                for (var axis = 0; axis < 3 && near <= far; axis++)
                {
                    float h = halves[axis], origin = origins[axis], direction = directions[axis];
                    if (Mathf.Abs(direction) < 1e-6f)
                    {
                        far = Mathf.Abs(origin) > h ? -1f : far;
                        continue;
                    }
                    float t1 = (-h - origin) / direction, t2 = (h - origin) / direction;
                    near = Mathf.Max(near, Mathf.Min(t1, t2));
                    far = Mathf.Min(far, Mathf.Max(t1, t2));
                }
                if (near <= far && near < nearest)
                {
                    nearest = near;
                    hitInfo = new RaycastHit { point = ray.origin + ray.direction * near, collider = collider };
                }
            }
            return nearest < float.PositiveInfinity;
        }

        // Trigger contacts, as the physics step sends them: Enter when two boxes begin to overlap, Exit when they stop.
        internal static void SendContacts()
        {
            // Only Enter and Exit are sent, never OnTriggerStay or the OnCollision messages that
            // Unity's physics step also sends.
            var colliders = Colliders().Select(c => (collider: c, box: c.WorldBox, body: c.attachedRigidbody)).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (var i = 0; i < colliders.Length; i++)
            {
                for (var j = i + 1; j < colliders.Length; j++)
                {
                    var (a, b) = (colliders[i], colliders[j]);
                    if ((a.collider.isTrigger || b.collider.isTrigger) && (a.body != null || b.body != null) && a.body != b.body && a.box.Intersects(b.box))
                    {
                        now.Add((a.collider, b.collider));
                    }
                }
            }
            foreach (var pair in now.Where(p => !touching.Contains(p)).ToArray())
            {
                Contact(pair, "OnTriggerEnter");
            }
            foreach (var pair in touching.Where(p => !now.Contains(p)).ToArray())
            {
                if (pair.Item1.Live && pair.Item2.Live)
                {
                    Contact(pair, "OnTriggerExit");
                }
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        private static void Contact((Collider a, Collider b) pair, string message)
        {
            Deliver(pair.a, message, pair.b);
            Deliver(pair.b, message, pair.a);
        }

        // To the collider's object, and to its rigidbody's where that is another.
        private static void Deliver(Collider to, string message, Collider other)
        {
            var targets = new List<GameObject> { to.gameObject };
            Rigidbody body = to.attachedRigidbody;
            if (body != null && body.gameObject != to.gameObject)
            {
                targets.Add(body.gameObject);
            }
            foreach (MonoBehaviour mb in targets.SelectMany(g => g.GetComponents<MonoBehaviour>()))
            {
                if (mb.isActiveAndEnabled)
                {
                    Engine.Send(mb, message, other);
                }
            }
        }

        // The collider under the pointer, through each camera from the top one down.
        private static Collider UnderPointer()
        {
            foreach (Camera camera in Engine.ActiveComponents<Camera>().Where(c => c.enabled).OrderByDescending(c => c.depth))
            {
                if (Raycast(camera.ScreenPointToRay(Input.mousePosition), out RaycastHit hit, camera.cullingMask & ~(1 << 2)))
                {
                    return hit.collider;
                }
            }
            return null;
        }

        internal static void SendMouseEvents()
        {
            // Only the press, drag and release messages are sent, never OnMouseEnter, OnMouseOver
            // or OnMouseExit, which Unity also sends.
            if (Input.GetMouseButtonDown(0))
            {
                _pressed = UnderPointer();
                Mouse(_pressed, "OnMouseDown");
            }
            else if (Input.GetMouseButton(0) && _pressed != null)
            {
                Mouse(_pressed, "OnMouseDrag");
            }
            if (Input.GetMouseButtonUp(0) && _pressed != null)
            {
                Collider pressed = _pressed;
                _pressed = null;
                Mouse(pressed, "OnMouseUp");
                if (UnderPointer() == pressed)
                {
                    Mouse(pressed, "OnMouseUpAsButton");
                }
            }
        }

        private static void Mouse(Collider target, string message)
        {
            if (target)
            {
                foreach (MonoBehaviour mb in target.GetComponents<MonoBehaviour>().Where(m => m.isActiveAndEnabled))
                {
                    Engine.Send(mb, message);
                }
            }
        }
    }

    public struct LayerMask
    {
        // Unity's built-in layers; the project's own are added from its settings (Engine.SetProjectSettings).
        internal static readonly Dictionary<string, int> Layers = new Dictionary<string, int> { ["Default"] = 0, ["TransparentFX"] = 1, ["Ignore Raycast"] = 2, ["Water"] = 4, ["UI"] = 5 };

        public static int NameToLayer(string layerName) => Layers.TryGetValue(layerName, out var layer) ? layer : -1;
    }
}
