/*
 * Plays the boss finish sequence for the fire minigame. The ice animator melts at once, and the
 * fire under the given parent winds down half a second later. The finished signal fires after the
 * victory delay.
 */
using System;
using DRARITEC.PatrolQuest.Assets.Scripts.AnimationUtility;
using UniRx;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.FireControl
{
    public class FireControlKarabasInformer : FireControlMinigameInformer
    {
        private const string meltsAnimationName = "Freezing_harlequins_day";
        private const float VictoryDelay = 2.5f;
        
        [SerializeField]
        private Transform fireGameObjectParent;

        [SerializeField]
        private Animator iceAnimator;

        private AnimationEventsListener _animatorBossEventsListener;

        private void Start()
        {
        }

        public override void PlayFinishAnimation()
        {
            Animator fireAnimator = fireGameObjectParent.transform.GetComponentInChildren<Animator>();
            iceAnimator.SetTrigger("Melts");

            // The fire animator is found once, before the timers start, so both delayed triggers
            // go to the same child.
            Observable.Timer(TimeSpan.FromSeconds(0.5))
                .Subscribe(__ =>
                {
                    fireAnimator.SetTrigger("Decrease");
                    fireAnimator.SetTrigger("End");
                });

            // Emitting and then completing ends the stream after one notification, 2.5 seconds
            // after the call.
            Observable.Timer(TimeSpan.FromSeconds(VictoryDelay))
                .Subscribe(_ =>
                {
                    _animationFinishedSubject.OnNext(Unit.Default);
                    _animationFinishedSubject.OnCompleted();
                });            
        }
    }
}
