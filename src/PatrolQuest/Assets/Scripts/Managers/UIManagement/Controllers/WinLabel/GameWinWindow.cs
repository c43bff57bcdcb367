/*
 * Plays a sound when the main-menu win window starts, then signals either when every tracked
 * particle system has stopped or when the stop-effects button is pressed. Particle systems arrive
 * through the initializer, one for each GameWinParticleColor, and Update polls them every frame.
 * Both paths end in OnEffectsFinish, which pushes one value and then completes the stream exposed
 * as OnWindowEffectsFinished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.AudioManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI.CharacterSelection;
using UniRx;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.WinLabel
{
    [CanvasType(typeof(MainCameraCanvas), false)]
    [WindowType(SceneTypes.MainMenu)]
    public class GameWinWindow : AbstractControllerManager
    {
        [SerializeField]
        private Button _stopEffectsButton;

        /// <summary>
        /// Filled only by RegisterTaskSlot; an empty list counts as all stopped in Update.
        /// </summary>
        private readonly List<ParticleSystem> _particleSystems = new List<ParticleSystem>();

        private readonly Subject<Unit> _windowEffectFinished = new Subject<Unit>();

        public IObservable<Unit> OnWindowEffectsFinished
        {
            get { return _windowEffectFinished; }
        }

        [Initializer]
        private void RegisterTaskSlot(GameWinParticleColor particle)
        {
            _stopEffectsButton.onClick.AddListener(OnEffectsFinish);
            ParticleSystem particleSystem = particle.transform.GetComponent<ParticleSystem>();
            // Objects without a ParticleSystem are logged and left out, so they never hold back
            // the finish signal.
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
            // Counts the stopped systems; e.g. with three registered and two stopped, 2 != 3 and
            // the frame returns without signalling.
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
            OnEffectsFinish();
        }

        private void OnEffectsFinish()
        {
            _windowEffectFinished.OnNext(Unit.Default);
            _windowEffectFinished.OnCompleted();
        }
    }
}
