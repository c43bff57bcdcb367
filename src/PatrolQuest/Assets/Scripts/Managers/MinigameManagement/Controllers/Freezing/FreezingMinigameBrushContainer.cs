/*
 * Empty MonoBehaviour that declares no fields or methods of its own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Freezing
{
    public class FreezingMinigameBrushContainer : MonoBehaviour
    {

    }
}
