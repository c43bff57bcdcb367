/*
 * Base for minigame victory windows: on Start it caches the Animator on this object and plays
 * sound S0049, then each frame checks whether animator layer 0 is in the state named
 * CompleteTrigger and, once it is, signals AnimationCompletedObservable and completes it.
 */
using System;
using UniRx;
using DRARITEC.PatrolQuest.Assets.Scripts.AnimationUtility;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using UnityDI;
using UnityEngine.UI;
using UnityEngine;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.VictoryUI
{
    /// <summary>
    /// Контроллер окна победы в минииграх.
    /// </summary>
    [CanvasType(typeof(MainOverlayCanvas), false)]
    public abstract class AbstractMinigameVictoryWindow : AbstractControllerManager
    {
        #region Fields

        private Animator _animator;
        // ReSharper disable once PrivateFieldCanBeConvertedToLocalVariable  
        private Subject<Unit> _animationCompletedSubject = new Subject<Unit>();

        #endregion
        #region Properties

        public IObservable<Unit> AnimationCompletedObservable { get { return _animationCompletedSubject; } }

        #endregion
        #region MonoBehaviour

        private void Start()
        {
            _animator = transform.GetComponent<Animator>();
            AudioManager.PlaySound("S0049");
        }

        /// <summary>
        /// OnNext and OnCompleted are called on every frame the state stays active; after the first
        /// completion the subject drops further values, so subscribers see one signal.
        /// </summary>
        private void Update()
        {
            if (!_animator.GetCurrentAnimatorStateInfo(0).IsName("CompleteTrigger"))
            {
                return;
            }

            _animationCompletedSubject.OnNext(Unit.Default);
            _animationCompletedSubject.OnCompleted();
        }

        #endregion
    }
}
