/*
 * Draws a full-screen loading background with a spinning throbber through immediate-mode GUI, also
 * in edit mode, and persists across scene loads while playing. Showing it blocks UI interaction
 * and activates the object. Hiding runs a fader cycle: once the fader is opaque, the screen is
 * deactivated, interaction is restored, the fader fades out, and the hidden event is raised.
 * Throbber position and size are in background texture pixels, mapped with the background's own
 * scale.
 */
using System;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement;
using UniRx;
using UnityDI;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.LoadingManagement {
    [ExecuteInEditMode]
    public class LoadingScreenManager : MonoBehaviour {
        [SerializeField]
        private Texture2D _backgroundTexture;
        [SerializeField]
        private Texture2D _throbberTexture;
        [SerializeField]
        private Color _throbberColor = AdditionalColorConsts.HexToColor("#FF7DEBFF");
        [SerializeField]
        private Vector2 _throbberOriginalSize = new Vector2(600, 600);
        [SerializeField]
        private Vector2 _throbberOriginalPosition = new Vector2(1500, 140);
        /// <summary>
        /// Degrees added on every repaint, so spin speed depends on frame rate.
        /// </summary>
        [SerializeField]
        private float _throbberRotationAngleDelta = 5f;
        [SerializeField]
        private float _throbberScaleFactor = 0.65f;
        private float _throbberRotationAngle;
        private Color _backgroundTextureColor = Color.white;
        private Subject<Unit> _loadingScreenHiddenSubject = new Subject<Unit>();

        [Dependency]
        public GlobalConfig GlobalConfig { private get; set; }

        [Dependency]
        public UIManager UIManager { private get; set; }
        
        [Dependency]
        public FaderManager FaderManager { private get; set; }

        public IObservable<Unit> LoadingScreenHiddenObservable {
            // First makes each subscription receive only the next hide and then complete.
            get { return _loadingScreenHiddenSubject.First(); }
        }

        public void Awake() {
            // Guarded because of ExecuteInEditMode, so these calls apply only in play mode.
            if (Application.isPlaying) {
                DontDestroyOnLoad(gameObject);
            }
        }

        public void ShowLoadingScreen() {
            if (Application.isPlaying) {
                UIManager.BlockInteractivity(true, string.Empty);
                gameObject.SetActive(true);
            }
        }

        public void HideLoadingScreen() {
            if (Application.isPlaying) {
                // The fader covers the screen before the loading screen is switched off, hiding
                // the swap.
                FaderManager.Show(() => {
                    gameObject.SetActive(false);
                    UIManager.BlockInteractivity(false, string.Empty);
                    FaderManager.Hide();
                    _loadingScreenHiddenSubject.OnNext(Unit.Default);
                });
            }
        }

        public void OnGUI() {
            if (Event.current.type.Equals(EventType.Repaint)) {
                Color initialColor = GUI.color;
                GUI.color = _backgroundTextureColor;
                GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), _backgroundTexture, ScaleMode.ScaleAndCrop);
                // Ratios of texture size to screen size per axis. The smaller ratio is the
                // ScaleAndCrop scale, and the overflow on the other axis is split in half as a
                // crop offset.
                float sourceAspect = (float)_backgroundTexture.width / Screen.width;
                float targetAspect = (float)_backgroundTexture.height / Screen.height;
                Vector2 offset = Vector2.zero;
                float aspect = 1f;
                if (sourceAspect > targetAspect) {
                    aspect = targetAspect;
                    // Example: a 2048x1536 texture on a 1024x1024 screen gives ratios 2 and 1.5.
                    // Aspect 1.5 makes the drawn width about 1365, so offset x is about 171.
                    offset[0] = (_backgroundTexture.width / aspect - Screen.width) / 2f;
                } else {
                    aspect = sourceAspect;
                    offset[1] = (_backgroundTexture.height / aspect - Screen.height) / 2f;
                }

                Vector3 position = new Vector3(_throbberOriginalPosition.x / aspect - offset.x, _throbberOriginalPosition.y / aspect - offset.y);
                Vector2 size = (_throbberOriginalSize / aspect) * _throbberScaleFactor;

                Matrix4x4 initialMatrix = GUI.matrix;
                // Rotation goes into GUI.matrix about the throbber position, which is why the rect
                // below is centred on the origin.
                GUI.matrix = Matrix4x4.TRS(transform.position + position, Quaternion.Euler(0f, 0f, _throbberRotationAngle += _throbberRotationAngleDelta), transform.lossyScale);
                GUI.color = _throbberColor;
                GUI.DrawTexture(new Rect(-size.x / 2f, -size.y / 2f, size.x, size.y), _throbberTexture);
                // Restores the matrix and colour so later OnGUI drawing is unaffected.
                GUI.matrix = initialMatrix;
                GUI.color = initialColor;
            }
        }
    }
}
