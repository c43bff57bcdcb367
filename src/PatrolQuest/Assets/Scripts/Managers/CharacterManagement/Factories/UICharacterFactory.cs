/*
 * Produces UI characters from prefabs under a UI folder and attaches a UI controller to each game
 * object. Unlike the location factory, it applies no skin here.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement.Controllers;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using UnityDI;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement.Factories {
    public class UICharacterFactory : AbstractCharacterFactory<IUICharacterController> {
        /// <summary>
        /// The UnityDI container fills this through the public setter; the getter is private.
        /// </summary>
        [Dependency]
        public TasksManager TaskManager { private get; set; }

        protected override IUICharacterController AddController(GameObject characteGameObject) {
            return characteGameObject.AddComponent<UICharacterController>();
        }

        protected override string GetCharacterPrefabsPath() {
            return "Characters/UI/{0}";
        }
    }
}
