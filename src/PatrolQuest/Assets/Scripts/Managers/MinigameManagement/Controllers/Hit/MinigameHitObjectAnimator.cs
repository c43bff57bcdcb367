/*
 * Drives the hit target's visuals. `Awake` caches the object's own animator, the particle systems
 * under the first `HitParticleObject` child, and the animator of every `DevicePartAnimatorTrigger`
 * child. `PlayAnimation` receives the remaining hit points. It updates the part animators, then
 * either replays the particles or, at zero or below, fires the final trigger. The block trigger
 * and the "Exit" trigger on `SetFinish` are called separately by the hit controller.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Hit
{
    public class MinigameHitObjectAnimator : MinigameObjectAnimator
    {
        /// <summary>
        /// The child particle is the first child of the particle container and stays null when the
        /// container has no children.
        /// </summary>
        private ParticleSystem _particleMain, _particleChild;
        private Animator _objectAnimator;
        /// <summary>
        /// Filled once in `Awake`, one entry per `DevicePartAnimatorTrigger` found, including one
        /// on this object itself.
        /// </summary>
        private List<Animator> _partAnimators = new List<Animator>();
        
        /// <summary>
        /// Fired by `ExploreObject` when hit points reach zero. The value can be overridden in the
        /// inspector.
        /// </summary>
        [SerializeField] private string _finalTrigger = "MagicGun";

        public override void Awake()
        {
            base.Awake();

            _objectAnimator = transform.GetComponent<Animator>();

            var containerTrigger = transform.GetComponentInChildren<HitParticleObject>();

            if (containerTrigger != null)
            {
                _particleMain = containerTrigger.GetComponent<ParticleSystem>();
                if (containerTrigger.transform.childCount > 0)
                {
                    _particleChild = containerTrigger.transform.GetChild(0).GetComponent<ParticleSystem>();
                }
            }

            DevicePartAnimatorTrigger[] trigers = transform.GetComponentsInChildren<DevicePartAnimatorTrigger>();

            if (trigers.Length > 0)
            {

                foreach (var triger in trigers)
                {
                    Animator animator = triger.transform.GetComponent<Animator>();
                    _partAnimators.Add(animator);
                }
            }
        }

        /// <summary>
        /// Example: hp 3 fires "Tremble" and replays the particles; hp 1 fires "Flight" and replays
        /// them; hp 0 fires "Flight" on the parts and then the final trigger instead of the
        /// particles.
        /// </summary>
        public void PlayAnimation(int hp)
        {
            PlayDeviceAnimation(hp);
            if (hp > 0)
            {
                PlayFxPartice();
            }
            else
            {
                ExploreObject();
            }

        }

        public void SetBlockTrigger()
        {
            if (_objectAnimator != null)
            {
                _objectAnimator.SetTrigger("Block");
            }
        }

        public void ExploreObject()
        {
            if (_objectAnimator != null)
            {
               _objectAnimator.SetTrigger(_finalTrigger);
            }
        }

        /// <summary>
        /// Does nothing without part animators. Otherwise every part gets the same "HP" integer
        /// before the trigger, so the animator can read the new value on that transition. Above 2
        /// means trembling; 2 or less means flight.
        /// </summary>
        private void PlayDeviceAnimation(int hp)
        {
            if(_partAnimators.Count == 0)
            {
                return;
            }

            SetAnimatorHp(hp);
            if (hp > 2)
            {
                SetAnimatorTrigger("Tremble");
            }
            else
            {
                SetAnimatorTrigger("Flight");
            }
        }

        /// <summary>
        /// Stops both systems and deactivates the main one. After a three-tick timer it reactivates
        /// the main system and plays both, so each hit restarts the burst from the beginning rather
        /// than continuing one already running. The timer is tied to this object's lifetime.
        /// </summary>
        private void PlayFxPartice()
        {
            if (_particleMain != null)
            {

                if (_particleChild != null)
                {
                    _particleChild.Stop();
                }

                _particleMain.Stop();

                _particleMain.gameObject.SetActive(false);
                Observable.Timer(System.TimeSpan.FromTicks(3)).Subscribe(_ =>
                {
                    _particleMain.gameObject.SetActive(true);
                    if (_particleChild != null)
                    {
                        _particleChild.Play();
                    }

                    _particleMain.Play();

                }).AddTo(gameObject);
            }
                
        }

        private void SetAnimatorHp(int hp)
        {
            foreach (var animator in _partAnimators)
            {
                animator.SetInteger("HP", hp);
            }
        }

        private void SetAnimatorTrigger(string trigger)
        {
            foreach (var animator in _partAnimators)
            {
                animator.SetTrigger(trigger);
            }
        }

        /// <summary>
        /// Intentionally empty for this animator: hit visuals are driven only through
        /// `PlayAnimation`, `SetBlockTrigger` and `SetFinish`.
        /// </summary>
        public override void SetAnimationTrigger(MinigameTypes minigameType) { }

        public override void SetFinish()
        {
            if (_objectAnimator != null)
            {
                _objectAnimator.SetTrigger("Exit");
            }
        }
    }
}
