/*
 * A button click controller whose only addition is a ParentalControlWindow setter that hands the
 * given manager, along with itself, to BindTo.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ParentalControl
{
    public class ParentalControlWindowExitButtonController : ButtonClickController
    {
        [ManagerDependency(typeof(ParentalControlWindow))]
        public IControllerManager ParentalControlWindow { set { BindTo(this, value); } }
    }
}
