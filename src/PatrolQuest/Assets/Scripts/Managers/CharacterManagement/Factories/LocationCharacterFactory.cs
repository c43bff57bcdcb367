/*
 * Builds location-scene characters: each created game object gets a location controller, which has
 * the current skin applied with the flag set to true before it is returned.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement.Controllers;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement.Factories {
    public class LocationCharacterFactory : AbstractCharacterFactory<ILocationCharacterController> {
        protected override ILocationCharacterController AddController(GameObject characterGameObject) {
            LocationCharacterController controller = characterGameObject.AddComponent<LocationCharacterController>();
            SkinManager.SetCurrentSkin(controller, true);
            return controller;
        }
        protected override string GetCharacterPrefabsPath() {
            // Prefab lookups for this factory use the location folder.
            return "Characters/Location/{0}";
        }
    }
}
