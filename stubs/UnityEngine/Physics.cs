// Stand-in for Unity (UnityEngine physics): colliders and rigidbodies keep what is set; nothing collides; rays hit box colliders.
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
    }

    public class SphereCollider : Collider
    {
    }

    public class CapsuleCollider : Collider
    {
    }

    public class MeshCollider : Collider
    {
    }

    public class Rigidbody : Component
    {
        public bool useGravity { get; set; } = true;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Collider collider { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public class Physics
    {
        // The nearest enabled box collider of an active object that the ray meets (each box a unit cube around its
        // center, scaled by its transform, axis-aligned).
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            var nearest = float.PositiveInfinity;
            foreach (var box in Engine.LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<BoxCollider>()).Where(b => b.enabled))
            {
                Vector3 center = box.transform.TransformPoint(box.center), scale = box.transform.lossyScale, from = ray.origin - center, to = ray.direction;
                float[] halves = { scale.x / 2f, scale.y / 2f, scale.z / 2f }, origins = { from.x, from.y, from.z }, directions = { to.x, to.y, to.z };
                float near = 0f, far = float.PositiveInfinity;
                for (var axis = 0; axis < 3 && near <= far; axis++)
                {
                    float half = Mathf.Abs(halves[axis]), origin = origins[axis], direction = directions[axis];
                    if (Mathf.Abs(direction) < 1e-6f)
                    {
                        far = Mathf.Abs(origin) > half ? -1f : far;
                        continue;
                    }
                    float t1 = (-half - origin) / direction, t2 = (half - origin) / direction;
                    near = Mathf.Max(near, Mathf.Min(t1, t2));
                    far = Mathf.Min(far, Mathf.Max(t1, t2));
                }
                if (near <= far && near < nearest)
                {
                    nearest = near;
                    hitInfo = new RaycastHit { point = ray.origin + ray.direction * near, collider = box };
                }
            }
            return nearest < float.PositiveInfinity;
        }
    }

    public struct LayerMask
    {
        // Unity's built-in layers, and the project's "HiddenObject" at 8 (ThermalScanerMinigameController masks it as 1 << 8).
        private static readonly string[] Layers = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "HiddenObject" };

        public static int NameToLayer(string layerName) => System.Array.IndexOf(Layers, layerName);
    }
}
