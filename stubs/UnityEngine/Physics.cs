// Stand-in for Unity (UnityEngine physics): colliders and rigidbodies keep what is set; nothing collides and no ray hits.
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
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            return false;
        }
    }

    public struct LayerMask
    {
        // Unity's built-in layers, and the project's "HiddenObject" at 8 (ThermalScanerMinigameController masks it as 1 << 8).
        private static readonly string[] Layers = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "HiddenObject" };

        public static int NameToLayer(string layerName) => System.Array.IndexOf(Layers, layerName);
    }
}
