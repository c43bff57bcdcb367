/*
 * Game-scene win window that plays a sound on start and reports through OnWindowEffectsFinished
 * when all of its particle effects have stopped. The initializer receives LevelWinParticleColor
 * objects and keeps the ParticleSystem found on each. Update then polls those systems every frame
 * and, once all of them are stopped, emits one value and completes the stream.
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
    public class LevelWinWindow : AbstractControllerManager
    {
        private readonly List<ParticleSystem> _particleSystems = new List<ParticleSystem>();

        private readonly Subject<Unit> _windowEffectFinished = new Subject<Unit>();

        public IObservable<Unit> OnWindowEffectsFinished
        {
            get { return _windowEffectFinished; }
        }

        [Initializer]
        private void RegisterTaskSlot(LevelWinParticleColor particle)
        {
            ParticleSystem particleSystem = particle.transform.GetComponent<ParticleSystem>();
            // A missing ParticleSystem is logged and skipped, so that object is never waited on.
            if (particleSystem == null)
            {
                Debug.LogError("[LevelWinWindow::RegisterTaskSlot] Particle System component wasn't found.");
                return;
            }

            _particleSystems.Add(particleSystem);
        }

        void Start()
        {
            AudioManager.PlaySound("S0007");
        }

        void Update()
        {
            // With no registered systems both counts are zero, so the signal fires on the first
            // Update.
            int counter = 0;
            foreach (var particleSystem in _particleSystems)
            {
                if (!particleSystem.isStopped)
                {
                    continue;
                }
                ++counter;
            }
            if (counter != _particleSystems.Count)
            {
                return;
            }
            _windowEffectFinished.OnNext(Unit.Default);
            _windowEffectFinished.OnCompleted();
        }
    }
}
