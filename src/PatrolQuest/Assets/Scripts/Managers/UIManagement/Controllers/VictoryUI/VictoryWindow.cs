/*
 * Shows the victory screen for the selected task and reports when it ends. On component
 * initialization it schedules a callback 0.1 s before the end of the win clip, gathers Image
 * components from the children of _finalImagesRoot and activates the one whose sprite name matches
 * the selected task's final image. The close button stays non-interactable until ToggleCloseButton
 * enables it; the click and the end of the animation are each emitted and then their streams are
 * completed.
 */
using System;
using System.Collections.Generic;
using UniRx;
using DRARITEC.PatrolQuest.Assets.Scripts.AnimationUtility;
using System.Linq;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using UnityDI;
using UnityEngine.UI;
using UnityEngine;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.VictoryUI
{
    /// <summary>
    /// Контроллер окна победы.
    /// </summary>
    [WindowType(SceneTypes.Game)]
    [CanvasType(typeof(MainCameraCanvas), false)]
    public class VictoryWindow : AbstractControllerManager
    {
        #region Fields

        [SerializeField] private Transform _finalImagesRoot;
        [SerializeField] private string _winClipName = "win";

        private List<Image> _images;

        // ReSharper disable once PrivateFieldCanBeConvertedToLocalVariable  
        private Subject<Unit> _animationFinishedSubject = new Subject<Unit>();
        
        // ReSharper disable once PrivateFieldCanBeConvertedToLocalVariable  
        private Subject<Unit> _closeButtonClickedSubject = new Subject<Unit>();

        private Button _closeButton;

        #endregion

        #region Properties

        [Dependency]
        public TasksManager TasksManager { private get; set; }

        public IObservable<Unit> AnimationFinihsedObservable { get { return _animationFinishedSubject; } }
        public IObservable<Unit> CloseButtonClickedSubject { get { return _closeButtonClickedSubject; } }

        #endregion

        #region MonoBehaviour

        /// <summary>
        /// First throws if the animator has no clip named _winClipName. For a 3 s win clip the
        /// callback runs at 2.9 s, emitting once and completing AnimationFinihsedObservable.
        /// </summary>
        public override void OnComponentsInitialized()
        {
            _images = new List<Image>();

            var animator = GetComponent<Animator>();
            AnimationEventsListener listener = gameObject.AddComponent<AnimationEventsListener>();
            listener.AddAnimationEvent(_winClipName,
                animator.runtimeAnimatorController.animationClips.First(x => x.name == _winClipName).length - 0.1f,
                () =>
                {
                    _animationFinishedSubject.OnNext(Unit.Default);
                    _animationFinishedSubject.OnCompleted();
                });

            // Only direct children are searched; a child without an Image is logged and skipped.
            for (int i = 0; i < _finalImagesRoot.childCount; i++)
            {
                Transform child = _finalImagesRoot.GetChild(i);
                Image childImage = child.GetComponent<Image>();

                if (childImage == null)
                {
                    Debug.LogError("[VictoryWindow::OnComponentsInitialized] Image component was not found on " +
                                   child.name + " object.");
                    continue;
                }

                _images.Add(childImage);
            }

            // If the task has no final image, or no child's sprite name matches it, the method
            // logs and returns before the sound plays, leaving every image as it was.
            if (TasksManager.SelectedTask.FinalImage == null)
            {
                Debug.LogError("[VictoryWindow::OnComponentsInitialized] Task " + TasksManager.SelectedTask.LevelID +
                               " has no final image.");
                return;
            }

            Image image = _images.Find(x => x.sprite.name == TasksManager.SelectedTask.FinalImage.name);
            if (image == null)
            {
                Debug.LogError("[VictoryWindow::OnComponentsInitialized] Final image was not found for task " +
                               TasksManager.SelectedTask.LevelID);
                return;
            }

            image.gameObject.SetActive(true);
            AudioManager.PlaySound("S0070");
        }

        /// <summary>
        /// Disables the close button as soon as its controller is bound, so it cannot be used
        /// before ToggleCloseButton(true).
        /// </summary>
        [Initializer]
        private void CloseButtonInitializer(VictoryWindowCloseButton controller)
        {
            _closeButton = controller.GetComponent<Button>();
            _closeButton.interactable = false;
        }

        /// <summary>
        /// Emits the click and completes the stream.
        /// </summary>
        [Handler]
        private void HandleCloseButtonClick(VictoryWindowCloseButton controller)
        {
            _closeButtonClickedSubject.OnNext(Unit.Default);
            _closeButtonClickedSubject.OnCompleted();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// _closeButton is set only in CloseButtonInitializer, so that has to have run first.
        /// </summary>
        public void ToggleCloseButton(bool isActive)
        {
            _closeButton.interactable = isActive;
        }

        #endregion
    }
}
