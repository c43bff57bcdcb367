using UniRx;
using DRARITEC.PatrolQuest.Assets.Scripts.AnimationUtility;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using UnityDI;
using UnityEngine.UI;
using UnityEngine;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.VictoryUI
{
    /// <summary>
    /// Контроллер окна победы в минииграх.
    /// </summary>
    [WindowType(SceneTypes.Game)]
    public class MinigameVictoryWindowVarya : AbstractMinigameVictoryWindow
    {
    }
}
