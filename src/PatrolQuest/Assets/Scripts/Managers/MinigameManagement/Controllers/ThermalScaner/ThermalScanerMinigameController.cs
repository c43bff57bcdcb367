/*
 * Runs a scanner minigame where the player drags a lens over the scene to find a hidden object.
 * Every frame a hidden copy of the main camera renders layer 8 alone into a mask texture and the
 * whole scene into a background texture. A RawImage under the lens shows that background through a
 * scanner material fed with the mask. Each update also raycasts from the lens and adds up the time
 * spent on a hidden object. After one second of it, the finish locks the lens and hands over to
 * the informer's teleport sequence before reporting ready.
 */
using System.Collections.Generic;
using System.Linq;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Magnifier;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Teleport;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.ThermalScaner
{
    [MinigameType(MinigameTypes.ThermalScaner)]
    public class ThermalScanerMinigameController : AbstractMinigameController<MinigameCharacterController>
    {
        /// <summary>
        /// All bits set selects every layer; 1 &lt;&lt; 8 is 256, layer 8 only.
        /// </summary>
        private const int EverythingLayerMask = -1;
        private const int HiddenObjectLayerMask = 1 << 8;

        [SerializeField] private Shader _materialScaner = null;
        [SerializeField] private List<SpriteRenderer> _hiddenObjects = null;
        [SerializeField] private Animator _bubbleAnimator = null;
        [SerializeField] private SpriteRenderer _bubbleIcon = null;

        /// <summary>
        /// Cleared once finishing starts, so the finish runs one time only.
        /// </summary>
        private bool _isGameActive = true;
        /// <summary>
        /// Seconds the lens ray has hit a hidden object. A ray with no hit resets it, but a hit on
        /// any other collider leaves it unchanged.
        /// </summary>
        private float _timeSinceFound = 0;

        private Camera _renderCamera;
        private MagnifierManipulator _manipulator;

        RenderTexture _backgroundTexture = null;

        RenderTexture _hiddenObjectMaskTexture = null;

        private GameObject _magnifierControllerContainer;

        private ThermalScannerInformer _minigameInformer;

        /// <summary>
        /// Per-frame subscription that renders the textures and checks the lens; disposed in
        /// ClearResources.
        /// </summary>
        private System.IDisposable _renderTexturesUpdater;

        protected override IObservable<string> PrepareMinigame()
        {
            return Observable.Create<string>(observer =>
            {
                // Both textures match the screen size with a 24-bit depth buffer; one render is
                // done right away so they hold content before the first update.
                _backgroundTexture = new RenderTexture(Screen.width, Screen.height, 24);
                _hiddenObjectMaskTexture = new RenderTexture(Screen.width, Screen.height, 24);

                _renderCamera = CreateRenderCamera(Camera.main);
                UpdateRenderTexture();

                Canvas canvas = UIManager.GetCanvas<MainCameraCanvas>().Canvas;

                _minigameInformer = this.MinigameObject.GetComponent<ThermalScannerInformer>();

                // The load subscription is bound to this component, while the preparation returns
                // Disposable.Empty, so disposing the preparation does not cancel the load.
                ResourceManager.LoadResourceAsync<GameObject>("Minigames/Common/ThermalScanerMinigame")
                         .Subscribe((magnifierPrefab) =>
                         {
                             if (magnifierPrefab)
                             {
                                 _magnifierControllerContainer = Instantiate(magnifierPrefab);
                                 _magnifierControllerContainer.name = magnifierPrefab.name;
                                 // Parents to the main camera canvas without keeping world
                                 // position and resets the local transform. It becomes the first
                                 // sibling, so it draws behind the canvas's other children.
                                 _magnifierControllerContainer.transform.SetParent(canvas.transform, false);
                                 _magnifierControllerContainer.transform.localPosition = Vector3.zero;
                                 _magnifierControllerContainer.transform.localRotation = Quaternion.identity;
                                 _magnifierControllerContainer.transform.localScale = Vector3.one;

                                 _magnifierControllerContainer.transform.SetAsFirstSibling();

                                 _manipulator = _magnifierControllerContainer.GetComponentInChildren<MagnifierManipulator>();
                                 // Shifts the manipulator by the lens offset so the lens, not the
                                 // manipulator root, sits at the container's center.
                                 _manipulator.transform.localPosition -= _manipulator.LensTransform.localPosition;

                                 // The background image is a child of the lens but is sized to the
                                 // whole canvas.
                                 RawImage background = CreateRawImage(_backgroundTexture, _hiddenObjectMaskTexture, _manipulator.LensTransform, canvas);
                                 background.name = "Background";

                                 _manipulator.Init();
                                 _manipulator.BackgroundTransform = background.rectTransform;

                                 // Any lens move plays the scan sound exclusively and restarts the
                                 // help timer.
                                 _manipulator.OnPositionChanged.Do(_ =>
                                 {
                                     AudioManager.PlaySoundExclusive("S0009");
                                     ResetHelp();
                                 }).Subscribe().AddTo(this);

                                 _renderTexturesUpdater = Observable.EveryUpdate().Subscribe(UpdateMinigame).AddTo(this);

                                 // Only the first hidden object is placed and used for help; its
                                 // spot is picked at random from the informer's candidates.
                                 var position = _minigameInformer.RandomPosition;
                                 _hiddenObjects[0].transform.position = position;
                                 _minigameInformer.InitObject(_hiddenObjects[0].gameObject, position);

                                 var catController = _hiddenObjects[0].GetComponentInChildren<KittyTeleportController>();
                                 if (catController != null)
                                 {
                                     catController.SetHover();
                                 }

                                 // Replays the swipe hint after each finished tutorial swipe.
                                 TutorialWindow.SwipeFinished.Subscribe((_) =>
                                 {
                                     ApplyHelp();

                                 }).AddTo(this);

                                 AudioManager.PlaySound("S0008");
                                 observer.OnNext("Minigame prepared");
                                 observer.OnCompleted();

                             }
                             else
                             {

                                 // On a missing prefab or a load error, resources are released
                                 // before the error is passed on.
                                 ClearResources();
                                 observer.OnError(new System.Exception("Minigames/Common/MagnifierMinigamenot found"));
                             }
                         }, (exception) =>
                         {
                             ClearResources();
                             observer.OnError(exception);
                         }).AddTo(this);

                return Disposable.Empty;
            });
        }

        protected override void ApplyHelp()
        {
            // The hint swipe runs from the lens halfway to the hidden object's screen point. A
            // lens at (100, 100) and an object at (300, 100) with equal z give an end at (200,
            // 100). Direction times magnitude is the distance itself, so a zero distance also ends
            // at the lens.
            var distance = Camera.main.WorldToScreenPoint(_hiddenObjects[0].transform.position) - _manipulator.ScreenPosition;
            var direction = Vector3.Normalize(distance);
            var endPoint = _manipulator.ScreenPosition + (direction * distance.magnitude * 0.5f);
            List<Vector3> positions = new List<Vector3>() { _manipulator.ScreenPosition, endPoint };

            TutorialWindow.StartSwipeTutorial(positions);
        }

        private void UpdateMinigame(long ticks)
        {
            // Textures are refreshed every frame, even before setup finishes and after the finish.
            UpdateRenderTexture();

            if (!_isGameActive || _manipulator == null)
            {
                return;
            }

            // The threshold is checked before this frame's raycast, so finishing happens on the
            // update after one second is reached, about 60 straight hit frames at 60 fps.
            if (_timeSinceFound >= 1)
            {
                _isGameActive = false;
                FinishGame();
            }

            Ray ray = Camera.main.ViewportPointToRay(_manipulator.ViewportPosition);
            Debug.DrawRay(ray.origin, 100 * ray.direction, Color.red);
            RaycastHit hit = new RaycastHit();
            if (!Physics.Raycast(ray, out hit))
            {
                _timeSinceFound = 0;
            }
            else
            {
                // A hit counts only when the hit transform's GameObject is one of the hidden
                // sprites' own GameObjects, not a parent or child of one.
                if (_hiddenObjects.Select((hiddenObject) => { return hiddenObject.gameObject; }).Contains(hit.transform.gameObject))
                {
                    _timeSinceFound += Time.deltaTime;
                }
            }
        }

        private void FinishGame()
        {
            StopHelp();

            // Pops the speech bubble, clears its icon and locks the lens before the informer
            // sequence starts.
            _bubbleAnimator.SetTrigger("explode");
            _bubbleIcon.sprite = null;

            _manipulator.IsInteractable = false;

            _minigameInformer.PlayFinishAnimation();

            // The informer subjects emit from later animation events, so subscribing after
            // starting the sequence still catches them. Ready is reported at the end of the
            // sequence.
            _minigameInformer.AnimationFinishedObservable.Subscribe(_ =>
            {
                OnFinishReady();
            });

            // Midway, once the object has teleported out, the hidden sprite is disabled, the lens
            // is switched off and the character plays its finish.
            _minigameInformer.ObjectTeleportedOutObservable.Subscribe(_ =>
            {
                _hiddenObjects[0].gameObject.SetActive(false);
                _manipulator.SwitchOff();
                CharacterController.ChatacterPlayAnimationFinish();
            });
        }

        private Camera CreateRenderCamera(Camera camera)
        {
            Camera renderCamera = new GameObject("MagnifierMinigameCamera").AddComponent<Camera>();
            // Depth 1 draws after depth-0 cameras. The black clear leaves black wherever nothing
            // on the culled layers is drawn.
            renderCamera.depth = 1;
            renderCamera.clearFlags = CameraClearFlags.SolidColor;
            renderCamera.backgroundColor = Color.black;
            renderCamera.orthographic = camera.orthographic;
            renderCamera.orthographicSize = camera.orthographicSize;
            renderCamera.nearClipPlane = camera.nearClipPlane;
            renderCamera.farClipPlane = camera.farClipPlane;
            renderCamera.fieldOfView = camera.fieldOfView;
            renderCamera.targetDisplay = camera.targetDisplay;

            // Shares the main camera's parent and transform, so both textures line up with what
            // the main camera shows.
            renderCamera.transform.SetParent(camera.transform.parent);
            renderCamera.transform.position = camera.transform.position;
            renderCamera.transform.rotation = camera.transform.rotation;
            renderCamera.transform.localScale = camera.transform.localScale;

            return renderCamera;
        }

        private void UpdateRenderTexture()
        {
            // Mask pass first, then the full pass, which leaves the camera targeting the
            // background texture.
            _renderCamera.cullingMask = HiddenObjectLayerMask;
            _renderCamera.targetTexture = _hiddenObjectMaskTexture;
            _renderCamera.Render();

            _renderCamera.cullingMask = EverythingLayerMask;
            _renderCamera.targetTexture = _backgroundTexture;
            _renderCamera.Render();
        }

        private RawImage CreateRawImage(Texture texture, Texture mask, Transform parentTransform, Canvas canvas)
        {
            RawImage rawImage = new GameObject().AddComponent<RawImage>();
            rawImage.transform.SetParent(parentTransform);

            // Each call creates a new material instance from the scanner shader, with the mask
            // bound to _MaskTex.
            rawImage.material = new Material(_materialScaner);
            rawImage.texture = texture;
            rawImage.material.SetTexture("_MaskTex", mask);
            Vector2 size = canvas.GetComponent<RectTransform>().sizeDelta;
            rawImage.rectTransform.sizeDelta = size;

            rawImage.transform.localPosition = Vector3.zero;
            rawImage.transform.localScale = Vector3.one;

            return rawImage;
        }

        public override void ClearResources()
        {
            // Also runs after a failed load, before the updater or container exist, so both are
            // null-checked. Both render textures are discarded, released and dropped.
            if (_renderTexturesUpdater != null)
            {
                _renderTexturesUpdater.Dispose();
            }

            if (_magnifierControllerContainer != null)
            {
                Destroy(_magnifierControllerContainer.gameObject);
            }

            Destroy(_renderCamera.gameObject);

            _backgroundTexture.DiscardContents();
            _hiddenObjectMaskTexture.DiscardContents();
            _backgroundTexture.Release();
            _hiddenObjectMaskTexture.Release();

            _backgroundTexture = null;
            _hiddenObjectMaskTexture = null;

            base.ClearResources();
        }
    }
}
