/*
 * Marker component under a RankButtonController; the parent dependency binds it to that
 * controller, and RegisterHandler ignores handlers, so items serve only as icons.
 */
using System;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Map
{
    public class RankButtonItem : BindableComponent, IController
    {
        [ParentDependency(typeof(RankButtonController))]
        public IControllerManager RankItemsController { set { BindTo(this, value); } }

        public void RegisterHandler<TController>(Action<TController> handler, TController controller)
            where TController : IController
        {
        }
    }
}
