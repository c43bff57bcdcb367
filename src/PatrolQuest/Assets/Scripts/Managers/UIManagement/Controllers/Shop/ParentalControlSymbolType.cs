/*
 * Names four shapes for parental control symbols.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Shop
{
    public enum ParentalControlSymbolType
    {
        Square,
        Circle,
        Diamond,
        Triangle
    }
}
