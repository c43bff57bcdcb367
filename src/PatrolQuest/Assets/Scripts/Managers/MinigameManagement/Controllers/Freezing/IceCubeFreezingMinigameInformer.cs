/*
 * Freezing finish effect built from several optional scene references. Enabling the component
 * hides the ice cube and sets every listed animator's speed to 1. `PlayFinishAnimation` fires the
 * same trigger on its own animator and on each listed animator, then shows the ice cube. When a
 * next phase is assigned, it activates that phase and hides the current one.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Freezing
{
    public class IceCubeFreezingMinigameInformer : FreezingMinigameInformer
    {
        [SerializeField] private GameObject _iceCubeObject;
        [SerializeField] private List<Animator> _minigameObjectAnimator;
        [SerializeField] private string _trigger = "Freezing";
        [SerializeField] private Animator _animator;
        [SerializeField] private GameObject _currentPhase;
        [SerializeField] private GameObject _nextPhase;

        /// <summary>
        /// If no animator is assigned in the inspector, the one on this object is used. It may
        /// still be null, which `PlayFinishAnimation` checks.
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            if (_animator == null)
            {
                _animator = GetComponent<Animator>();
            }
        }

        /// <summary>
        /// Runs each time the object is enabled, so a reused informer starts again with the ice
        /// cube hidden and its animators at normal speed.
        /// </summary>
        public void OnEnable()
        {
            if(_iceCubeObject != null)
            {
                _iceCubeObject.SetActive(false);
            }
            if(_minigameObjectAnimator != null)
            {
                _minigameObjectAnimator.ForEach(x =>
                {
                    x.speed = 1.0f;
                });
            }
                
        }

        public override void PlayFinishAnimation()
        {
            if (_animator != null)
            {
                _animator.SetTrigger(_trigger);
            }
            _iceCubeObject.SetActive(true);

            if (_minigameObjectAnimator != null)
            {
                _minigameObjectAnimator.ForEach(x =>
                {
                    x.SetTrigger(_trigger);
                });
            }
            // The phase swap depends only on `_nextPhase` being assigned. `_currentPhase` is
            // deactivated in the same step.
            if (_nextPhase != null)
            {
                _nextPhase.gameObject.SetActive(true);
                _currentPhase.SetActive(false);
            }
        }
    }
}
