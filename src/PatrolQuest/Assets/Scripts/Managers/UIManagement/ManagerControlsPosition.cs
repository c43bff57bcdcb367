/*
 * Names the two sibling positions, first or last, for manager controls.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement
{
    public enum ManagerControlsPosition
    {
        FirstSibling,
        LastSibling
    }
}
