/*
 * Runs the light minigame, in which the player traces a symbol to light up the character and clear
 * a fog or darkness entity. PrepareMinigame picks a symbol prefab from saved level progress and
 * places it on the overlay canvas at the informer's position. As the symbol fills, it steps up the
 * rim glow on the character's materials and a full-screen light effect. When the fill completes,
 * the character plays its cast animation, and an event near the end of that animation restores the
 * materials and starts the informer's finish animation. The informer's finished signal then calls
 * OnFinishReady. ClearResources tears down the symbol, mask camera and render texture that
 * PrepareMinigame created.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using DRARITEC.PatrolQuest.Assets.Scripts.AnimationUtility;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Wind;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement;
using UniRx;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Light
{
    [MinigameType(MinigameTypes.Light)]
    public class LightMinigameController : AbstractMinigameController<MinigameCharacterController>
    {
        /// <summary>
        /// Displays the mask render texture stretched over the canvas; its material's _Amount and
        /// _Intensity are tweened as the symbol fills and reset by DiscardMaterials.
        /// </summary>
        [SerializeField] private RawImage  _characterLightFX;
        /// <summary>
        /// Grown to scale 10 and faded to transparent, both over 0.25 s, when the cast animation
        /// event fires.
        /// </summary>
        [SerializeField] private SpriteRenderer _lightExplosion;
        /// <summary>
        /// Candidate prefabs; the list's Count is passed to the save data as the range for the
        /// chosen index.
        /// </summary>
        [SerializeField] private List<LightSymbol> _symbols;

        /// <summary>
        /// Taken from Renderer.materials, which gives per-renderer material instances, so tweening
        /// them changes only this character.
        /// </summary>
        private List<Material> _characterMaterials;
        private Color _materialRimColor = Color.black;
        /// <summary>
        /// Original values saved before the glow is applied: x holds _RimPower and y holds
        /// _RimFactor. DiscardMaterials restores them together with _materialRimColor.
        /// </summary>
        private Vector2 _materialRimPowerFactor = Vector2.zero;
        /// <summary>
        /// Created in PrepareMinigame and destroyed in ClearResources; it renders into
        /// _characterFXmask.
        /// </summary>
        private Camera _characterFXcamera;
        private RenderTexture _characterFXmask;
        private LightSymbol _currentSymbol;
        private MinigameEffects _effects;
        private AnimationEventsListener _characterEventsListener;
        /// <summary>
        /// Init looks for both informers on MinigameObject; later code uses this one when it is
        /// non-null and otherwise falls back to the boss informer.
        /// </summary>
        private LightMinigameInformer _minigameInformer;
        private LightBossMinigameInformer _lightBossMinigameInformer;

        /// <summary>
        /// Подчищает за собой все ресурсы.
        /// </summary>
        public override void ClearResources()
        {
            // Expects PrepareMinigame to have run, because the symbol, camera and mask it created
            // are torn down unconditionally here. The effects are optional, so they are
            // null-checked.
            if (_effects != null) _effects.Show(false);
            Destroy(_currentSymbol.gameObject);
            Destroy(_characterFXcamera);
            Destroy(_characterLightFX);
            // Frees the texture's GPU contents.
            _characterFXmask.DiscardContents();
            _characterFXmask.Release();
            base.ClearResources();
        }

        #region Overridden methods

        /// <summary>
        /// All setup runs inside Observable.Create, so nothing happens until something subscribes.
        /// It emits one message and completes, and it returns Disposable.Empty, so unsubscribing
        /// does not undo the setup.
        /// </summary>
        protected override IObservable<string> PrepareMinigame()
        {
            return Observable.Create<string>(observer =>
            {
                Debug.Log("Start minigame LightMinigame");
                var canvas = UIManager.GetCanvas<MainOverlayCanvas>().Canvas;
                
                // Must come before the symbol is positioned and before the finish event is
                // registered, because both read the informer fields that Init fills.
                Init();

                int index = SaveData.LevelProgress.GetAvailableMinigameIndex(MinigameTypes.Light, _symbols.Count);
                _currentSymbol = Object.Instantiate(_symbols[index]);
                _currentSymbol.Init(
                    GlobalConfig,
                    GetCharacterType());
                // First sibling on the overlay canvas, so it draws beneath the canvas's other
                // children.
                _currentSymbol.transform.SetParent(canvas.transform);
                _currentSymbol.transform.SetAsFirstSibling();
                _currentSymbol.transform.position = _minigameInformer != null ? _minigameInformer.SymbolPosition : _lightBossMinigameInformer.SymbolPosition;
                _currentSymbol.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 45.0f);
                _currentSymbol.transform.localScale = Vector3.one;

                // The listener is attached at runtime. Its event fires 1.3 s before the end of
                // "Magic_02": for a 3.0 s clip, clipLength is 1.7.
                _characterEventsListener = CharacterController.gameObject.AddComponent<AnimationEventsListener>();
                float clipLength = CharacterController.GetAnimationClipLength("Magic_02") - 1.3f;
                _characterEventsListener.AddAnimationEvent("Magic_02",
                    clipLength,
                    () =>
                    {
                        // Restores the materials and hides the light effect before the informer's
                        // finish animation starts, so the glow doesn't last into the entity's
                        // destruction.
                        DiscardMaterials();
                        _characterLightFX.gameObject.SetActive(false);
                        if (_minigameInformer != null)
                            _minigameInformer.PlayFinishAnimation();
                        else
                            _lightBossMinigameInformer.PlayFinishAnimation();

                        AudioManager.StopLooped("S0028");

                        _currentSymbol.gameObject.SetActive(false);
                        AudioManager.PlaySound("S0058");

                        _lightExplosion.transform.DOScale(new Vector3(10.0f, 10.0f, 1.0f), 0.25f);
                        // The getter is a constant 1.0, so the fade always starts from fully
                        // opaque, whatever the sprite's current alpha.
                        DOTween.To(() => 1.0f,
                            value =>
                            {
                                _lightExplosion.color = new Color(_lightExplosion.color.r,
                                    _lightExplosion.color.g,
                                    _lightExplosion.color.b,
                                    value);
                            },
                            0.0f,
                            0.25f);
                    });

                // Each fill step resets the help timer. When the fill completes (fillAmount
                // reaches 1), help stops and the character is asked to play animation event 0.
                _currentSymbol.FillAmountObservable
                    .Do(value =>
                    {
                        ResetHelp();
                    })
                    .DoOnCompleted(() =>
                    {
                        StopHelp();
                        CharacterController.ChatacterPlayAnimationEvent(0);
                    })
                    .Subscribe();

                // First fires once and then unsubscribes. A single large step, such as 0.1 to 0.6,
                // fires both the 0.2 and 0.5 stages on the same value. _characterMaterials is only
                // assigned further down, but these callbacks run during later drags, after that
                // assignment.
                _currentSymbol.FillAmountObservable
                    .First(x => x > 0.2f)
                    .Subscribe(_ =>
                    {
                        // All materials are set to the value read from the first material,
                        // tweening the rim factor to 0.5 over 1 s.
                        DOTween.To(() => _characterMaterials[0].GetFloat("_RimFactor"),
                            value => { _characterMaterials.ForEach(x => x.SetFloat("_RimFactor", value)); },
                            0.5f,
                            1.0f);
                        DOTween.To(() => _characterLightFX.material.GetFloat("_Amount"),
                            value => { _characterLightFX.material.SetFloat("_Amount", value); },
                            0.002f,
                            1.0f);
                    });

                _currentSymbol.FillAmountObservable
                    .First(x => x > 0.5f)
                    .Subscribe(_ =>
                    {
                        // Second stage: rim factor 1.0, rim power 2.0 and screen effect amount
                        // 0.005, each over 1 s.
                        DOTween.To(() => _characterMaterials[0].GetFloat("_RimFactor"),
                            value => { _characterMaterials.ForEach(x => x.SetFloat("_RimFactor", value)); },
                            1.0f,
                            1.0f);
                        DOTween.To(() => _characterMaterials[0].GetFloat("_RimPower"),
                            value => { _characterMaterials.ForEach(x => x.SetFloat("_RimPower", value)); },
                            2.0f,
                            1.0f);
                        DOTween.To(() => _characterLightFX.material.GetFloat("_Amount"),
                            value => { _characterLightFX.material.SetFloat("_Amount", value); },
                            0.005f,
                            1.0f);
                    });

                _currentSymbol.FillAmountObservable
                    .First(x => x > 0.8f)
                    .Subscribe(_ =>
                    {
                        // Last stage: rim power down to 0.6, effect amount 0.006 and effect
                        // intensity up to 2.0.
                        DOTween.To(() => _characterMaterials[0].GetFloat("_RimPower"),
                            value => { _characterMaterials.ForEach(x => x.SetFloat("_RimPower", value)); },
                            0.6f,
                            1.0f);
                        DOTween.To(() => _characterLightFX.material.GetFloat("_Amount"),
                            value => { _characterLightFX.material.SetFloat("_Amount", value); },
                            0.006f,
                            1.0f);
                        DOTween.To(() => _characterLightFX.material.GetFloat("_Intensity"),
                            value => { _characterLightFX.material.SetFloat("_Intensity", value); },
                            2.0f,
                            1.0f);
                    });

                // Loops the sound while a drag is in progress; AddTo ties the subscription to this
                // component's lifetime.
                _currentSymbol.BeginDragObservable
                    .Do(_ => { AudioManager.PlayLooped("S0028"); })
                    .Subscribe()
                    .AddTo(this);
                _currentSymbol.EndDragObservable
                    .Do(_ => { AudioManager.StopLooped("S0028"); })
                    .Subscribe()
                    .AddTo(this);

                // Only the first SkinnedMeshRenderer found under the character is affected.
                _characterMaterials =
                    CharacterController.GetComponentInChildren<SkinnedMeshRenderer>().materials.ToList();
                // Saved before the overrides below, which would otherwise overwrite them.
                _materialRimPowerFactor = new Vector2(_characterMaterials[0].GetFloat("_RimPower"),
                    _characterMaterials[0].GetFloat("_RimFactor"));
                _materialRimColor = _characterMaterials[0].GetColor("_RimColor");
                // Starting look: rim power 5 and a yellow-orange rim (1, 0.8, 0). The rim factor
                // starts at 0, and the fill stages tween it upward.
                _characterMaterials.ForEach(x => x.SetFloat("_RimPower", 5.0f));
                _characterMaterials.ForEach(x => x.SetColor("_RimColor", new Color(1.0f, 0.8f, 0.0f, 1.0f)));
                _characterMaterials.ForEach(x => x.SetFloat("_Intensity", 1.0f));
                _characterMaterials.ForEach(x => x.SetFloat("_RimFactor", 0.0f));

                // Screen-sized, with 0 depth bits, meaning no depth buffer.
                _characterFXmask = new RenderTexture(Screen.width, Screen.height, 0);
                _characterFXcamera = CreateCharacterFXCamera(_characterFXmask);
                _characterLightFX.texture = _characterFXmask;
                _characterLightFX.transform.SetParent(canvas.transform);
                _characterLightFX.transform.localScale = Vector3.one;
                _characterLightFX.transform.localRotation = Quaternion.identity;
                // Zero offsets make the rect match its anchors' area.
                _characterLightFX.GetComponent<RectTransform>().offsetMax = Vector2.zero;
                _characterLightFX.GetComponent<RectTransform>().offsetMin = Vector2.zero;
                _characterLightFX.transform.SetAsFirstSibling();
                // Kept hidden until the camera zoom finishes and InitEnergyFX shows it.
                _characterLightFX.gameObject.SetActive(false);
                _characterLightFX.material.SetFloat("_Amount", 0.0f);

                _effects = MinigameObject.GetComponentInChildren<MinigameEffects>();
                if (_effects != null) _effects.Show(true);

                // Emitted before the camera tween and tutorial subscription below, which are still
                // set up synchronously within this call.
                observer.OnNext("Minigame prepared");
                observer.OnCompleted();

                MinigameAnimateCameraFovTween(GlobalConfig.MinigameCameraFovValue, GlobalConfig.DanceMinigameCameraFovTime)
                    .OnComplete(InitEnergyFX);

                // Every time a tutorial circle finishes, help is applied again, which starts a new
                // circle.
                TutorialWindow.CircleFinished
                    .Subscribe(_ =>
                    {
                        ApplyHelp();
                    })
                    .AddTo(this);

                return Disposable.Empty;
            });
        }

        /// <summary>
        /// The mask camera copied only the main camera's position when it was created. Field of
        /// view is copied here, after the zoom, so the mask lines up with the main view.
        /// </summary>
        private void InitEnergyFX()
        {
            _characterFXcamera.fieldOfView = Camera.main.fieldOfView;
            _characterLightFX.gameObject.SetActive(true);
        }

        /// <summary>
        /// The boss informer takes precedence when both are present. Its finished signal triggers
        /// OnFinishReady, and its finishing signal starts the character's finish animation. If
        /// neither informer is found, an error is logged and nothing is subscribed.
        /// </summary>
        private void Init()
        {
            _minigameInformer = MinigameObject.GetComponent<LightMinigameInformer>();
            _lightBossMinigameInformer = MinigameObject.GetComponent<LightBossMinigameInformer>();

            if (_lightBossMinigameInformer != null)
            {
                _lightBossMinigameInformer.AnimationFinishedObservable
                    .Subscribe(_ =>
                    {
                        OnFinishReady();
                    });

                _lightBossMinigameInformer.AnimationFinishingObservable
                    .Subscribe(_ =>
                    {
                        CharacterController.ChatacterPlayAnimationFinish();
                    });
            }
            else if (_minigameInformer != null)
            {
                _minigameInformer.AnimationFinishedObservable
                    .Subscribe(_ =>
                    {
                        OnFinishReady();
                    });

                _minigameInformer.AnimationFinishingObservable
                    .Subscribe(_ =>
                    {
                        CharacterController.ChatacterPlayAnimationFinish();
                    });
            }
            else Debug.LogError($"[{nameof(LightMinigameController)}::InitDarkness] Failed to get minigame informer");
        }

        /// <summary>
        /// Circles the symbol's centre using half of TutorialRadius as the radius, with 3.0 as the
        /// third argument.
        /// </summary>
        protected override void ApplyHelp()
        {
            base.ApplyHelp();
            TutorialWindow.StartCircleTutorial(_currentSymbol.transform.position,
                _currentSymbol.TutorialRadius * 0.5f,
                3.0f);
        }
        #endregion

        /// <summary>
        /// _Intensity is reset to 1.0, a fixed value, because its original was not saved.
        /// </summary>
        private void DiscardMaterials()
        {
            _characterLightFX.material.SetFloat("_Amount", 0.0f);
            _characterMaterials.ForEach(x => x.SetFloat("_RimPower", _materialRimPowerFactor.x));
            _characterMaterials.ForEach(x => x.SetColor("_RimColor", _materialRimColor));
            _characterMaterials.ForEach(x => x.SetFloat("_Intensity", 1.0f));
            _characterMaterials.ForEach(x => x.SetFloat("_RimFactor", _materialRimPowerFactor.y));
        }

        /// <summary>
        /// Renders only layer 10 (mask 1 &lt;&lt; 10 = 1024) into the given texture and clears to a
        /// solid colour each frame. Depth 1 orders it after lower-depth cameras. It is Untagged, so
        /// Camera.main still finds the main camera.
        /// </summary>
        private Camera CreateCharacterFXCamera(RenderTexture maskRT)
        {
            var mainCamera = Camera.main;
            var nCam = new GameObject("MaskCamera");
            var cam = nCam.AddComponent<Camera>();
            cam.orthographic = mainCamera.orthographic;
            cam.tag = "Untagged";
            cam.cullingMask = 1 << 10;
            cam.depth = 1.0f;
            cam.targetTexture = maskRT;
            cam.transform.position = mainCamera.transform.position;
            cam.clearFlags = CameraClearFlags.SolidColor;
            return cam;
        }
    }
}
