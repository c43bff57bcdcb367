/*
 * Plays the puzzle's finish on the minigame object's animator and reports when it ends. Awake
 * attaches an AnimationEventsListener and registers two timed callbacks. One fires 0.1 seconds
 * before the end of the finish clip and emits, then completes, the animation-finished subject. The
 * other fires 0.2 seconds before the end of the cage clip, sets a trigger on _TolikAnimator if it
 * is assigned, and plays a sound.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.AnimationUtility;
using UniRx;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Puzzle
{
    public class PuzzleMinigameInformer : AbstractMinigameInformer
    {
        private const string _tolikTrigger = "Break";
        private const string cageAnimationName = "CageDown";
        
        [SerializeField] private string _finishTrigger = "Down";
        [SerializeField] private string _finishAnimationName = "cage_finish";
        [SerializeField] protected Animator _minigameObjectAnimator;
        [SerializeField] private Animator _TolikAnimator;
        
        private AnimationEventsListener _animatorEventsListener;
        
        public override void PlayFinishAnimation()
        {
            _minigameObjectAnimator.SetTrigger(_finishTrigger);
        }

        public override void Awake()
        {
            base.Awake();
            _animatorEventsListener = _minigameObjectAnimator.gameObject.AddComponent<AnimationEventsListener>();
            
            // Clip length is looked up by name. For a 2-second clip, the event fires at 1.9
            // seconds.
            var animTime = GetAnimationClipLength(_minigameObjectAnimator, _finishAnimationName);
            
            _animatorEventsListener.AddAnimationEvent(_finishAnimationName, animTime - 0.1f, () =>
            {
                _animationFinishedSubject.OnNext(Unit.Default);
                _animationFinishedSubject.OnCompleted();
            });

            animTime = GetAnimationClipLength(_minigameObjectAnimator, cageAnimationName);
            _animatorEventsListener.AddAnimationEvent(cageAnimationName, animTime - 0.2f, () =>
            {
                if (_TolikAnimator != null)
                {
                    _TolikAnimator.SetTrigger(_tolikTrigger);
                }
                AudioManager.PlaySound("S0052");
            });
        }
    }
}
