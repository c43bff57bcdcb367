/*
 * Exit button of the parental-control gate. It binds itself to the controller manager passed to
 * its setter, so that manager's click handler receives its clicks.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Shop
{
    public class ParentalControlExitButtonController : ButtonClickController
    {
        [ParentDependency(typeof(ParentalControlControllerManager))]
        public IControllerManager ShopWindow
        {
            set
            {
                BindTo(this, value);
            }
        }
    }
}
