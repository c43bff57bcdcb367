/*
 * Handles a blow-away boss stage. Awake hooks a callback near the end of the finish clip, and
 * PlayFinishAnimation sets the _windTriggerName trigger that leads into that clip. The callback
 * then reports completion, hides the blown-away animators and puts every animator in _allAnimators
 * into its wind state. When a next phase is assigned, the callback also swaps to it. Before the
 * finish, SetMinigameObjectWindAnimation only sets "Wind" on both animator lists.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Wind
{
    public class BlowAwayHarlequinsBossWindMinigameInformer : WindMinigameInformer
    {
        [SerializeField] string _windTriggerName;
        [SerializeField] string _finishAnimationName;

        [SerializeField] Animator _blowAwayAnimator;

        [SerializeField] GameObject _nextPhase;
        [SerializeField] GameObject _currentPhase;
        [SerializeField] List<Animator> _blowAwayAnimators = new List<Animator>();
        [SerializeField] List<Animator> _allAnimators = new List<Animator>();

        AnimationUtility.AnimationEventsListener _animatorEventsListener;

        public override void Awake()
        {
            _animatorEventsListener = _blowAwayAnimator.gameObject.AddComponent<AnimationUtility.AnimationEventsListener>();

            float length = GetAnimationClipLength(_blowAwayAnimator, _finishAnimationName);
            // The event fires 0.1 s before the clip ends, so a 2 s clip signals at 1.9 s. The
            // lambda reads _animationFinishedSubject only when it runs, so it signals the subject
            // that Init created, not the one present during Awake.
            _animatorEventsListener.AddAnimationEvent(_finishAnimationName, length - .1f, () =>
            {
                _animationFinishedSubject.OnNext(Unit.Default);
                _animationFinishedSubject.OnCompleted();

                _blowAwayAnimators.ForEach(x => x.gameObject.SetActive(false));
                _allAnimators.ForEach(x => x.SetTrigger("Wind"));

                // _currentPhase is switched off only when a next phase exists; otherwise the
                // current phase stays visible.
                if (_nextPhase != null)
                {
                    _nextPhase.gameObject.SetActive(true);
                    _currentPhase.SetActive(false);
                }
            });

            base.Awake();
        }

        public override void SetMinigameObjectWindAnimation()
        {
            if (_blowAwayAnimators.Count > 0)
            {
                _blowAwayAnimators.ForEach(x => x.SetTrigger("Wind"));
            }
            if (_allAnimators.Count > 0)
            {
                _allAnimators.ForEach(x => x.SetTrigger("Wind"));
            }
        }

        public override void PlayFinishAnimation()
        {
            _blowAwayAnimator.SetTrigger(_windTriggerName);
        }
    }
}
