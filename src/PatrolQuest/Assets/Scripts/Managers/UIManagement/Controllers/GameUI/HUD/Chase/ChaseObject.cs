/*
 * Sets up one chase target and its related objects. Init shows the running character, hides the
 * victory and discover objects, resets the local transform and forwards the renderer's visible and
 * invisible events as true and false through ChaseObjectVisibilityChangedObservable. Later calls
 * switch the character for the discover object, disable one part, or send every listed animator
 * the "stop" trigger; the remaining Inspector values are exposed read-only for other chase code.
 */
using System.Collections.Generic;

using UnityEngine;

using UnityDI;

using UniRx;
using UniRx.Triggers;

using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.Common;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI.HUD.Chase
{
    public class ChaseObject: MonoBehaviour
    {
		#region Inspector fileds

		[SerializeField] private List<Animator> _chaseObjectAnimators = new List<Animator>();
        [SerializeField] private Transform _chaseObject;
        [SerializeField] private Renderer _chaseObjectRenderer;
        [SerializeField] private GameObject _disablingChaseObject;

        [SerializeField] private Transform _discoverObject;

        [SerializeField] private VictoryUI.VictoryWindowTrigger _victoryObject;

        [SerializeField] private Transform _runoverObject;

        [SerializeField] private Sprite _arrowImage;

        [SerializeField] private Sprite _victoryImage;
        /// <summary>
        /// Offsets and the flying flag are Inspector values exposed through properties; this class
        /// only stores them.
        /// </summary>
        [SerializeField] private float _catchPositionOffsetX = 10f;

        [SerializeField] private float _flyingStartPositionOffsetX = 0f;
        [SerializeField] private bool _flyingObject = false;
		#endregion

        #region Private fields
        /// <summary>
        /// Fed by Init's renderer subscriptions; true on becoming visible, false on becoming
        /// invisible.
        /// </summary>
        private Subject<bool> _chaseObjectVisibilityChangedSubject = new Subject<bool>();
        #endregion

        #region Properties
        public Transform RunoverObject { get { return _runoverObject; } }
        public Transform Character { get { return _chaseObject; } }
        public Transform DiscoverObject { get { return _discoverObject; } }
        public VictoryUI.VictoryWindowTrigger VictoryObject { get { return _victoryObject; } }
        public Sprite ArrowImage { get { return _arrowImage; } }
        public Sprite VictoryImage { get { return _victoryImage; } }
        public float CatchPositionOffsetX { get { return _catchPositionOffsetX; } }
        public float FlyingStartPositionOffsetX { get { return _flyingStartPositionOffsetX; } }
        public bool FlyingObject { get { return _flyingObject; } }
        public IObservable<bool> ChaseObjectVisibilityChangedObservable { get { return _chaseObjectVisibilityChangedSubject; } }
        #endregion
        #region Public methods
        public void Init()
        {
            Character.gameObject.SetActive(true);
            VictoryObject.gameObject.SetActive(false);
            // DiscoverObject is optional here, but EnableDiscoverObject requires it.
            if(DiscoverObject != null)
            {
                DiscoverObject.gameObject.SetActive(false);
            }

            // AddTo(this) disposes these subscriptions with this component; each call to Init adds
            // another pair, so listeners would get each event once per call.
            _chaseObjectRenderer.OnBecameVisibleAsObservable().Do(_ => _chaseObjectVisibilityChangedSubject.OnNext(true)).Subscribe().AddTo(this);
            _chaseObjectRenderer.OnBecameInvisibleAsObservable().Do(_ => _chaseObjectVisibilityChangedSubject.OnNext(false)).Subscribe().AddTo(this);

            // Resets the local transform so the object sits at its parent's origin at unit scale.
            this.transform.localPosition = Vector3.zero;
            this.transform.localScale = Vector3.one;
        }

        public void DisableChaseObjectPart()
        {
            _disablingChaseObject.SetActive(false);
        }
        public void EnableDiscoverObject(Transform groundTransform)
        {
            // Position is copied before reparenting; SetParent keeps world position by default, so
            // the discover object appears where the character was and then moves with the ground.
            _chaseObject.gameObject.SetActive(false);
            _discoverObject.position = _chaseObject.position;
            _discoverObject.SetParent(groundTransform);
            _discoverObject.gameObject.SetActive(true);
        }

        public void StopChaseObjectAnimation()
        {
            // Sets the same trigger on every animator in the list; the list may be empty.
            _chaseObjectAnimators.ForEach(x => x.SetTrigger("stop"));
        }
        #endregion
    }
}
