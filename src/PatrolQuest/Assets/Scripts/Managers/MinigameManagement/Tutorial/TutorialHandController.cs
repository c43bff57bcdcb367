/*
 * Animates a UI hand icon that demonstrates gestures. Taps are short scale-down and scale-up
 * tweens, chained into double, triple and quadruple taps. Circles move the hand around a centre
 * point. Swipes switch a trail and arrival particles on and off. Orientation methods rotate the
 * hand. Observers hear when a circle gesture starts and when arrival particles play, which counts
 * as a tap.
 */
using System;
using DG.Tweening;
using UniRx;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Tutorial
{
    /// <summary>
    /// A controller that animates the tutorial hand that demonstrates to the player
    /// how to interact with the minigames, both in terms of gesture (single tap, double tap, swipe)
    /// and in terms of orientation
    /// </summary>
    public class TutorialHandController : MonoBehaviour
    {
        #region Constants

        /// <summary>
        /// Seconds for each half of a tap; the slow value is used only by the quadruple tap.
        /// </summary>
        private const float TapDuration = 0.1f;
        private const float TapDurationSlowly = 0.4f;

        #endregion

        #region Fields

        [SerializeField]
        private RectTransform _handIconTransform;

        [SerializeField]
        private RectTransform _handIconTargetTransform;

        [SerializeField]
        private TrailRenderer _trailRenderer;

        [SerializeField]
        private ParticleSystem _arrowArrivalFX;

        /// <summary>
        /// Current circle angle in degrees. It is kept in a field because DOTween.To reads and
        /// writes it through the getter and setter lambdas.
        /// </summary>
        private float _movementProgress;

        private Subject<Unit> _tapSubject = new Subject<Unit>();

        private Subject<Vector3> _gestureStartedSubject = new Subject<Vector3>();

        #endregion

        #region Properties

        public IObservable<Unit> TapObservable
        {
            get { return _tapSubject; }
        }

        public IObservable<Vector3> GestureStartedObservable
        {
            get { return _gestureStartedSubject; }
        }

        public Transform Transform
        {
            get { return _handIconTransform; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Places the target cursor at the given position and makes it visible.
        /// </summary>
        public void SetTargetCursor(Vector3 position)
        {
            _handIconTargetTransform.position = new Vector3(position.x, position.y, position.z);
            _handIconTargetTransform.gameObject.SetActive(true);
        }

        /// <summary>
        /// Both overloads pair one horizontal and one vertical orientation and pass their raw enum
        /// values to RotateHand.
        /// </summary>
        public void SetHandOrientation(TutorialHandOrientation.Horizontal indexFingerOrientation, TutorialHandOrientation.Vertical thumbOrientation)
        {
            RotateHand((int)indexFingerOrientation, (int)thumbOrientation);
        }

        public void SetHandOrientation(TutorialHandOrientation.Vertical indexFingerOrientation, TutorialHandOrientation.Horizontal thumbOrientation)
        {
            RotateHand((int)indexFingerOrientation, (int)thumbOrientation);
        }

        #endregion

        #region Tween methods

        /// <summary>
        /// Tweens the angle linearly from -1 to 360 times cycles over 5 seconds, around the given
        /// centre. With cycles 2 the end value is 720, a little over two turns. Before moving, it
        /// reports the start point plus the centre, at z 10.
        /// </summary>
        public Tween CircleGesture(Vector3 position, float radius, float cycles)
        {
            _movementProgress = -1;
            var circlePos = GetCirclePosition(radius, _movementProgress);

            Transform.position = new Vector3(circlePos.x, circlePos.y);
            _gestureStartedSubject.OnNext(new Vector3(circlePos.x + position.x, circlePos.y + position.y, 10));

            return DOTween.To
                          (
                                 () => _movementProgress,
                                 (value) =>
                                 {
                                     _movementProgress = value;
                                     var newCirclePos = GetCirclePosition(radius, _movementProgress);
                                     // Example: radius 100 and progress 90 give an angle of -90
                                     // degrees, putting the hand 100 below the centre.
                                     Transform.position = new Vector3(newCirclePos.x + position.x, newCirclePos.y + position.y, 0);
                                 }, 360f * cycles, 5
                          ).SetEase(Ease.Linear);
        }

        /// <summary>
        /// Scales down, then back up; 0.2 seconds in total by default.
        /// </summary>
        public Tween SingleTapGesture(float tapDuration = TapDuration)
        {
            return DOTween.Sequence()
                          .Append(StartTapGesture(tapDuration)).Append(EndTapGesture(tapDuration));
        }

        /// <summary>
        /// Two default taps, 0.4 seconds.
        /// </summary>
        public Tween DoubleTapGesture()
        {
            return DOTween.Sequence()
                          .Append(SingleTapGesture(TapDuration)).Append(SingleTapGesture(TapDuration));
        }

        public Tween TripleTapGesture()
        {
            return DOTween.Sequence()
                          .Append(SingleTapGesture(TapDuration)).Append(SingleTapGesture(TapDuration))
                          .Append(SingleTapGesture(TapDuration));
        }

        /// <summary>
        /// Four slow taps of 0.8 seconds each, 3.2 seconds in total.
        /// </summary>
        public Tween QuadrupleTapGesture()
        {
            return DOTween.Sequence()
                          .Append(SingleTapGesture(TapDurationSlowly)).Append(SingleTapGesture(TapDurationSlowly))
                          .Append(SingleTapGesture(TapDurationSlowly)).Append(SingleTapGesture(TapDurationSlowly));
        }

        /// <summary>
        /// The trail and particles turn on only after the press completes, so the drag that follows
        /// leaves a trail.
        /// </summary>
        public Tween StartSwipeGesture()
        {
            return SingleTapGesture(TapDuration).OnComplete(() => ToggleTrailAndParticles(true));
        }

        public Tween EndSwipeGesture()
        {
            // The effects turn off as the release begins.
            return EndTapGesture(TapDuration).OnStart(() => ToggleTrailAndParticles(false));
        }

        /// <summary>
        /// Shrinks the hand to 90% to look like a press.
        /// </summary>
        public Tween StartTapGesture(float tapDuration = TapDuration)
        {
            return Transform.DOScale(0.9f * Vector3.one, tapDuration);
        }

        public Tween EndTapGesture(float tapDuration = TapDuration)
        {
            return Transform.DOScale(Vector3.one, tapDuration);
        }

        /// <summary>
        /// Treats the input as a screen point at depth 10 in front of the main camera. The effect
        /// object is switched off and on so it is re-enabled even if already active. Tap observers
        /// are then notified.
        /// </summary>
        public void PlayArrivalParticles(Vector3 position)
        {
            var cursorPosition = new Vector3(position.x, position.y, 10);
            var cursorWorldPosition = Camera.main.ScreenToWorldPoint(cursorPosition);
            _arrowArrivalFX.transform.position = cursorWorldPosition;
            _arrowArrivalFX.gameObject.SetActive(false); 
            _arrowArrivalFX.gameObject.SetActive(true);
            _tapSubject.OnNext(Unit.Default);
        }
        #endregion

        #region Helper methods

        /// <summary>
        /// Z rotation is the index value times 90; even index values rotate around X and odd ones
        /// around Y. C# remainder keeps the sign, so (-1) % 2 is -1. Traced: index 0 with thumb 3
        /// gives (-180, 0, 0), index 0 with thumb 1 gives (0, 0, 0), index 1 with thumb 2 gives (0,
        /// 0, 90), and index 1 with thumb 0 gives (0, 180, 90).
        /// </summary>
        private void RotateHand(int indexFingerOrientation, int thumbOrientation)
        {
            Transform.localRotation = Quaternion.Euler(90 * ((indexFingerOrientation + 1) % 2) * (1 + (indexFingerOrientation - 1) % 2 - 2 * (thumbOrientation / 2) * (thumbOrientation % 2)),
                                                           90 * (indexFingerOrientation % 2) * (1 - (indexFingerOrientation - 2) % 2 - 2 * ((thumbOrientation + 1) % 2) * (thumbOrientation / 2)),
                                                           indexFingerOrientation * 90f);
        }

        private Vector2 GetCirclePosition(float radius, float progress)
        {
            // The negated angle makes increasing progress run clockwise on a y-up plane.
            var angle = -progress * Mathf.Deg2Rad;
            var newPosX = Mathf.Cos(angle) * radius;
            var newPosY = Mathf.Sin(angle) * radius;
            return new Vector2(newPosX, newPosY);
        }

        private void ToggleTrailAndParticles(bool isVisible)
        {
            _arrowArrivalFX.gameObject.SetActive(isVisible);
            _trailRenderer.gameObject.SetActive(isVisible);
        }

        #endregion
    }
}
