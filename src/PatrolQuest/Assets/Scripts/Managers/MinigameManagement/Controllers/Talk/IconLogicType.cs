/*
 * Lists the icon kinds in the Talk namespace, from Egg to Weather.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Talk
{
    public enum IconLogicType
    {
        Egg,
        Ball,
        Key,
        Bottle,
        Window,
        Mushroom,
        Weather,
    }
}
