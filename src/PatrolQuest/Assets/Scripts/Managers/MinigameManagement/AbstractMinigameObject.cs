/*
 * Base component for a level object that starts a minigame when the player reaches it.
 * ConfigureAspectPositions picks the aspect settings entry whose ratio is closest to the screen's,
 * moves the entrance collider to match, and stores the chosen entry. Init finds the child
 * PlayerMinigameCollision and subscribes to its trigger. On the first signal it stops the
 * statistics run, disables that collider and emits on Trigger. Reset turns the collider back on.
 * Init must have run before Reset, because only Init looks up the collision component.
 */
using System;
using System.Collections.Generic;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using UnityDI;
using UniRx;
using UnityDI.SceneObjectBinding;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement
{
    /// <summary>
    /// Abstract minigame object.
    /// </summary>
    public abstract class AbstractMinigameObject : ExtendedSceneObject, ISerializationCallbackReceiver
    {
        /// <summary>
        /// Both are injected, so they are null until injection has run. MinigameArrivalSoundID
        /// reads Config, keyed by this game object's name.
        /// </summary>
        [Dependency] public GlobalConfig Config { private get; set; }
        [Dependency] public StatisticManager StatisticManager { private get; set; }

        public float CameraOffset => _cameraOffset;

        public Transform MinigameTransform => _minigameTransform;

        /// <summary>
        /// Defines camera width depending on the current aspect ratio. 
        /// </summary>

        public List<MinigameAspectSettings> AspectSettings => _aspectSettings;

        /// <summary>
        /// Init observable.
        /// </summary>
        public IObservable<Unit> Trigger => _triggerSubject;

        /// <summary>
        /// ID of the sound that plays when the hero comes near to a minigame object.
        /// </summary>
        [HideInInspector]
        public string MinigameArrivalSoundID => Config.MinigameObjectsSoundSettings[name];

        [SerializeField]
        private string _minigameArrivalSoundID;

        [SerializeField]
        private Transform _minigameTransform;

        [SerializeField]
        private Transform _colliderTransform;

        [SerializeField]
        private Animator _animator;

        /// <summary>
        /// Holds the entry chosen by the last successful ConfigureAspectPositions call.
        /// </summary>
        [HideInInspector]
        public MinigameAspectSettings CurrentMinigameAspectSettings;

        private PlayerMinigameCollision _minigameEntranceCollision;
        public float PlayerPosition;

        /// <summary>
        /// These are Inspector defaults and only set AspectRatio. Every other field of each entry
        /// keeps its default until it is edited.
        /// </summary>
        [SerializeField]
        private List<MinigameAspectSettings> _aspectSettings = new List<MinigameAspectSettings>()
        {
            new MinigameAspectSettings()
            {
                AspectRatio = new Vector2(16, 9),
            },
            new MinigameAspectSettings()
            {
                AspectRatio = new Vector2(16, 10),
            },
            new MinigameAspectSettings()
            {
                AspectRatio = new Vector2(533, 276),
            },
            new MinigameAspectSettings()
            {
                AspectRatio = new Vector2(4, 3),
            },
            new MinigameAspectSettings()
            {
                AspectRatio = new Vector2(3, 2),
            },
        };

        /// <summary>
        /// This value is exposed through CameraOffset and is subtracted from the collider X in
        /// ConfigureAspectPositions.
        /// </summary>
        [SerializeField]
        private float _cameraOffset = 10;

        private Subject<Unit> _triggerSubject = new Subject<Unit>();

        /// <summary>
        /// Configures the collider according to the current aspect ratio.
        /// </summary>
        public void ConfigureAspectPositions()
        {
            // Finding appropriate aspect position
            const decimal stepIfElementFound = 0m;
            // The value -1 means no entry has been accepted yet, so the first entry is always
            // taken.
            var currentAspectSettingsIndex = -1;
            var minAspectFactor = 0m;
            // The screen ratio is rounded to two decimals. For example, 1920x1080 gives 1.78.
            var currentAspectFactor = Decimal.Round((decimal)Screen.width / (decimal)Screen.height, 2);
            for (var i = 0; i < _aspectSettings.Count; i++)
            {
                var dif = Math.Abs(currentAspectFactor - _aspectSettings[i].AspectFactor);
                // Ties are skipped because of the >= comparison, so the earliest entry with the
                // smallest difference wins.
                if (currentAspectSettingsIndex != -1 && dif >= minAspectFactor)
                {
                    continue;
                }

                currentAspectSettingsIndex = i;
                minAspectFactor = dif;
                // If found aspect ratio doesn't need to find another
                if (minAspectFactor == stepIfElementFound)
                {
                    break;
                }
            }

            // This case is reached only when _aspectSettings is empty.
            if (currentAspectSettingsIndex == -1)
            {
                Debug.LogError($"[MinigameObject::ConfigureAspectPositions] Current aspect ratio wasn't found for {name} minigame.");
                return;
            }

            // The collider X becomes ColliderX minus the camera offset minus 16, and Y and Z are
            // kept. For example, ColliderX 30 with offset 10 gives 4.
            _colliderTransform.localPosition = new Vector3(_aspectSettings[currentAspectSettingsIndex].ColliderX - _cameraOffset - 16, _colliderTransform.localPosition.y, _colliderTransform.localPosition.z);
            CurrentMinigameAspectSettings = _aspectSettings[currentAspectSettingsIndex];
        }

        /// <summary>
        /// Init subscription.
        /// </summary>
        public void Init()
        {
            if (_minigameEntranceCollision == null)
            {
                _minigameEntranceCollision = GetComponentInChildren<PlayerMinigameCollision>();
            }

            // FirstOrDefault completes after the first value, or when the source completes without
            // one, so the callback runs at most once per Init call. Each further Init call adds
            // another subscription.
            _minigameEntranceCollision.Trigger
                .FirstOrDefault()
                .DoOnCompleted(() =>
                {
                    StatisticManager.StopRun();
                    Debug.Log("[MinigameObject::Init] Start minigame");
                    // With the collider off, no further entry triggers arrive until Reset
                    // re-enables it.
                    _minigameEntranceCollision.SetColliderActive(false);
                    _triggerSubject.OnNext(Unit.Default);
                })
                .Subscribe();
        }

        /// <summary>
        /// Resetting call back.
        /// </summary>
        public void Reset()
        {
            _minigameEntranceCollision.SetColliderActive(true);
        }

        public void PlayFinishAnimation()
        {
            // The animator is optional, and without one the call does nothing.
            if (_animator == null)
            {
                return;
            }
            _animator.SetTrigger("Finish");
        }

        public void OnBeforeSerialize() { }
        public void OnAfterDeserialize() { }
    }
}
