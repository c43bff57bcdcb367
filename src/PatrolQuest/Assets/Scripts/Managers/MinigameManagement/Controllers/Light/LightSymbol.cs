/*
 * A UI symbol the player fills by dragging inside an outline made by the bound transforms, taken
 * as a closed polygon. Drag handlers record the pointer path and test each new segment against the
 * outline's edges. Crossing an edge switches whether the pointer counts as outside, and filling
 * happens only while it is not. Fill progress is published after each step, and the stream
 * completes at 1. Init sets the colour for the character type and the fill speed from config.
 */
using System.Collections.Generic;
using DG.Tweening;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Light
{
    public class LightSymbol : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
    {
        [SerializeField] private Image _progressSprite;
        /// <summary>
        /// Outline vertices in order; edge i runs to i + 1 and the last wraps to the first. The
        /// first vertex also sets TutorialRadius.
        /// </summary>
        [SerializeField] private List<Transform> _boundVectors;

        /// <summary>
        /// True while the pointer counts as outside the outline; it blocks filling.
        /// </summary>
        private bool _isOutsideSymbol = false;
        private float _maxFillSpeed;
        private float _baseFillSpeed;

        /// <summary>
        /// Pointer positions in screen pixels; index 0 is the anchor for the crossing tests.
        /// </summary>
        private readonly List<Vector2> _dragPathVectors = new List<Vector2>();
        private readonly Subject<Unit> _beginDragSubject = new Subject<Unit>();
        private readonly Subject<Unit> _endDragSubject = new Subject<Unit>();
        private readonly Subject<float> _fillAmountSubject = new Subject<float>();

        #region Properties

        /// <summary>
        /// Distance from the symbol's centre to the first outline vertex.
        /// </summary>
        public float TutorialRadius
        {
            get
            {
                return Vector3.Distance(transform.position,
                    (Vector3)_boundVectors[0].position);
            }
        }

        public IObservable<Unit> BeginDragObservable => _beginDragSubject;
        public IObservable<Unit> EndDragObservable => _endDragSubject;
        public IObservable<float> FillAmountObservable => _fillAmountSubject;

        #endregion

        #region IDragHandler&Co implementation

        public void OnBeginDrag(PointerEventData eventData)
        {
            // A drag counts as outside when it starts farther from the centre than TutorialRadius.
            _isOutsideSymbol = Vector3.Distance(transform.position, eventData.position) > TutorialRadius;
            _dragPathVectors.Clear();
            _dragPathVectors.Add(eventData.position);

            _beginDragSubject.OnNext(Unit.Default);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (_isOutsideSymbol)
            {
                // While outside, only the last point is kept, and the segment from it to the
                // pointer is tested. Crossing the outline means the pointer has entered, so the
                // path is cleared. The current point is then added below and becomes the new
                // anchor.
                _dragPathVectors.RemoveRange(0, _dragPathVectors.Count - 1);
                _isOutsideSymbol = !IsIntersectingBounds(_dragPathVectors[0], eventData.position);
                if (!_isOutsideSymbol) _dragPathVectors.Clear();
            }

            // While inside, the test runs from the entry point, path[0], rather than from the
            // previous point. Crossing any edge along that span puts the pointer outside again.
            if (_dragPathVectors.Count >= 2 && IsIntersectingBounds(_dragPathVectors[0], eventData.position))
            {
                _isOutsideSymbol = true;
            }

            _dragPathVectors.Add(eventData.position);
            if (_isOutsideSymbol == false)
            {
                // Each drag event adds _maxFillSpeed times the frame time: with a speed of 0.5 and
                // a delta of 0.02 s, the fill grows by 0.01.
                FillSprite(_progressSprite.fillAmount + _maxFillSpeed * Time.deltaTime);
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            _isOutsideSymbol = false;
            _dragPathVectors.Clear();

            _endDragSubject.OnNext(Unit.Default);
        }

        #endregion
        
        /// <summary>
        /// Each character type and its fairy variant share a colour; any other type keeps black.
        /// </summary>
        public void Init(GlobalConfig config, CharacterTypes characterType)
        {
            Color c = Color.black;

            switch (characterType)
            {
                case CharacterTypes.Alyonka:
                case CharacterTypes.AlyonkaFairy:
                    c = config.AlyonkaColor;
                    break;

                case CharacterTypes.Sneshka:
                case CharacterTypes.SneshkaFairy:
                    c = config.SneshkaColor;
                    break;

                case CharacterTypes.Masha:
                case CharacterTypes.MashaFairy:
                    c = config.MashaColor;
                    break;

                case CharacterTypes.Varya:
                case CharacterTypes.VaryaFairy:
                    c = config.VaryaColor;
                    break;
            }

            _progressSprite.color = c;

            _maxFillSpeed = config.LightMinigameMaxSpeed;
            _baseFillSpeed = config.LightMinigameBaseSpeed;
        }

        #region Helpers
        /// <summary>
        /// Unity clamps Image.fillAmount to 0–1, so the published value never exceeds 1. Once it
        /// reaches 1, the subject completes and later emissions are ignored.
        /// </summary>
        private void FillSprite(float newAmount)
        {
            _progressSprite.fillAmount = newAmount;
            _fillAmountSubject.OnNext(_progressSprite.fillAmount);

            if (_progressSprite.fillAmount < 1.0f) return;
            _fillAmountSubject.OnCompleted();
        }
        
        private bool IsIntersectingBounds(Vector2 start, Vector2 end)
        {
            // Returns true on the first outline edge that the segment crosses.
            for (int i = 0; i < _boundVectors.Count; i++)
            {
                int nextPointIndex = i + 1 > _boundVectors.Count - 1 ? 0 : i + 1;
                bool intersects = IsVectorIntersectsVector(_boundVectors[i].position,
                    _boundVectors[nextPointIndex].position,
                    start,
                    end);

                if (intersects) return true;
            }

            return false;
        }

        /// <summary>
        /// Проверяет, пересекаются ли 2 вектора.
        /// </summary>
        /// <param name="start1">Начало первого вектора.</param>
        /// <param name="end1">Конец первого вектора.</param>
        /// <param name="start2">Начало второго вектора.</param>
        /// <param name="end2">Конец второго вектора.</param>
        /// <returns>true, если пересекаются; false, если нет.</returns>
        private bool IsVectorIntersectsVector(Vector2 start1, Vector2 end1, Vector2 start2, Vector2 end2)
        {
            // Builds a line equation A·x + B·y + D = 0 for each segment and checks which side of
            // it each endpoint of the other segment lies on. For (0,0)-(2,0) against (1,-1)-(1,1),
            // the deltas are 2 and -2, then -2 and 2. Both products are negative, so the segments
            // cross.
            Vector2 vector1 = end1 - start1;
            Vector2 vector2 = end2 - start2;
            var A1 = -vector1.y;
            var B1 = vector1.x;
            float D1 = -(A1 * start1.x + B1 * start1.y);
            var A2 = -vector2.y;
            var B2 = vector2.x;
            float D2 = -(A2 * start2.x + B2 * start2.y);

            float delta = A2 * start1.x + B2 * start1.y + D2;
            float delta2 = A2 * end1.x + B2 * end1.y + D2;
            float delta3 = A1 * start2.x + B1 * start2.y + D1;
            float delta4 = A1 * end2.x + B1 * end2.y + D1;

            // A product of zero or more means both ends are on the same side, or one lies on the
            // line. Touching or collinear segments therefore do not count.
            if (delta * delta2 >= 0.0f) return false;
            if (delta3 * delta4 >= 0.0f) return false;

            return true;
        }
        #endregion
    }
}
