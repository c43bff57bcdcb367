/*
 * Relays clicks of the popup background's back button to subscribers. BackgroundBackButtonHandler
 * pushes the clicked button into a subject. OnBackgroudBackButtonClicked wraps that subject in
 * First, so each subscription receives only the next click and then completes.
 */
using System;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;
using UniRx;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Common
{
    [WindowType(SceneTypes.MainMenu, SceneTypes.Game)]
    public class PopUpBackground : AbstractControllerManager
    {
        private Subject<BackgroundBackButton> _backgroundBackButtonClickSubject = new Subject<BackgroundBackButton>();

        public IObservable<BackgroundBackButton> OnBackgroudBackButtonClicked { get { return _backgroundBackButtonClickSubject.First(); } }

        private void OnDestroy()
        {
            _backgroundBackButtonClickSubject.Dispose();
        }

        [Handler]
        private void BackgroundBackButtonHandler(BackgroundBackButton button)
        {
            _backgroundBackButtonClickSubject.OnNext(button);
        }
    }
}
