/*
 * Lets the player wipe a mask off a UI texture by dragging. Init picks a theme colour and adopts
 * and initialises the TextureMaskObject. It then builds a brush quad and a dedicated orthographic
 * camera that renders into a screen-sized RenderTexture, which serves as that object's mask.
 * OnDrag moves the brush under the pointer and reports progress, and drag begin and end are
 * forwarded through their own subjects. Dispose releases what Init created, so Init must run
 * first.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Freezing
{
    using DRARITEC.PatrolQuest.Assets.Scripts.Common;
    using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
    using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
    using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Common;

    using UniRx;
    using UnityEngine;
    using UnityEngine.EventSystems;

    using global::UnityDI;
    using global::UnityDI.SceneObjectBinding;


    using UnityEngine.UI;

    public class FreezingMinigameBrushManipulator : ExtendedSceneObject, IDragHandler, IBeginDragHandler, IEndDragHandler, IAttachable
    {
        #region Fields

        [SerializeField]
        private Shader _brushShader;
        private TextureMaskObject _currentTextureMaskObject;
        private GameObject _brush;
        private Camera _maskCamera;
        private RenderTexture _renderTexture;

        private readonly Subject<Unit> _beginDragSubject = new Subject<Unit>();
        private readonly Subject<Unit> _endDragSubject = new Subject<Unit>();
        private readonly Subject<float> _progressReporter = new Subject<float>();

        #endregion

        #region Properties

        /// <summary>
        /// Named UnityDI injection; the controller uses it to attach this object to its canvas.
        /// </summary>
        [Dependency("UIAttacher")]
        public IAttacher Attacher { get; set; }

        /// <summary>
        /// Supplies the theme colours and brush size, so it must be injected before Init.
        /// </summary>
        [Dependency]
        public GlobalConfig Config { private get; set; }

        public IObservable<Unit> BeginDragObservable
        {
            get { return this._beginDragSubject; }
        }

        public IObservable<Unit> EndDragObservable
        {
            get { return this._endDragSubject; }
        }
        
        /// <summary>
        /// Emits 1 minus the mask object's remaining amount on every drag event; a remaining 0.3 is
        /// reported as 0.7.
        /// </summary>
        public IObservable<float> OnProgressChanged
        {
            get
            {
                return this._progressReporter;
            }
        }
        
        #endregion

        public void Init(TextureMaskObject textureMaskObject, CharacterTypes characterType)
        {
            // Character types not listed keep this black default; the base and Fairy variants of
            // each character share one colour.
            Color themeColor = Color.black;
            switch (characterType)
            {
                case CharacterTypes.Alyonka:
                case CharacterTypes.AlyonkaFairy:
                    themeColor = this.Config.AlyonkaColor;
                    break;
                case CharacterTypes.Sneshka:
                case CharacterTypes.SneshkaFairy:
                    themeColor = this.Config.SneshkaColor;
                    break;
                case CharacterTypes.Masha:
                case CharacterTypes.MashaFairy:
                    themeColor = this.Config.MashaColor;
                    break;
                case CharacterTypes.Varya:
                case CharacterTypes.VaryaFairy:
                    themeColor = this.Config.VaryaColor;
                    break;
            }
            this._currentTextureMaskObject = textureMaskObject;
            this._currentTextureMaskObject.transform.SetParent(this.transform);
            this._currentTextureMaskObject.Init(themeColor);

            // Init mask brush
            this._brush = new GameObject("MaskBrush")
            {
                layer = LayerMask.NameToLayer("HiddenObject"),
            };
            MeshFilter meshFilter = this._brush.AddComponent<MeshFilter>();
            MeshRenderer meshRenderer = this._brush.AddComponent<MeshRenderer>();
            meshFilter.mesh = this.CreateBrushQuad();
            meshRenderer.material = new Material(this._brushShader);
            // Placing the brush at world (Screen.width, Screen.height) keeps it away from the mask
            // camera's view until the first drag moves it.
            this._brush.transform.position = new Vector3(Screen.width, Screen.height);

            // Init brush camera
            GameObject cameraGameObject = new GameObject("MaskCamera");
            this._maskCamera = cameraGameObject.AddComponent<Camera>();
            this._maskCamera.orthographic = true;
            this._maskCamera.tag = "Untagged";
            this._maskCamera.cullingMask = 256;
            this._renderTexture = new RenderTexture(Screen.width, Screen.height, 0);
            // The camera renders into the RenderTexture rather than the screen, and that texture
            // is handed to the mask object.
            this._maskCamera.targetTexture = this._renderTexture;
            this._currentTextureMaskObject.SetMask(this._renderTexture);

            // One manual render with a black solid-colour clear blanks the texture. After the
            // switch to Nothing, later renders never clear it, so every brush position drawn stays
            // in the mask.
            this._maskCamera.clearFlags = CameraClearFlags.SolidColor;
            this._maskCamera.backgroundColor = Color.black;
            this._maskCamera.Render();
            this._maskCamera.clearFlags = CameraClearFlags.Nothing;
        }

        /// <summary>
        /// Maps the pointer through the main camera's viewport into the mask camera's world space,
        /// so a pointer at the screen centre lands at the centre of the mask camera's view. The
        /// brush is placed at z = 1 there, and progress is 1 minus the amount left at the pointer's
        /// screen position.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            Vector2 pos = new Vector2(eventData.position.x, eventData.position.y);
            Vector3 mousePointViewport = Camera.main.ScreenToViewportPoint(eventData.position);
            Vector3 worldPos = this._maskCamera.ViewportToWorldPoint(mousePointViewport);
            float left = this._currentTextureMaskObject.GetPointsLeftValue(pos);
            float koefX = (float)Screen.width / this._currentTextureMaskObject.CanvasSizeDelta.x;
            float koefY = (float) Screen.height / this._currentTextureMaskObject.CanvasSizeDelta.y;
            Vector2 debugBrush = new Vector2(pos.x / koefX, pos.y / koefY);
            this._brush.transform.position = new Vector3(worldPos.x, worldPos.y, 1f);
            Debug.Log("[BrushManipulator::OnDrag] Left amount = " + left + System.Environment.NewLine + "; Brush position: " + pos + System.Environment.NewLine + "Debug brush pos: " + debugBrush);
            this._progressReporter.OnNext(1.0f - left);
        }

        /// <summary>
        /// Builds a square of side 2 × BrushSize centred on the origin, with UVs spanning 0 to 1
        /// and two triangles sharing the 1–2 diagonal; with a BrushSize of 0.5 the corners lie at
        /// ±0.5.
        /// </summary>
        private Mesh CreateBrushQuad()
        {
            Mesh mesh = new Mesh();

            Vector3[] vertices = new Vector3[4] {
                new Vector3(1, 1, 0) * this.Config.BrushSize,
                new Vector3(1, -1, 0) * this.Config.BrushSize, 
                new Vector3(-1, 1, 0) * this.Config.BrushSize,
                new Vector3(-1, -1, 0) * this.Config.BrushSize,  
            };

            Vector2[] uvs = new Vector2[4] {
                new Vector2(1, 1),
                new Vector2(1, 0),
                new Vector2(0, 1),
                new Vector2(0, 0)
            };

            int[] triangles = new int[6] {
                0, 1, 2,
                2, 1, 3
            };

            mesh.vertices = vertices;
            mesh.uv = uvs;
            mesh.triangles = triangles;
            return mesh;
        }

        /// <summary>
        /// Unity defers Destroy to the end of the frame. The RenderTexture is discarded and
        /// released to free its GPU memory.
        /// </summary>
        public void Dispose()
        {
            Destroy(this._brush);
            Destroy(this._maskCamera.gameObject);
            this._brush = null;
            this._maskCamera = null;
            this._renderTexture.DiscardContents();
            this._renderTexture.Release();
        }

        #region Overrides
        
        public void OnBeginDrag(PointerEventData eventData)
        {
            this._beginDragSubject.OnNext(Unit.Default);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            this._endDragSubject.OnNext(Unit.Default);
        }
        #endregion
    }
}
