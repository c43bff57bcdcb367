/*
 * Names task tags A, B and C, with None last.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Map
{
    public enum TaskTag
    {
        A,
        B,
        C,
        None
    }
}
