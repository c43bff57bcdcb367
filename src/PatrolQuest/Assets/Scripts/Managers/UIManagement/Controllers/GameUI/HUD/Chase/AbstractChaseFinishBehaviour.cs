/*
 * Base for the chase finish sequences. Init stores the chase object, the far and near positions
 * and the ground transform, then picks the win distance from the aspect setting nearest to the
 * current screen. Subclasses supply StartWinSequence and IsDisablingPlayerInput and publish player
 * input changes, the win condition and additional icon requests through the three subjects, which
 * listeners reach through the read-only observables.
 */
using System;
using System.Collections.Generic;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement;
using UniRx;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI.HUD.Chase
{
    public abstract class AbstractChaseFinishBehaviour : MonoBehaviour
    {
        #region Inspector fields
        /// <summary>
        /// Default aspect entries for the Inspector; each one's ColliderX gives the win distance
        /// used when the screen matches it best.
        /// </summary>
        [SerializeField] private List<MinigameAspectSettings> _winDistanceAspectSettings = new List<MinigameAspectSettings>
        {
            new MinigameAspectSettings { AspectRatio = new Vector2(16f, 9f) },
            new MinigameAspectSettings { AspectRatio = new Vector2(16f, 10f) },
            new MinigameAspectSettings { AspectRatio = new Vector2(533f, 276f) },
            new MinigameAspectSettings { AspectRatio = new Vector2(4f, 3f) },
            new MinigameAspectSettings { AspectRatio = new Vector2(3f, 2f) },
        };
        #endregion
        #region Protected fields
        protected Vector3 _far;
        protected Vector3 _near;
        protected ChaseObject _chaseObject;
        protected Transform _groundTransform;
        protected Subject<bool> _playerInputChangedSubject = new Subject<bool>();
        protected Subject<Unit> _winConditionSubject = new Subject<Unit>();
        protected Subject<Unit> _enabledAdditionalIconSubject = new Subject<Unit>();
        #endregion

        #region Properties
        public IObservable<bool> PlayerInputChangedObservable { get { return _playerInputChangedSubject; } }
        public IObservable<Unit> WinConditionObservable { get { return _winConditionSubject; } }
        public IObservable<Unit> EnableAdditionalIconObservable { get { return _enabledAdditionalIconSubject; } }
        public abstract bool IsDisablingPlayerInput { get; }
        /// <summary>
        /// Holds the square of the chosen ColliderX, so 3 gives 9.
        /// </summary>
        public float DiscoverObjectWinDistanceSqrt { get; private set; }
        public float DiscoverObjectWinDistance { get; private set; }
        #endregion
        #region Public methods
        /// <summary>
        /// Init must run before the distances are read; they stay 0 until then.
        /// </summary>
        public void Init(ChaseObject chaseObject, Vector3 farPos, Vector3 nearPos, Transform groundTransform)
        {
            _chaseObject = chaseObject;
            _far = farPos;
            _near = nearPos;
            _groundTransform = groundTransform;
            this.ConfigureAspectWinDistance();
            // A null ground transform is only logged; Init still completes.
            if (_groundTransform == null)
            {
                Debug.LogError("[AbstractChaseFinishBehaviour::Init] GroundTransform is null.");
            }
        }
        public abstract void StartWinSequence();
        #endregion
        #region Private methods
        private void ConfigureAspectWinDistance()
        {
            int index = -1;
            decimal minOffset = 0;
            // The screen aspect is rounded to two decimals before comparison.
            var currentAspect = decimal.Round((decimal)Screen.width / (decimal)Screen.height, 2);
            for (int i = 0; i < _winDistanceAspectSettings.Count; ++i)
            {
                var offset = Math.Abs(currentAspect - _winDistanceAspectSettings[i].AspectFactor);
                // Keeps the first entry with the smallest offset: an offset of 0.08 replaces an
                // earlier 0.10, while an equal offset never replaces the earlier entry.
                if(index != -1 && offset >= minOffset)
                {
                    continue;
                }
                index = i;
                minOffset = offset;
                // An exact match cannot be beaten, so the search stops.
                if(minOffset == 0)
                {
                    break;
                }
            }
            // Only an empty settings list leaves index at -1; both distances then stay 0.
            if(index == -1)
            {
                Debug.LogError("[AbstractChaseFinishBehaviour::ConfigureAspectPositions] Current aspect ratio wasn't found for finish behaviour.");
                return;
            }
            this.DiscoverObjectWinDistance = _winDistanceAspectSettings[index].ColliderX;
            this.DiscoverObjectWinDistanceSqrt = Mathf.Pow(_winDistanceAspectSettings[index].ColliderX, 2);
        }
        #endregion
    }
}
