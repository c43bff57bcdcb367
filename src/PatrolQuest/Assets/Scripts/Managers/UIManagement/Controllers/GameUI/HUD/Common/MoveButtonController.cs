/*
 * Move button that plays its "Beat" animator trigger after 3 seconds without a press. Each
 * UpdateButtonAnimation call restarts that countdown.
 */
using System;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers;
using UniRx;
using UnityDI;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI.HUD.Common
{
    public class MoveButtonController : ButtonClickController
    {
		/// <summary>
		/// Idle seconds before the beat animation plays.
		/// </summary>
		private const float TimeToBeat = 3.0f;
        
        private Animator _animator;
        private IDisposable _timer;

        [BindableComponent.ManagerDependency(typeof(GameHUD))]
        public IControllerManager ControllerManager
        {
            set { BindTo(this, value); } 
        }

        public override void Awake()
        {
            base.Awake();
            _animator = transform.GetComponent<Animator>();
            ResetTimer();
        }

		private void ResetTimer()
		{
            if (_timer != null)
            {
                // Disposing the previous timer keeps only one countdown pending. Otherwise, timers
                // from earlier presses would still fire.
                _timer.Dispose();
            }

			// The timer fires once. AddTo ties it to this GameObject, so it is disposed when the
			// object is destroyed.
			_timer = Observable.Timer(System.TimeSpan.FromSeconds(TimeToBeat)).Subscribe(_ =>
			{
				_animator.SetTrigger("Beat");
			}).AddTo(gameObject);
		}

		public void UpdateButtonAnimation()
        {
            ResetTimer();
        }

        public override void PlayButtonSound()
        {
            // Plays the button's click sound by its sound ID.
            AudioManager.PlaySound("S0047");
        }
	}
}
