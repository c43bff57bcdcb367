/*
 * Flies a minigame character along a list of points and reports how the flight ends. Init or
 * InitTeleportFx must run first: each wraps the character in a generated parent transform. That
 * wrapper, not the character itself, is what Update moves leg by leg and what the teleport and
 * reset-rotation code act on. StartMovement fills a stack of points that SetNextPoint pops, and
 * trigger contacts with the target or an obstacle stop the flight and are sent out through the win
 * and fail subjects. The teleport sequence is a chain of waits on one subject fed by the
 * TeleportFx callbacks, and it ends with a signal on AnimationFinishedObservable.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Flight
{
    using System.Collections.Generic;
    using System.Linq;

    using DG.Tweening;

    using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Teleport;

    using UniRx;

    using UnityEngine;

    public class FlightMinigameManipulator : MinigameCharacterController
    {
        #region Constants

        /// <summary>
        /// World units per second along each leg; a 10-unit leg takes 10 / 25 = 0.4 s.
        /// </summary>
        private const float Speed = 25f;

        /// <summary>
        /// Per-second factor for the rotation smoothing in Update; at 60 fps each frame closes
        /// about 8/60 ≈ 13% of the gap to the target rotation.
        /// </summary>
        private const float SpeedRotation = 8f;

        /// <summary>
        /// Fixed local yaw in degrees, written after every smoothing step.
        /// </summary>
        private const float RotationYconst = 40f;

        #endregion

        #region Fields

        /// <summary>
        /// Emits true when a flight starts and false when its last leg begins, not when that leg
        /// ends.
        /// </summary>
        private readonly Subject<bool> _flightStateSubject = new Subject<bool>();

        private readonly Subject<Collider> _winSubject = new Subject<Collider>();

        private readonly Subject<Collider> _failSubject = new Subject<Collider>();

        private readonly Subject<Unit> _onResetRotation = new Subject<Unit>();

        /// <summary>
        /// Fed by both TeleportFx callbacks, so the teleport chain cannot tell the two events
        /// apart. A Subject does not replay, so each step only sees events raised after it
        /// subscribes.
        /// </summary>
        private readonly Subject<Unit> _animationEventSubject = new Subject<Unit>();

        private readonly Subject<Unit> _animationFinishedSubject = new Subject<Unit>();

        private SkinnedMeshRenderer _meshRenderer;

        private TeleportFx _teleportFx;

        /// <summary>
        /// Wrapper local position that CharacterTeleport moves back to.
        /// </summary>
        private Vector3 _teleportPosition;

        /// <summary>
        /// Remaining waypoints, with the next one on top.
        /// </summary>
        private Stack<Vector3> _movementPoints;

        private Vector3 _nextPoint;

        private Vector3 _previousPoint;

        /// <summary>
        /// Length of the current leg and how far along it the wrapper has moved; their ratio is the
        /// leg progress.
        /// </summary>
        private float _distance;

        private float _traveledDistance;

        private Collider _targetCollider;

        private Collider[] _obstacleColliders;

        /// <summary>
        /// Generated parent of the character; every movement and rotation in this class is applied
        /// to it.
        /// </summary>
        private Transform _tempTransform;

        /// <summary>
        /// Wrapper local position and world rotation captured when the wrapper was created.
        /// </summary>
        private Vector3 _defaulCharacterPosition;

        private Quaternion _defaulCharacterRotation;

        /// <summary>
        /// Rotation at the moment ResetRotation was called, the start of its slerp.
        /// </summary>
        private Quaternion _currentCharacterRotation;
        
        private float _progress;

        private bool _isMoving;

        #endregion

        #region Properties

        public IObservable<Unit> AnimationFinishedObservable
        {
            get { return this._animationFinishedSubject; }
        }

        public IObservable<bool> FlightStateObservable
        {
            get { return this._flightStateSubject; }
        }

        public IObservable<Collider> OnWin
        {
            get { return this._winSubject; }
        }

        public IObservable<Collider> OnFail
        {
            get { return this._failSubject; }
        }

        public IObservable<Unit> OnResetRotation
        {
            get { return this._onResetRotation; }
        }

        #endregion

        /// <summary>
        /// Reverses the caller's list in place and pushes it onto a stack, so the first point ends
        /// up on top: A, B, C becomes C, B, A, is pushed in that order, and pops as A, B, C. The
        /// list needs at least one point because SetNextPoint pops at once. With a single point,
        /// true and then false are emitted on the flight-state subject within this call.
        /// </summary>
        public void StartMovement(List<Vector3> movementPoints)
        {
            movementPoints.Reverse();
            this._movementPoints = new Stack<Vector3>(movementPoints);
            this._flightStateSubject.OnNext(true);
            this.ChatacterPlayAnimationEvent(0);
            this.SetNextPoint();
            this._isMoving = true;
        }

        /// <summary>
        /// Instantiates the effect prefab under the character with the prefab's own local position,
        /// rotation and scale, and routes both of its callbacks into the animation-event subject.
        /// The prefab must contain a TeleportFx, or subscribing to its events fails. The first
        /// SkinnedMeshRenderer below the character is cached so the teleport can hide it, and an
        /// optional "Blob_shadow" child is switched off.
        /// </summary>
        public void InitTeleportFx(GameObject prefab)
        {
            var scale = prefab.transform.localScale;
            var pos = prefab.transform.localPosition;
            var rot = prefab.transform.localEulerAngles;

            GameObject instance = (GameObject)Object.Instantiate(prefab, this.transform);
            instance.transform.localPosition = pos;
            instance.transform.localEulerAngles = rot;
            instance.transform.localScale = scale;
            this._teleportFx = instance.transform.GetComponentInChildren<TeleportFx>();
            this._teleportFx.OnEndTeleportAnimation += () => this._animationEventSubject.OnNext(Unit.Default);
            this._teleportFx.OnHideObject += () => this._animationEventSubject.OnNext(Unit.Default);

            Transform blobShadow = this.transform.FindChild("Blob_shadow");
            if (blobShadow != null)
            {
                blobShadow.gameObject.SetActive(false);
            }

            this._meshRenderer = this.transform.GetComponentInChildren<SkinnedMeshRenderer>();

            this.CreateTemporalTransform();
        }

        /// <summary>
        /// Stores the colliders CheckCollider compares against; it must run before any trigger
        /// contact, since a null obstacle array would throw there.
        /// </summary>
        public void Init(Collider targetCollider, Collider[] obstacleColliders)
        {
            this._targetCollider = targetCollider;
            this._obstacleColliders = obstacleColliders;
            this.CreateTemporalTransform();
        }

        /// <summary>
        /// Inserts a new "TempTransform" parent between the character and its parent, at the
        /// character's local position raised 0.8 on y. The character is reparented into it and
        /// keeps its world pose. Each call nests the character one level deeper, and the stored
        /// defaults then refer to the newest wrapper.
        /// </summary>
        private void CreateTemporalTransform()
        {
            GameObject tmpGO = new GameObject("TempTransform");
            tmpGO.transform.SetParent(this.transform.parent);
            tmpGO.transform.localScale = Vector3.one;
            tmpGO.transform.localEulerAngles = Vector3.zero;
            tmpGO.transform.localPosition = this.transform.localPosition;
            tmpGO.transform.localPosition = tmpGO.transform.localPosition + new Vector3(0, 0.8f, 0f);
            this.transform.SetParent(tmpGO.transform);

            this._tempTransform = tmpGO.transform;
            this._defaulCharacterPosition = this._tempTransform.localPosition;
            this._defaulCharacterRotation = this._tempTransform.rotation;
        }

        /// <summary>
        /// Tweens _progress from its current value to 1 over 0.5 s. Each step slerps the wrapper
        /// from the rotation captured here toward the default one, and completion emits on
        /// OnResetRotation.
        /// </summary>
        public void ResetRotation()
        {
            this._currentCharacterRotation = this._tempTransform.rotation;
            DOTween.To(() => this._progress, this.RotateToDefault, 1, 0.5f)
                .OnComplete(() => this._onResetRotation.OnNext(Unit.Default));
        }

        private void RotateToDefault(float progress)
        {
            this._tempTransform.rotation = Quaternion.Slerp(this._currentCharacterRotation,
                this._defaulCharacterRotation, progress);
        }

        private void Update()
        {
            // The loop runs until the final point is reached. Win and Fail clear the moving flag,
            // which stops it at once.
            if (this._isMoving)
            {
                // The wrapper moves at a fixed speed, and LerpUnclamped lets progress pass 1. A
                // 3-unit leg at 60 fps is reached on the 8th frame at progress about 1.11, so the
                // wrapper lands a little past the point, and SetNextPoint starts the next leg from
                // there.
                this._traveledDistance += Speed * Time.deltaTime;
                float progress = this._traveledDistance / this._distance;
                this._tempTransform.position = Vector3.LerpUnclamped(this._previousPoint, this._nextPoint, progress);
                // LookRotation of previous minus next points the forward axis back along the
                // direction of travel, with world back as the up hint.
                Quaternion defaulRotation = Quaternion.LookRotation(this._previousPoint - this._nextPoint, Vector3.back);
                this._tempTransform.rotation = Quaternion.Slerp(this._tempTransform.rotation, defaulRotation,
                    SpeedRotation * Time.deltaTime);
                // Overwrites local x and y, so only the z angle of the smoothed rotation survives.
                this._tempTransform.localEulerAngles = new Vector3(0, RotationYconst, this._tempTransform.localEulerAngles.z);
                if (progress < 1f)
                {
                    return;
                }

                // At the final point the flag is cleared with no further emission; false was
                // already sent when this leg began.
                if (this._movementPoints.Count == 0)
                {
                    this._isMoving = false;
                    return;
                }

                this.SetNextPoint();
            }
        }

        /// <summary>
        /// Starts a leg from the wrapper's current position to the popped point and resets the
        /// distance counter.
        /// </summary>
        private void SetNextPoint()
        {
            this._previousPoint = this._tempTransform.position;
            this._nextPoint = this._movementPoints.Pop();
            this._distance = (this._nextPoint - this._previousPoint).magnitude;
            this._traveledDistance = 0;
            if (this._movementPoints.Count == 0)
            {
                this._flightStateSubject.OnNext(false);
            }
        }

        private void OnTriggerEnter(Collider collider)
        {
            this.CheckCollider(collider);
        }

        /// <summary>
        /// The target is checked first, so a collider that is both target and obstacle counts as a
        /// win; a collider that is neither is ignored.
        /// </summary>
        private void CheckCollider(Collider collider)
        {
            if (collider == this._targetCollider)
            {
                this.Win(collider);
                return;
            }

            Collider obstacleCollider = this._obstacleColliders.Where(coll => coll.Equals(collider)).FirstOrDefault();
            if (obstacleCollider != null)
            {
                this.Fail(collider);
            }
        }

        /// <summary>
        /// Completes both the win and fail subjects after sending the win, so no later win or fail
        /// reaches subscribers.
        /// </summary>
        private void Win(Collider collider)
        {
            this._isMoving = false;
            this._movementPoints.Clear();
            this._winSubject.OnNext(collider);
            this._winSubject.OnCompleted();
            this._failSubject.OnCompleted();
        }

        /// <summary>
        /// Leaves the subjects open, so a further obstacle contact sends another fail.
        /// </summary>
        private void Fail(Collider collider)
        {
            this._isMoving = false;
            this._movementPoints.Clear();
            this._failSubject.OnNext(collider);
        }

        private void OnDestroy()
        {
            if (this._winSubject != null)
            {
                this._winSubject.Dispose();
            }

            if (this._failSubject != null)
            {
                this._failSubject.Dispose();
            }
        }

        public void CharacterTeleport()
        {
            this._teleportPosition = this._defaulCharacterPosition;
            this.PlayTeleportObjectAnimation();
        }

        /// <summary>
        /// Runs four steps in order, each starting after the previous one has received one
        /// animation event: activate the effect where the wrapper stands, hide the mesh, move the
        /// wrapper to the target and activate again, then show the mesh. So four events must arrive
        /// before AnimationFinishedObservable fires.
        /// </summary>
        private void PlayTeleportObjectAnimation()
        {
            this.Teleport(this.transform.parent.localPosition)
                .ContinueWith(_ => this.EnableObject(false))
                .ContinueWith(_ => this.Teleport(this._teleportPosition))
                .ContinueWith(_ => this.EnableObject(true))
                .ContinueWith(_ =>
                {
                    this._animationFinishedSubject.OnNext(Unit.Default);
                    return Observable.Empty<Unit>();
                })
                .Subscribe();
        }

        /// <summary>
        /// At subscription time, moves the character's parent to the given local position and fires
        /// the effect's "activate" trigger, then completes on the next animation event.
        /// </summary>
        private IObservable<Unit> Teleport(Vector3 fromPosition)
        {
            return this._animationEventSubject.First()
                .DoOnSubscribe(() =>
                {
                    this.transform.parent.localPosition = fromPosition;
                    this._teleportFx.TeleportFXAnimator.SetTrigger("activate");
                });
        }

        /// <summary>
        /// At subscription time, plays the character's finish animation and sets mesh visibility,
        /// then completes on the next animation event.
        /// </summary>
        private IObservable<Unit> EnableObject(bool isEnabling)
        {
            return this._animationEventSubject.First()
                .DoOnSubscribe(() =>
                {
                    this.ChatacterPlayAnimationFinish();
                    this._meshRenderer.enabled = isEnabling;
                });
        }
    }
}
