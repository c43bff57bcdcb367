/*
 * Handles a boss stage where the _blowAwayMouses animators are blown away. A callback hooked near
 * the end of the finish clip reports completion, hides those animators and sets the phase-three
 * animators to their wind state. Earlier, SetMinigameObjectWindAnimation puts both lists into the
 * wind state and makes _kanzlerAnimator nervous when it is assigned. PlayFinishAnimation always
 * uses the fixed "Wind" trigger.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Wind
{
    public class BlowAwayMouseBossWindMinigameInformer : WindMinigameInformer
    {
        [SerializeField] string _finishAnimationName;

        [SerializeField] Animator _blowAwayAnimator;
        [SerializeField] Animator _kanzlerAnimator;

        [SerializeField] List<Animator> _blowAwayMouses = new List<Animator>();
        [SerializeField] List<Animator> _phaseThreeMouses = new List<Animator>();

        AnimationUtility.AnimationEventsListener _animatorEventsListener;

        public override void Awake()
        {
            _animatorEventsListener = _blowAwayAnimator.gameObject.AddComponent<AnimationUtility.AnimationEventsListener>();

            float length = GetAnimationClipLength(_blowAwayAnimator, _finishAnimationName);
            // Registered 0.1 s before the clip ends, so a 1.5 s clip fires at 1.4 s.
            _animatorEventsListener.AddAnimationEvent(_finishAnimationName, length - .1f, () =>
            {
                _animationFinishedSubject.OnNext(Unit.Default);
                _animationFinishedSubject.OnCompleted();

                _blowAwayMouses.ForEach(x => x.gameObject.SetActive(false));
                _phaseThreeMouses.ForEach(x => x.SetTrigger("Wind"));
            });

            base.Awake();
        }

        public override void SetMinigameObjectWindAnimation()
        {
            if (_blowAwayMouses.Count > 0)
            {
                _blowAwayMouses.ForEach(x => x.SetTrigger("Wind"));
            }
            if (_phaseThreeMouses.Count > 0)
            {
                _phaseThreeMouses.ForEach(x => x.SetTrigger("Wind"));
            }
            // With no animator assigned, the nervous reaction is skipped.
            if (_kanzlerAnimator != null)
            {
                _kanzlerAnimator.SetTrigger("Nervous");
            }
        }

        public override void PlayFinishAnimation()
        {
            _blowAwayAnimator.SetTrigger("Wind");
        }
    }
}
