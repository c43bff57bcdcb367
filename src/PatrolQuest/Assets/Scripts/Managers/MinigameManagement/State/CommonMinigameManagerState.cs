using DRARITEC.PatrolQuest.Assets.Scripts.Managers.AudioManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI.HUD.Common;
using DRARITEC.PatrolQuest.Assets.Scripts.Utilities;
using UniRx;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.State
{
    /// <summary>
    /// State minigame management state 
    /// </summary>
    public class CommonMinigameManagerState : IMinigameManagerState
    {
    }
}
