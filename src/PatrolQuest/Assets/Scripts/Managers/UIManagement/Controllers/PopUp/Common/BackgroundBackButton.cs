/*
 * A back-button click controller whose PopUpBackground setter hands the given manager to BindTo;
 * PopUpBackground's BackgroundBackButtonHandler takes this type.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Common
{
    public class BackgroundBackButton : AbstractBackButtonClickController
    {
        [ParentDependency(typeof(PopUpBackground))]
        public IControllerManager PopUpBackground { set { BindTo(this, value); } }
    }
}
