/*
 * Names shop window kinds for two characters, or All.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Shop
{
    public enum ShopWindowType
    {
        Snejka,
        Varya,
        All,
    }
}
