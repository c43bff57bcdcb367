using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.AudioManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement.Controllers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.LocationManagement.Controllers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI.HUD.Common;
using UnityEngine;
using UnityEngine.UI;

namespace PatrolQuest.Tests
{
    // The run of a level and what surrounds its minigames, from a first start (level 1, Hospital).
    public class LevelTests
    {
        // A first start runs the logo and intro, then loads the level-1 location with its girls and HUD.
        private static GameHUD BootToLevel()
        {
            Game.Boot();
            Game.RunUntil(() => Game.Find<LocationController>() != null && Game.Find<LocationCharacterController>() != null
                && Game.Find<GameHUD>() != null, 60f, "the level-1 location");
            Game.Run(0.5f);
            return Game.Find<GameHUD>();
        }

        private static void Click<T>(Component window) where T : Component
        {
            window.GetComponentInChildren<T>(true).GetComponent<Button>().onClick.Invoke();
        }

        private static ScrollingScript Ground => Game.Find<LocationController>().GetComponentsInChildren<ScrollingScript>().Single(s => s.name == "Ground");

        // The sounds the AudioManager has started.
        private static List<string> Played => (List<string>)typeof(AudioManager).GetField("_currentPlaySounds", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Game.Find<AudioManager>());

        // What the physics engine sends when the girls' slot holder enters a trigger.
        private static void Enter(Component trigger)
        {
            var slots = Game.Find<CharacterSlots>().GetComponent<Collider>();
            foreach (var mb in trigger.GetComponents<MonoBehaviour>())
            {
                mb.GetType().GetMethod("OnTriggerEnter", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.Invoke(mb, new object[] { slots });
            }
        }

        [Fact]
        public void TappingMoveScrollsTheGroundAndTheNarratorHurriesUpWhenTapsStop()
        {
            var hud = BootToLevel();
            Assert.Contains(CharacterTypes.Alyonka, Game.Find<CharacterManager>().GetLocationSelectedCharacters());
            Assert.False(hud.GetComponentInChildren<QuitButtonController>(true).gameObject.activeSelf);
            for (var i = 0; i < 40 && Ground.MovementDistance <= 50f; i++)
            {
                Click<MoveButtonController>(hud);
                Game.Run(0.3f);
            }
            Assert.True(Ground.MovementDistance > 50f, "the ground scrolled " + Ground.MovementDistance);
            Game.Run(1.5f);
            Assert.Contains("Narrator_HurryUp", Played);
        }
    }
}
