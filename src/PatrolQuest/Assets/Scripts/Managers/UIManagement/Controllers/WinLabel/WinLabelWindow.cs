/*
 * Game-scene win label window whose finish signal is timed: Start plays a sound and, DelayTime
 * seconds later, emits one value on OnWindowEffectsFinished and completes it. The initializer
 * collects the ParticleSystem of each WinLabelParticleColor, logging any object that lacks one.
 */
using System;
using System.Collections.Generic;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.AudioManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;
using UnityDI;
using UnityEngine;
using UniRx;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.WinLabel
{
    [WindowType(SceneTypes.Game)]
    [CanvasType(typeof(MainCameraCanvas), false)]
    public class WinLabelWindow : AbstractControllerManager
    {
		/// <summary>
		/// Seconds between Start and the finish signal, passed to Observable.Timer.
		/// </summary>
		private const float DelayTime = 0.6f;

        private readonly List<ParticleSystem> _particleSystems = new List<ParticleSystem>();

        private readonly Subject<Unit> _windowEffectFinished = new Subject<Unit>();

        public IObservable<Unit> OnWindowEffectsFinished
        {
            get { return _windowEffectFinished; }
        }

        [Initializer]
        private void RegisterTaskSlot(WinLabelParticleColor particle)
        {
            ParticleSystem particleSystem = particle.transform.GetComponent<ParticleSystem>();
            if (particleSystem == null)
            {
                Debug.LogError("[WinLabelWindow::RegisterTaskSlot] Particle System component wasn't found.");
                return;
            }

            _particleSystems.Add(particleSystem);
        }

		private void Start()
        {
            AudioManager.PlaySound("S0007");
			// The timer fires once, so subscribers get a single value followed by completion 0.6 s
			// after Start, whatever state the particles are in.
			Observable.Timer(TimeSpan.FromSeconds(DelayTime)).Subscribe(_ =>
				{
					_windowEffectFinished.OnNext(Unit.Default);
					_windowEffectFinished.OnCompleted();
				}
			);
        }
    }
}
