/*
 * Runs a hidden-object search: a clone of the main camera renders the scene every frame into a
 * screen-sized texture, and a lens shader shows that texture inside a magnifier built from a
 * prefab. PrepareMinigame creates the camera, texture, magnifier and lens material, places the
 * first hidden object at a random spot taken from the informer, and starts a per-frame update.
 * Each frame the update raycasts through the lens centre. Once about a second of hits on a hidden
 * object has built up, FinishGame hands control to the informer's exit animation. Lens movement
 * feeds the shader's global _Settings vector and restarts the help timer, and ClearResources tears
 * down what preparation created.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Magnifier
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UniRx;
    using UnityEngine;
    using UnityEngine.UI;

    using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement;
    using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Common;
    using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers;

    /// <summary>
    /// Magnifier minigame controller.
    /// </summary>
    [MinigameType(MinigameTypes.Magnifier)]
    public class MagnifierMinigameController : AbstractMinigameController<MinigameCharacterController>
    {
        /// <summary>
        /// Any collider on these objects counts as a find for the per-frame raycast, but only the
        /// first entry is moved to a random spot, used for the help direction and hidden at the
        /// end.
        /// </summary>
        [SerializeField]
        private List<SpriteRenderer> _hiddenObjects;

        [SerializeField]
        private Transform[] positions;

        [SerializeField]
        private Shader _lensShader;

        [SerializeField]
        private Animator _bubbleAnimator;

        [SerializeField]
        private SpriteRenderer _bubbleIcon;

        /// <summary>
        /// Seconds the lens has rested on a hidden object. Only a frame whose ray hits nothing
        /// resets it to zero, so hitting some other collider pauses it rather than clearing it;
        /// reaching 1.0 finishes the game.
        /// </summary>
        private float _timeSinceFound = 0.0f;

        private Camera _renderCamera;

        private RawImage _zoomImage;

        private Material _lensMaterial;

        private RenderTexture _backgroundTexture;

        private GameObject _magnifierControllerContainer;

        private MagnifierManipulator _manipulator;
        /// <summary>
        /// Cleared once the game finishes, so later frames still render the lens texture but skip
        /// the raycast, and FinishGame is reached a single time.
        /// </summary>
        private bool _checkRaycast = true;

        private MagnifierMinigameInformer _minigameInformer;

        /// <summary>
        /// Per-frame subscription that drives UpdateMinigame; ClearResources disposes it before
        /// destroying the camera it renders with.
        /// </summary>
        private IDisposable _renderTexturesUpdater;

        private const string MagnifierPrefabPath = "Minigames/Common/MagnifierMinigame";

        private const float ZoomFactor = 1.0f;

        /// <summary>
        /// Fourth component of the global _Settings vector handed to the lens shader; x and y carry
        /// the lens position and z stays at 1.
        /// </summary>
        private const float ZoomLensSize = 2.05f;

        protected override IObservable<string> PrepareMinigame()
        {
            return Observable.Create<string>(observer =>
            {
                // The clone camera must target the texture before UpdateRenderTexture renders the
                // first frame into it; the texture matches the screen in pixels and has a 24-bit
                // depth buffer.
                this._renderCamera = this.CreateRenderCamera();
                var canvas = UIManager.GetCanvas<MainCameraCanvas>().Canvas;
                this._backgroundTexture = new RenderTexture(Screen.width, Screen.height, 24);

                this._renderCamera.targetTexture = this._backgroundTexture;
                this.UpdateRenderTexture();

                this._minigameInformer = this.MinigameObject.GetComponent<MagnifierMinigameInformer>();

                // Loading is asynchronous. Everything that depends on the prefab, including the
                // per-frame update, is wired only inside this callback, and the observer completes
                // or errors only here, so the caller waits for the load.
                ResourceManager.LoadResourceAsync<GameObject>(MagnifierPrefabPath).Subscribe(magnifierPrefab =>
                {
                    if (magnifierPrefab)
                    {
                        this._magnifierControllerContainer = GameObject.Instantiate(magnifierPrefab);
                        this._magnifierControllerContainer.name = magnifierPrefab.name;
                        this._magnifierControllerContainer.transform.SetParent(canvas.transform, false);
                        this._magnifierControllerContainer.transform.localPosition = Vector3.zero;
                        this._magnifierControllerContainer.transform.localRotation = Quaternion.identity;
                        this._magnifierControllerContainer.transform.localScale = Vector3.one;
                        // Being first under the canvas makes the container draw beneath the
                        // canvas's other children.
                        this._magnifierControllerContainer.transform.SetAsFirstSibling();

                        this._manipulator = _magnifierControllerContainer.GetComponentInChildren<MagnifierManipulator>();
                        // Shifts the manipulator by the lens offset so the lens itself, not the
                        // manipulator's pivot, lands on the container's origin.
                        this._manipulator.transform.localPosition -= this._manipulator.LensTransform.localPosition;

                        // The canvas-sized RawImage under the lens shows the screen texture
                        // through the lens material; _AspectX and _AspectY give the shader the
                        // screen size in pixels.
                        this._zoomImage = this.CreateRawImage(this._backgroundTexture, this._manipulator.LensTransform, canvas);
                        this._zoomImage.name = "Background";

                        this._lensMaterial = new Material(this._lensShader);
                        this._zoomImage.material = this._lensMaterial;
                        this._zoomImage.material.shader = this._lensShader;

                        this._lensMaterial.mainTexture = this._backgroundTexture;
                        this._lensMaterial.SetFloat("_AspectX", Screen.width);
                        this._lensMaterial.SetFloat("_AspectY", Screen.height);

                        // The lens starts at (0, 0) until the manipulator reports a position.
                        Shader.SetGlobalVector("_Settings", new Vector4(0.0f, 0.0f, 1.0f, ZoomLensSize));

                        this._manipulator.Init();
                        this._manipulator.BackgroundTransform = this._zoomImage.rectTransform;

                        // AddTo ties both subscriptions to this component's lifetime, and the
                        // update also renders the lens texture each frame.
                        this._renderTexturesUpdater = Observable.EveryUpdate().Subscribe(this.UpdateMinigame).AddTo(this);
                        this._manipulator.OnPositionChanged
                            .Do(this.MoveLensEffect)
                            .Subscribe(this.MoveLensEffect)
                            .AddTo(this);

                        // InitObject must run before FinishGame can be reached, because it creates
                        // the subjects FinishGame subscribes to.
                        var newPosition = this._minigameInformer.RandomPosition;
                        this._hiddenObjects[0].transform.position = newPosition;
                        this._minigameInformer.InitObject(this._hiddenObjects[0].gameObject, newPosition);

                        TutorialWindow.SwipeFinished.Subscribe(_ => this.ApplyHelp()).AddTo(this);

                        AudioManager.PlaySound("S0008");
                        this._bubbleIcon.sprite = this._minigameInformer.GetMinigameObjectSprite();
                        observer.OnNext("Minigame prepared");
                        observer.OnCompleted();
                    }
                    else
                    {
                        // A missing prefab or a load error tears down the camera and texture made
                        // above and fails the preparation observable.
                        this.ClearResources();
                        observer.OnError(new Exception("Minigames/Common/MagnifierMinigamenot found"));
                    }
                }, exception =>
                {
                    this.ClearResources();
                    observer.OnError(exception);
                }).AddTo(this);

                // Disposing the subscription does not cancel the load; cleanup goes through
                // ClearResources.
                return Disposable.Empty;
            });
        }

        /// <summary>
        /// Each reported lens position restarts the help timer through ResetHelp, moves the
        /// shader's lens centre and plays the move sound exclusively.
        /// </summary>
        private void MoveLensEffect(Vector2 newPosition)
        {
            this.ResetHelp();

            Shader.SetGlobalVector("_Settings", new Vector4(newPosition.x, newPosition.y, 1.0f, ZoomLensSize));
            AudioManager.PlaySoundExclusive("S0009");
        }

        protected override void ApplyHelp()
        {
            // Builds a two-point swipe hint that starts at the manipulator's help position and
            // covers 70% of the screen-space offset toward the hidden object. Normalizing and then
            // multiplying by the magnitude gives back the same vector, so an offset of (200, -100)
            // ends the hint at HelpPosition plus (140, -70).
            var magnifierHelpDirection = Camera.main.WorldToScreenPoint(_hiddenObjects[0].transform.position) - this._manipulator.ScreenPosition;
            var magnifierHelpDirectionNormalized = Vector3.Normalize(magnifierHelpDirection);

            var endingPointPosition = _manipulator.HelpPosition + (magnifierHelpDirectionNormalized * magnifierHelpDirection.magnitude * 0.7f);

            var tutorialPositions = new List<Vector3>()
            {
                _manipulator.HelpPosition,
                endingPointPosition
            };

            TutorialWindow.StartMagnifierTutorial(tutorialPositions);
        }

        private void UpdateMinigame(long ticks)
        {
            // Rendering comes before any early return, so the lens keeps showing the live scene
            // even after the game ends.
            this.UpdateRenderTexture();

            // The manipulator stays null until the prefab has loaded.
            if (!_checkRaycast || _manipulator == null)
            {
                return;
            }

            // This check runs before the current frame's raycast, so the finish fires on the frame
            // after the total crosses one second; at 60 fps that is roughly 60 frames of hits.
            if (_timeSinceFound >= 1.0f)
            {
                _checkRaycast = false;
                this.FinishGame();
            }

            // Casts a 3D physics ray from the main camera through the lens centre, so hidden
            // objects need 3D colliders; the DrawRay line shows only in the editor's scene view.
            var ray = Camera.main.ScreenPointToRay(this._manipulator.ScreenPosition);
            Debug.DrawRay(ray.origin, 100f * ray.direction, Color.red, 0.0f, true);

            var hitInfo = new RaycastHit();
            bool hited = Physics.Raycast(ray, out hitInfo);

            if (!hited)
            {
                _timeSinceFound = 0.0f;
                return;
            }

            // The hit is matched against every hidden object, not only the first.
            var hiddenObjectGameObjects = _hiddenObjects.Select(hiddenObject => hiddenObject.gameObject);
            bool objectFound = hiddenObjectGameObjects.Contains(hitInfo.transform.gameObject);

            if (!objectFound)
            {
                return;
            }

            _timeSinceFound += Time.deltaTime;
        }

        /// <summary>
        /// Locks input, clears the bubble and starts the informer's exit sequence. The subjects are
        /// subscribed just after PlayFinishAnimation and receive only what it raises from then on.
        /// When the object teleports out, the lens material is removed, the object is hidden and
        /// the manipulator is switched off; OnFinishReady waits for the whole animation.
        /// </summary>
        private void FinishGame()
        {
            this.StopHelp();

            this.CharacterController.ChatacterPlayAnimationFinish();
            _bubbleAnimator.SetTrigger("explode");
            _bubbleIcon.sprite = null;

            _manipulator.IsInteractable = false;

            _minigameInformer.PlayFinishAnimation();
            _minigameInformer.AnimationFinishedObservable.Subscribe(_ =>
            {
                this.OnFinishReady();
            });

            _minigameInformer.ObjectTeleportedOutObservable.Subscribe(_ =>
            {
                this._zoomImage.material = null;
                this._hiddenObjects[0].gameObject.SetActive(false);
                this._manipulator.SwitchOff();
            });
        }

        /// <summary>
        /// Expects PrepareMinigame to have created the render camera and texture, which it destroys
        /// and releases; the updater and container can still be null when the load failed.
        /// </summary>
        public override void ClearResources()
        {
            if (this._renderTexturesUpdater != null)
            {
                this._renderTexturesUpdater.Dispose();
            }

            GameObject.Destroy(this._renderCamera.gameObject);

            if (this._magnifierControllerContainer != null)
            {
                GameObject.Destroy(this._magnifierControllerContainer.gameObject);
            }

            this._backgroundTexture.Release();

            base.ClearResources();
        }

        /// <summary>
        /// Create render camera.
        /// </summary>
        /// <returns>Render camera.</returns>
        private Camera CreateRenderCamera()
        {
            var sourceCamera = Camera.main;
            // Copies the main camera's projection, clip planes, display and transform under the
            // same parent, so the texture frames the scene exactly as the screen does. A
            // cullingMask of -1 renders every layer, and depth -1 orders this camera before
            // cameras of higher depth.
            var cloneCamera = new GameObject("MagnifierMinigameCamera").AddComponent<Camera>();

            cloneCamera.depth = -1.0f;
            cloneCamera.cullingMask = -1;
            cloneCamera.clearFlags = sourceCamera.clearFlags;
            cloneCamera.orthographic = sourceCamera.orthographic;
            cloneCamera.orthographicSize = sourceCamera.orthographicSize;
            cloneCamera.nearClipPlane = sourceCamera.nearClipPlane;
            cloneCamera.farClipPlane = sourceCamera.farClipPlane;
            cloneCamera.fieldOfView = sourceCamera.fieldOfView;
            cloneCamera.targetDisplay = sourceCamera.targetDisplay;

            cloneCamera.transform.SetParent(sourceCamera.transform.parent);
            cloneCamera.transform.position = sourceCamera.transform.position;
            cloneCamera.transform.rotation = sourceCamera.transform.rotation;
            cloneCamera.transform.localScale = sourceCamera.transform.localScale;

            return cloneCamera;
        }

        /// <summary>
        /// Update render texture.
        /// </summary>
        private void UpdateRenderTexture()
        {
            // Forces a render into the target texture on demand; it is called once at setup and
            // then every frame.
            this._renderCamera.Render();
        }

        /// <summary>
        /// Create raw image.
        /// </summary>
        /// <param name="texture">Raw image texture.</param>
        /// <param name="parentTransform">Parent transform.</param>
        /// <param name="canvas">Canvas.</param>
        /// <returns>Raw image.</returns>
        private RawImage CreateRawImage(Texture texture, Transform parentTransform, Canvas canvas)
        {
            // The unnamed RawImage is sized to the canvas's sizeDelta, so the lens window maps
            // onto a full-canvas copy of the screen. Local position and scale are reset after
            // parenting so the image centres on the lens at unit scale.
            var rawImage = new GameObject().AddComponent<RawImage>();
            rawImage.transform.SetParent(parentTransform);
            rawImage.texture = texture;

            var canvasSize = canvas.GetComponent<RectTransform>().sizeDelta;
            rawImage.rectTransform.sizeDelta = canvasSize;

            rawImage.transform.localPosition = Vector3.zero;
            rawImage.transform.localScale = Vector3.one;

            return rawImage;
        }
    }
}
