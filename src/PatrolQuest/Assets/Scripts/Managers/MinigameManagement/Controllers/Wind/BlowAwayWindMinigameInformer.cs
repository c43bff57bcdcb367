/*
 * Handles a plain blow-away stage. PlayFinishAnimation sets "Wind" on the main animator, and a
 * callback hooked 0.1 s before the configured finish clip ends emits completion once and completes
 * the subject. Before the finish, SetMinigameObjectWindAnimation sets "Wind" on every animator in
 * the list.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Wind
{
    public class BlowAwayWindMinigameInformer : WindMinigameInformer
    {
        [SerializeField] string _finishAnimationName;

        [SerializeField] Animator _blowAwayAnimator;
        [SerializeField] List<Animator> _blowAwayAnimatorsObjects;
        AnimationUtility.AnimationEventsListener _animatorEventsListener;

        public override void Awake()
        {
            _animatorEventsListener = _blowAwayAnimator.gameObject.AddComponent<AnimationUtility.AnimationEventsListener>();

            float length = GetAnimationClipLength(_blowAwayAnimator, _finishAnimationName);
            // Completion is signalled slightly early, at 0.9 s of a 1 s clip. Only the finished
            // observable is touched here; no objects are hidden.
            _animatorEventsListener.AddAnimationEvent(_finishAnimationName, length - .1f, () =>
            {
                _animationFinishedSubject.OnNext(Unit.Default);
                _animationFinishedSubject.OnCompleted();
            });
            base.Awake();
        }

        public override void SetMinigameObjectWindAnimation()
        {
            if (_blowAwayAnimatorsObjects.Count > 0)
            {
                _blowAwayAnimatorsObjects.ForEach(x => x.SetTrigger("Wind"));
            }
        }

        public override void PlayFinishAnimation()
        {
            _blowAwayAnimator.SetTrigger("Wind");

        }
    }
}
