/*
 * Draws a sprite as a quad on the object's own MeshFilter and MeshRenderer, in edit mode as well
 * as in play mode. Update rebuilds the mesh only while _canUpdate is set. The flag starts true,
 * and deserialization and transform changes on RectTransform objects set it again. On a
 * RectTransform the quad size follows the rect. Each rebuild creates a fresh mesh and a fresh
 * material copy and destroys the previous ones, so the renderer never shares the serialized
 * _material.
 */
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Common
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(MeshFilter))]
    [RequireComponent(typeof(MeshRenderer))]
    public class CustomSpriteRenderer : MonoBehaviour, ISerializationCallbackReceiver
    {
        [SerializeField] private Color _color = Color.white;

        [SortingLayerProperty]
        [SerializeField] private string _sortingLayer = "Default";

        [SerializeField] private Sprite _sprite;
        [SerializeField] private Material _material;

        /// <summary>
        /// The size is centered on the pivot, so only width and height shape the quad.
        /// </summary>
        [LockableProperty(typeof(CustomSpriteRenderer), nameof(_lockSize))]
        [SerializeField] private Rect _size;

        [SerializeField] private int _orderInLayer;

        /// <summary>
        /// This is the per-instance material currently assigned to the renderer; SetMesh replaces
        /// it on every rebuild.
        /// </summary>
        private Material _mapSelectionMaterial;
        /// <summary>
        /// The last built mesh is kept so the next rebuild can destroy it.
        /// </summary>
        private Mesh _mesh;
        private RectTransform _rectTransform;
        private bool _canUpdate = true;
        /// <summary>
        /// This is the flag named by the LockableProperty attribute on _size; it is set when a
        /// RectTransform drives the size.
        /// </summary>
        private bool _lockSize;



        public Material Material
        {
            get
            {
                // A copy is created lazily if this getter runs before Awake or a rebuild has
                // assigned one.
                if(_mapSelectionMaterial == null)
                {
                    MeshRenderer renderer = GetComponent<MeshRenderer>();

                    _mapSelectionMaterial = Instantiate(renderer.material);
                    renderer.material = _mapSelectionMaterial;
                }

                return _mapSelectionMaterial;
            }
        }



        private void Awake()
        {
            // DontSave keeps these components out of saved scenes and prefabs.
            GetComponent<MeshRenderer>().hideFlags = HideFlags.DontSave;
            GetComponent<MeshFilter>().hideFlags = HideFlags.DontSave;

            // Create new material from renderer material
            {
                MeshRenderer renderer = GetComponent<MeshRenderer>();

                _mapSelectionMaterial = Instantiate(renderer.material);
                renderer.material = _mapSelectionMaterial;
            }
        }

        private void OnEnable()
        {
            _rectTransform = GetComponent<RectTransform>();

            // The quad size then follows the rect instead of the serialized _size.
            if(_rectTransform)
                _lockSize = true;
        }

        private void Update()
        {
            // Locked!
            if(_rectTransform && transform.hasChanged)
            {
                // The rect is read only when transform.hasChanged is set, and the flag is then
                // cleared so the size is not recopied every frame.
                _size.width = _rectTransform.rect.width;
                _size.height = _rectTransform.rect.height;

                transform.hasChanged = false;
                _canUpdate = true;
            }
            
            if(_canUpdate)
            {
                SetMesh();
                _canUpdate = false;
            }
        }

        public void SetTexture(RenderTexture newTexture)
        {
            // Set on the shown copy, and on _material so that later rebuilds keep it.
            Material.SetTexture("_MainTex", newTexture);
            if(_material)
                _material.SetTexture("_MainTex", newTexture);
        }

        /// <summary>
        /// The mesh is rebuilt immediately, and _canUpdate is cleared so Update does not rebuild it
        /// again.
        /// </summary>
        public void SetColor(Color color)
        {
            _color = color;

            SetMesh();
            _canUpdate = false;
        }

        [ContextMenu("Set")]
        private void SetMesh()
        {
            MeshFilter meshFilter = GetComponent<MeshFilter>();
            Mesh mesh = new Mesh();

            // The corners run bottom-left, top-left, top-right, bottom-right around the origin;
            // width 2 and height 1 give x from -1 to 1 and y from -0.5 to 0.5.
            mesh.SetVertices(new List<Vector3>()
            {
                new Vector3(-_size.width / 2f, -_size.height / 2f),
                new Vector3(-_size.width / 2f, _size.height / 2f),
                new Vector3(_size.width / 2f, _size.height / 2f),
                new Vector3(_size.width / 2f, -_size.height / 2f)
            });

            // The triangles 0-1-2 and 2-3-0 split the quad along its diagonal.
            mesh.SetTriangles(new int[] { 0, 1, 2, 2, 3, 0 }, 0);

            // The UVs follow the same corner order, so the whole texture maps onto the quad.
            mesh.SetUVs(0, new List<Vector2>()
            {
                new Vector2(0, 0),
                new Vector2(0, 1),
                new Vector2(1, 1),
                new Vector2(1, 0)
            });

            mesh.SetColors(new List<Color>()
            {
                _color, _color, _color, _color
            });

            // The new mesh is assigned before the old one is destroyed.
            meshFilter.mesh = mesh;
            DestroyOwned(_mesh);
            _mesh = mesh;

            // Material
            _material = _material ?? new Material(Shader.Find("Sprites/Default"));

            // The texture is set on a copy so the serialized _material is left unchanged.
            Material newMaterial = new Material(_material);

            if(_sprite)
                newMaterial.mainTexture = _sprite.texture;
            
            MeshRenderer renderer = GetComponent<MeshRenderer>();

            renderer.material = newMaterial;
            DestroyOwned(_mapSelectionMaterial);
            _mapSelectionMaterial = newMaterial;

            renderer.sortingLayerName = _sortingLayer;
            renderer.sortingOrder = _orderInLayer;
        }

        /// <summary>
        /// Destroy is deferred and meant for play mode; outside play mode, DestroyImmediate is used
        /// instead.
        /// </summary>
        private static void DestroyOwned(Object obj)
        {
            if(obj == null)
                return;

            if(Application.isPlaying)
                Destroy(obj);
            else
                DestroyImmediate(obj);
        }

        public void OnBeforeSerialize() { }
        /// <summary>
        /// Unity API calls are not allowed during deserialization, so the rebuild is only flagged
        /// here and happens in the next Update.
        /// </summary>
        public void OnAfterDeserialize()
        {
            _canUpdate = true;
        }
    }
}
