/*
 * Empty marker MonoBehaviour; it declares no fields or methods of its own.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Flight
{
    using UnityEngine;

    public class FlightWinPosition : MonoBehaviour
    {
    }
}
