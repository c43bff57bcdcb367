/*
 * Tracks how much of a symbol image a pointer has traced. Init tints each symbol image under Back,
 * samples a grid over it, and keeps the screen positions of the opaque samples as control points.
 * GetPointsLeftValue removes the points near the pointer and returns the fraction still left.
 * DisableSymbol hides Front and fades the last symbol to transparent, streaming the alpha through
 * SymbolFillObservable. Awake collects the RawImages that CanvasSizeDelta and the distance
 * threshold read from.
 */
using System.Collections.Generic;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Common
{
    public class TextureMaskObject : MonoBehaviour
    {
        /// <summary>
        /// This is both the grid divisions per side in SetControlPoints and the divisor for the
        /// pickup radius.
        /// </summary>
        public const int ColorLookupStep = 20;
        public Transform Back;
        public Transform Front;

        /// <summary>
        /// This is the denominator for the remaining fraction and is set at the end of Init.
        /// </summary>
        private int _controlPointsStartAmount;

        public IObservable<float> SymbolFillObservable => _symbolFillSubject;
        public List<Transform> TutorialCheckpoints { get; private set; }

        public Vector2 CanvasSizeDelta => _textures[0].canvas.GetComponent<RectTransform>().sizeDelta;

        [SerializeField]
        private Transform _tutorialCheckpointsRoot;

        private RawImage _symbolImage;
        private List<RawImage> _textures = new List<RawImage>();
        private readonly List<Vector3> _controlPoints = new List<Vector3>();
        private Subject<float> _symbolFillSubject = new Subject<float>();

        private void Awake()
        {
            // The first child must hold the texture RawImages, and at least one is needed because
            // _textures[0] is used throughout.
            var texturesRoot = transform.GetChild(0);
            TutorialCheckpoints = new List<Transform>();
            
            for (var i = 0; i < _tutorialCheckpointsRoot.childCount; i++)
            {
                TutorialCheckpoints.Add(_tutorialCheckpointsRoot.GetChild(i));
            }
            
            for (var i = 0; i < texturesRoot.childCount; i++)
            {
                _textures.Add(texturesRoot.GetChild(i).GetComponent<RawImage>());
            }
        }

        public void Init(Color backColor)
        {
            for (var i = 0; i < Back.childCount; i++)
            {
                // After the loop, _symbolImage is the last child of Back, which is the image
                // DisableSymbol fades. Points from earlier Init calls are not cleared.
                _symbolImage = Back.GetChild(i).GetComponent<RawImage>();
                _symbolImage.color = backColor;
                var texture = (Texture2D)_symbolImage.mainTexture;

                if (texture == null)
                {
                    Debug.LogError($"[FreezingMinigameBrushManipulator::SetSymbol] Texture is null.");
                    // Returning here skips the remaining children and leaves
                    // _controlPointsStartAmount unchanged.
                    return;
                }

                SetControlPoints(_symbolImage, texture);
            }

            _controlPointsStartAmount = _controlPoints.Count;
        }

        public float GetPointsLeftValue(Vector3 pointerRawPosition)
        {
            // При выводе контрола в GUI он умножается на коэффициент экрана,
            // т.к. graphic raycast находится в позиции контрола, то для нормального получения расстояния от точки указателя до трекпоинта надо это значение тоже умножить
            var rectTransform = _textures[0].GetComponent<RectTransform>();
            // For example, a width of 400 at scale 1 gives 20, so points within 40 pixels of the
            // pointer are removed.
            var minDistance = rectTransform.rect.width / ColorLookupStep * _textures[0].canvas.transform.localScale.x;
            
            for (var i = 0; i < _controlPoints.Count; i++)
            {
                var point = _controlPoints[i];
                var distance = Vector2.Distance(pointerRawPosition, point);
                if (distance > minDistance * 2)
                {
                    continue;
                }

                // Stepping the index back keeps the element that shifted into slot i from being
                // skipped.
                _controlPoints.RemoveAt(i);
                i--;
            }

            // For example, 50 of 200 points left gives 0.25.
            return (float) _controlPoints.Count / _controlPointsStartAmount;
        }

        public void DisableSymbol()
        {
            ClearSymbol();
            // The tween runs from the current alpha to 0 over 2 seconds and emits every step.
            // Completion ends the subject, so it cannot emit again.
            DOTween.To(() => _symbolImage.color.a, value =>
            {
                _symbolImage.color = new Color(_symbolImage.color.r, _symbolImage.color.g, _symbolImage.color.b, value);
                _symbolFillSubject.OnNext(value);
            }, 0, 2).OnComplete(()=> _symbolFillSubject.OnCompleted());
        }

        public void SetMask(RenderTexture alphaMask)
        {
            // The shader on Front's first child must have a _MaskTex property.
            Front.GetChild(0).GetComponent<RawImage>().material.SetTexture("_MaskTex", alphaMask);
        }

        private void SetControlPoints(RawImage symbolImage, Texture2D texture)
        {
            var rectTransform = symbolImage.rectTransform;
            // TransformVector scales the size into world units, which matches the world-space
            // center used below.
            var symbolWidth = rectTransform.TransformVector(rectTransform.sizeDelta).x;
            var symbolHeight = rectTransform.TransformVector(rectTransform.sizeDelta).y;
            var stepWidth = symbolWidth / ColorLookupStep;
            var stepHeight = symbolHeight / ColorLookupStep;
            var center = symbolImage.rectTransform.position;
            var dictionary = new Dictionary<Vector2, Vector3>();

            // The grid runs top to bottom and left to right in world space, about 21 samples per
            // side. Whether the last row and column are included depends on float rounding.
            for (var y = center.y + symbolHeight / 2f; y >= center.y - symbolHeight / 2f; y -= stepHeight)
            {
                for (var x = center.x - symbolWidth / 2f; x <= center.x + symbolWidth / 2f; x += stepWidth)
                {
                    var t = (x - center.x + symbolWidth / 2f) / symbolWidth;
                    var normalizedY = (y - center.y + symbolHeight / 2f) / symbolHeight;
                    // The normalized position is mapped to a pixel with CeilToInt, so 0 maps to 0
                    // and 1 maps to the last pixel.
                    var imageX = Mathf.CeilToInt(t * (texture.width - 1));
                    var imageY = Mathf.CeilToInt(normalizedY * (texture.height - 1));
                    var screenPoint = RectTransformUtility.WorldToScreenPoint(symbolImage.canvas.worldCamera, new Vector3(x, y, 0f));
                    // Dictionary.Add throws on a duplicate key, so the texture must be large
                    // enough that each sample maps to a distinct pixel.
                    dictionary.Add(new Vector2(imageX, imageY), new Vector3(screenPoint.x, screenPoint.y, 0f));
                }
            }

            var pixels = texture.GetPixels32();
            
            foreach (var kvp in dictionary)
            {
                // This equals y*width+x, the row-major index GetPixels32 uses. For example, width
                // 100 and pixel (10,5) gives 5*99+10+5 = 510.
                var pixelIndex = kvp.Key.y * (texture.width - 1) + kvp.Key.x + kvp.Key.y;
                pixelIndex = Mathf.Clamp(pixelIndex, 0f, pixels.Length - 1);

                if (pixels[(int)pixelIndex].a <= 0)
                {
                    // Alpha == 1 -> texture is visible. Alpha == 0 -> texture is transparent.
                    continue;
                }
                // Each kept point is a screen position, matching the pointer positions
                // GetPointsLeftValue compares against.
                _controlPoints.Add(kvp.Value);
            }
        }

        private void ClearSymbol()
        {
            // Hiding Front removes the masked overlay, leaving only the Back symbol for the fade.
            Front.gameObject.SetActive(false);
        }
    }
}
