using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers;
using DRARITEC.PatrolQuest.Assets.Scripts.Utilities;
using UniRx;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.State
{
    /// <summary>
    /// Boss minigame management state 
    /// </summary>
    public class BossMinigameManagerState : IMinigameManagerState
    {
    }
}
