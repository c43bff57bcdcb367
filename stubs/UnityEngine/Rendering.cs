// Stand-in for Unity (UnityEngine rendering): renderers, materials, textures, meshes, cameras and particles keep what is set and draw nothing; cameras do real projection maths.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> Shaders = new Dictionary<string, Shader>();

        /// <summary>
        /// Any name gives a shader here, made and kept on first use, so the result is never null;
        /// Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            if (!Shaders.TryGetValue(name, out var shader))
            {
                Shaders[name] = shader = new Shader { name = name };
            }
            return shader;
        }

        /// <summary>
        /// Stores nothing, so no material ever sees the value; Unity sets it for every shader.
        /// </summary>
        public static void SetGlobalVector(string name, Vector4 vec)
        {
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        internal Material() : this(Shader.Find("Standard"))
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            _properties = new Dictionary<string, object>(source._properties);
        }

        public Shader shader { get; set; }

        public Texture mainTexture
        {
            get => Get<Texture>("_MainTex");
            set => _properties["_MainTex"] = value;
        }

        /// <summary>
        /// True only for a name already set on this material; Unity answers from the shader's
        /// properties, whether or not they were set.
        /// </summary>
        public bool HasProperty(string name) => _properties.ContainsKey(name);
        public void SetFloat(string name, float value) => _properties[name] = value;
        public float GetFloat(string name) => Get<float>(name);
        public void SetColor(string name, Color value) => _properties[name] = value;
        public Color GetColor(string name) => Get<Color>(name);
        public void SetTexture(string name, Texture value) => _properties[name] = value;

        private T Get<T>(string name) => _properties.TryGetValue(name, out var v) && v is T t ? t : default;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        private static Texture2D _white;
        private readonly Color32[] _pixels;

        internal Texture2D() : this(8, 8)
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            _pixels = Enumerable.Repeat(new Color32(255, 255, 255, 255), width * height).ToArray();
        }

        public static Texture2D whiteTexture => _white ?? (_white = new Texture2D(4, 4));

        public Color32[] GetPixels32() => (Color32[])_pixels.Clone();

        // PNG, 8-bit RGBA, unfiltered rows written top row first (the pixel array starts at the bottom row).
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                for (int row = height - 1; row >= 0; row--)
                {
                    z.WriteByte(0);
                    for (int i = row * width; i < (row + 1) * width; i++)
                    {
                        z.Write(new[] { _pixels[i].r, _pixels[i].g, _pixels[i].b, _pixels[i].a }, 0, 4);
                    }
                }
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, width);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", raw.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteChunk(Stream png, string type, byte[] data)
        {
            var buffer = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(buffer, data.Length);
            png.Write(buffer, 0, 4);
            byte[] body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            png.Write(body, 0, body.Length);
            BinaryPrimitives.WriteUInt32BigEndian(buffer, Crc32(body));
            png.Write(buffer, 0, 4);
        }

        internal static uint Crc32(byte[] bytes)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in bytes)
            {
                crc ^= b;
                for (var k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            return ~crc;
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public void Release()
        {
        }

        public void DiscardContents()
        {
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; set; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];

        public void SetVertices(List<Vector3> inVertices) => vertices = inVertices.ToArray();
        public void SetTriangles(int[] inTriangles, int submesh) => triangles = (int[])inTriangles.Clone();
        public void SetUVs(int channel, List<Vector2> uvs) => uv = uvs.ToArray();
        public void SetColors(List<Color> inColors) => colors = inColors.ToArray();
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class Renderer : Component
    {
        private Material[] _materials;

        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
        /// <summary>
        /// A box centred on the transform with its world scale as size; Unity's bounds enclose the
        /// drawn mesh or sprite in world space.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);

        /// <summary>
        /// The getter hands back the stored material itself; Unity's getter first copies a shared
        /// material so that changing it affects this renderer only.
        /// </summary>
        public Material material
        {
            get => materials[0];
            set => _materials = new[] { value };
        }

        public Material[] materials
        {
            get => _materials ?? (_materials = new[] { new Material(Shader.Find("Standard")) });
            set => _materials = value;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
    }

    public class LineRenderer : Renderer
    {
        /// <summary>
        /// Vertex count, positions, colours and widths are dropped here, so nothing can read them
        /// back; Unity's LineRenderer keeps them.
        /// </summary>
        public void SetVertexCount(int count)
        {
        }

        public void SetPosition(int index, Vector3 position)
        {
        }

        public void SetColors(Color start, Color end)
        {
        }

        public void SetWidth(float start, float end)
        {
        }
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public class Camera : Behaviour
    {
        public static Camera main => Engine.LiveObjects()
            .Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
            .SelectMany(g => g.components)
            .OfType<Camera>()
            .FirstOrDefault(c => c.enabled);

        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public int targetDisplay { get; set; }
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        private float PixelWidth => (targetTexture != null ? targetTexture.width : Screen.width) * rect.width;
        private float PixelHeight => (targetTexture != null ? targetTexture.height : Screen.height) * rect.height;

        // Half extents of the view at distance 1 (perspective) or at any distance (orthographic).
        private Vector2 HalfExtents(float distance)
        {
            float h = orthographic ? orthographicSize : distance * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(h * PixelWidth / PixelHeight, h);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfExtents(local.z);
            return new Vector3((local.x / half.x + 1f) * 0.5f, (local.y / half.y + 1f) * 0.5f, local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return ViewportToScreenPoint(v);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfExtents(position.z);
            var local = new Vector3((position.x * 2f - 1f) * half.x, (position.y * 2f - 1f) * half.y, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));

        public Vector3 ScreenToViewportPoint(Vector3 position) => new Vector3(
            (position.x - rect.x * Screen.width) / PixelWidth, (position.y - rect.y * Screen.height) / PixelHeight, position.z);

        private Vector3 ViewportToScreenPoint(Vector3 v) => new Vector3(
            v.x * PixelWidth + rect.x * Screen.width, v.y * PixelHeight + rect.y * Screen.height, v.z);

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(near, orthographic ? transform.forward : near - transform.position);
        }

        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));

        /// <summary>
        /// Draws nothing; Unity renders the camera once into its target at the time of the call.
        /// </summary>
        public void Render()
        {
        }

        public void CopyFrom(Camera other)
        {
            fieldOfView = other.fieldOfView;
            orthographic = other.orthographic;
            orthographicSize = other.orthographicSize;
            nearClipPlane = other.nearClipPlane;
            farClipPlane = other.farClipPlane;
            depth = other.depth;
            cullingMask = other.cullingMask;
            targetDisplay = other.targetDisplay;
            clearFlags = other.clearFlags;
            backgroundColor = other.backgroundColor;
            targetTexture = other.targetTexture;
            rect = other.rect;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
        }
    }

    public class GeometryUtility
    {
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Transform t = camera.transform;
            Vector3 c = camera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, camera.nearClipPlane));
            Vector3 f = camera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, camera.farClipPlane));
            Vector3 bl = camera.ViewportToWorldPoint(new Vector3(0f, 0f, camera.farClipPlane));
            Vector3 tr = camera.ViewportToWorldPoint(new Vector3(1f, 1f, camera.farClipPlane));
            Vector3 nbl = camera.ViewportToWorldPoint(new Vector3(0f, 0f, camera.nearClipPlane));
            Vector3 ntr = camera.ViewportToWorldPoint(new Vector3(1f, 1f, camera.nearClipPlane));
            Vector3 up = t.rotation * Vector3.up, right = t.right;
            return new[]
            {
                new Plane(Vector3.Cross(up, bl - nbl), nbl),
                new Plane(Vector3.Cross(tr - ntr, up), ntr),
                new Plane(Vector3.Cross(bl - nbl, right), nbl),
                new Plane(Vector3.Cross(right, tr - ntr), ntr),
                new Plane(f - c, c),
                new Plane(c - f, f)
            };
        }

        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            foreach (Plane p in planes)
            {
                Vector3 n = p.normal, e = bounds.extents;
                float r = e.x * Math.Abs(n.x) + e.y * Math.Abs(n.y) + e.z * Math.Abs(n.z);
                if (p.GetDistanceToPoint(bounds.center) + r < 0f)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
    }

    public class ParticleSystem : Component
    {
        private float _start;
        private bool _playing;

        public float duration { get; set; } = 5f;
        public bool loop { get; set; } = true;
        public Color startColor { get; set; } = Color.white;
        public bool isPlaying => _playing && (loop || Time.time - _start < duration);
        public bool isStopped => !isPlaying;

        public float time
        {
            get
            {
                if (!_playing)
                {
                    return 0f;
                }
                float t = Time.time - _start;
                return loop ? t % duration : Math.Min(t, duration);
            }
        }

        public void Play()
        {
            if (!isPlaying)
            {
                _start = Time.time;
            }
            _playing = true;
        }

        public void Stop() => _playing = false;
    }

    public class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }
}
