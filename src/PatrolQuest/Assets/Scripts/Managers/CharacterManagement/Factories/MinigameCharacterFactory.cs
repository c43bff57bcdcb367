/*
 * Creates minigame characters on request by chaining the base class's game-object creation through
 * SelectMany. Once the object arrives, a controller of the requested type is attached, skinned
 * with the flag set to false, and emitted as a single value.
 */
using System;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement.Controllers;
using UniRx;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement.Factories {
    public class MinigameCharacterFactory : AbstractCharacterFactory, IMinigameCharacterFactory {
        public IObservable<TController> CreateCharacter<TController>(string characterID) where TController : Component, IMinigameCharacterController {
            return CreateCharacterGameObject(characterID).SelectMany(characterGameObject => {
                TController controller = characterGameObject.AddComponent<TController>();
                // If AddComponent yields null, the stream fails with an exception whose message is
                // empty instead of emitting a null controller.
                if (controller == null) {
                    return Observable.Throw<TController>(new Exception(string.Empty));
                }
                SkinManager.SetCurrentSkin(controller, false);
                return Observable.Return(controller);
            });
        }
        protected override string GetCharacterPrefabsPath() {
            return "Characters/Minigame/{0}";
        }
    }
}
