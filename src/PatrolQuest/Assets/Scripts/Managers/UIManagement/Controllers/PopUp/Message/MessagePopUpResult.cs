/*
 * Lists the three answers a message pop-up can give: Yes, No and Cancel.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Message
{
    public enum MessagePopUpResult
    {
        Yes,
        No,
        Cancel
    }
}
