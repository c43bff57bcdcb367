/*
 * Holds an animator controller asset assigned in the inspector and exposes it read-only through
 * VictoryWindowController; the class has no behaviour of its own.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.VictoryUI
{
    /// <summary>
    /// Контроллер аниматора окна победы для разных персонажей.
    /// </summary>
    public class VictoryWindowCharacterController : MonoBehaviour
    {
        [SerializeField] private RuntimeAnimatorController victoryWindowController;

        public RuntimeAnimatorController VictoryWindowController
        {
            get { return victoryWindowController; }
        }
    }
}
