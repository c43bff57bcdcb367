/*
 * Scales a UI element by its distance from the root canvas's perspective camera, relative to the
 * canvas's own distance, so an element moved off the canvas plane keeps roughly the on-screen size
 * it would have on the canvas.
 */
using DRARITEC.PatrolQuest.Assets.Scripts;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Draritec_Tools.UGUI_Camera_Frustum_Fitter.Scripts
{
    [RequireComponent(typeof(RectTransform))]
    [ExecuteInEditMode]
    public class UICameraFrustumFitter : MonoBehaviour
    {
        private RectTransform _rectTransform;
        private Canvas _canvas;
        private Vector3 _cachedPosition;

        private RectTransform RectTransform { get { return this.Get(ref _rectTransform); } }

        private void Awake()
        {
            // The position at Awake is the reference point, and Update does nothing while the
            // element stays within 0.01 units of it (0.0001 is that distance squared).
            _cachedPosition = transform.position;
        }

        private void Update()
        {
            if ((transform.position - _cachedPosition).sqrMagnitude < 0.0001f)
            {
                return;
            }
            
            if (!_canvas)
            {
                // The root canvas is looked up once and cached, and its worldCamera is the camera
                // the scale is measured against.
                _canvas = RectTransform.GetComponentInParent<Canvas>().rootCanvas;
            }

            var camera = _canvas.worldCamera;
            
            // A missing camera or an orthographic one is skipped, because orthographic projection
            // does not shrink objects with distance.
            if (camera && !camera.orthographic)
            {
                var canvasPosition = _canvas.transform.position - camera.transform.position;
                var thisPosition = transform.position - camera.transform.position;
                // The scale is the ratio of the two distances from the camera. For example, a
                // canvas 10 units away and an element 20 units away give 2, doubling the element
                // to offset the perspective shrink.
                float scale = Mathf.Sqrt(thisPosition.sqrMagnitude / canvasPosition.sqrMagnitude);
                transform.localScale = scale * Vector3.one;
            }
        }
    }
}
