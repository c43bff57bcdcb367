/*
 * A draggable magnifier lens on a UI canvas. Init must run first: it measures the canvas and
 * caches the pixel-to-canvas factors. BackgroundTransform must also be assigned before the lens
 * moves. OnDrag moves the lens by the scaled pointer delta and moves BackgroundTransform by the
 * opposite amount. It then publishes the lens position relative to the screen centre.
 * SmoothReposition tweens lens and background the same way towards a world point, and SwitchOff
 * fades the canvas group out.
 */
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Magnifier
{
    public class MagnifierManipulator : MonoBehaviour, IDragHandler
    {
        [SerializeField] private RectTransform _lensTransform;
        [SerializeField] private CanvasGroup _canvasGroup;
        [SerializeField] private RectTransform _helpTransform;

        /// <summary>
        /// Screen pixels per canvas unit on each axis, set by Init.
        /// </summary>
        private float _xFactor;
        private float _yFactor;
        /// <summary>
        /// Extra vertical travel allowed beyond each canvas edge: a quarter of the manipulator's
        /// own height.
        /// </summary>
        private float _addOffset;
        private float _positionProgress;
        private Camera _camera;
        private RectTransform _manipulatorCanvasRectTransform;
        private readonly Subject<Vector2> _positionReporter = new Subject<Vector2>();

        /// <summary>
        /// Callers can set the background but not read it back through this property.
        /// </summary>
        public RectTransform BackgroundTransform { private get; set; }
        public RectTransform LensTransform => _lensTransform;
        public RectTransform HelpTransform => _helpTransform;
        public IObservable<Vector2> OnPositionChanged => _positionReporter;
        public bool IsInteractable { get; set; }

        public Vector3 ScreenPosition
        {
            get
            {
                if (_camera == null)
                {
                    // The root canvas's camera is looked up on first use and shared by all three
                    // position getters.
                    _camera = GetComponent<Image>().canvas.rootCanvas.worldCamera;
                }

                return _camera.WorldToScreenPoint(_lensTransform.position);
            }
        }

        public Vector3 HelpPosition
        {
            get
            {
                if (_camera == null)
                {
                    _camera = GetComponent<Image>().canvas.rootCanvas.worldCamera;
                }

                return _camera.WorldToScreenPoint(_helpTransform.position);
            }
        }

        public Vector3 ViewportPosition
        {
            get
            {
                if (_camera == null)
                {
                    _camera = GetComponent<Image>().canvas.rootCanvas.worldCamera;
                }

                return _camera.WorldToViewportPoint(_lensTransform.position);
            }
        }

        public void Init()
        {
            // For example, a manipulator 200 units tall gets 50 units of extra vertical travel.
            _addOffset = GetComponent<RectTransform>().sizeDelta.y * 0.25f;
            _manipulatorCanvasRectTransform = GetComponent<Image>().canvas.GetComponent<RectTransform>();
            var canvasScaler = _manipulatorCanvasRectTransform.sizeDelta;
            // For example, a 1080 px wide screen with a 540-unit canvas gives a factor of 2, so a
            // 10 px drag moves the lens 5 units.
            _xFactor = Screen.width / canvasScaler.x;
            _yFactor = Screen.height / canvasScaler.y;
            IsInteractable = true;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (IsInteractable == false)
            {
                return;
            }

            Vector3 delta = new Vector3(eventData.delta.x, eventData.delta.y);
            Vector3 deltaScaled = new Vector3(delta.x / _xFactor, delta.y / _yFactor);
            Vector3 newLocalPosition = transform.localPosition + deltaScaled;

            // An axis whose step would end outside half the canvas size is zeroed for this event
            // rather than clamped to the edge. A 540-unit canvas gives ±270. Because the check
            // uses the new position, a drag back inward is still allowed.
            if (newLocalPosition.x < -(_manipulatorCanvasRectTransform.sizeDelta.x * 0.5f) ||
                newLocalPosition.x > _manipulatorCanvasRectTransform.sizeDelta.x * 0.5f)
            {
                deltaScaled.x = 0;
            }

            if (newLocalPosition.y < -(_manipulatorCanvasRectTransform.sizeDelta.y * 0.5f) - _addOffset ||
                newLocalPosition.y > _manipulatorCanvasRectTransform.sizeDelta.y * 0.5f + _addOffset)
            {
                deltaScaled.y = 0;
            }

            transform.localPosition += deltaScaled;
            BackgroundTransform.localPosition -= new Vector3(deltaScaled.x, deltaScaled.y);

            // A lens at the screen centre reports (0,0). At the right edge x is -0.5, so the
            // values run opposite to screen direction.
            var positionScaled = new Vector2(0.5f, 0.5f) -
                                 new Vector2(ScreenPosition.x / Screen.width, ScreenPosition.y / Screen.height);
            _positionReporter.OnNext(positionScaled);
        }

        public Tween SmoothReposition(Vector3 newPosition)
        {
            _positionProgress = 0f;
            
            // The target becomes the world point's screen-pixel offset from the screen centre. It
            // is used directly as the lens's local position.
            newPosition = GetComponent<Image>().canvas.rootCanvas.worldCamera.WorldToScreenPoint(newPosition);
            newPosition -= new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0);
            
            return DOTween.To(() => _positionProgress, value =>
            {
                _positionProgress = value;
             
                // Each step lerps from the current position by the tween value, so value 1 lands
                // exactly on the target. The background shifts by the opposite delta. No position
                // report is published while tweening.
                Vector3 delta = Vector3.Lerp(transform.localPosition, newPosition, value) - transform.localPosition;
             
                transform.localPosition += delta;
                BackgroundTransform.localPosition -= new Vector3(delta.x, delta.y);
                
                Debug.LogError(" ----- " + transform.localPosition + " <------> " + newPosition + "----- " + Screen.width + " " + Screen.height);
            }, 1, 0.5f);
        }

        public void SwitchOff()
        {
            // Only the alpha fades, over 0.5 s. IsInteractable is left unchanged, so dragging
            // still works once the lens is invisible.
            DOTween.To(() => _canvasGroup.alpha, value => _canvasGroup.alpha = value, 0f, 0.5f);
        }
    }
}
