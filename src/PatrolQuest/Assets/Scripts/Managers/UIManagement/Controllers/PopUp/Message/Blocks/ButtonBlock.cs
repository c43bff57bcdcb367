/*
 * Base for popup button rows: subclasses push a MessagePopUpResult into the protected subject, and
 * PopupResult exposes only the first one. RegisterHandler is overridden with an empty body, so
 * calling it on a block registers nothing.
 */
using System;
using UniRx;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Message.Blocks
{
    public class ButtonBlock : AbstractControllerManager
    {
        protected Subject<MessagePopUpResult> _popupResultSubject = new Subject<MessagePopUpResult>();
        
        [ParentDependency(typeof(MessagePopUp))]
        public IControllerManager MessagePopUp { set { BindTo(this, value); } }

        public IObservable<MessagePopUpResult> PopupResult { get { return _popupResultSubject.First(); } }

        public override void RegisterHandler<TController>(Action<TController> handler, TController controller)
        {
        }
    }
}
