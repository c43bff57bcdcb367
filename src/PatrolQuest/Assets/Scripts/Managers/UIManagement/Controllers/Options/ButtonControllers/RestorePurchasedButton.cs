/*
 * Options button routed to the restore-purchases handler; it deactivates its own GameObject in
 * Start, so it stays hidden.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Options.ButtonControllers
{
    public class RestorePurchasedButton : AbstractOptionsButton<RestorePurchasedButton>
    {
        private void Start()
        {
            gameObject.SetActive(false);
        }
    }
}
