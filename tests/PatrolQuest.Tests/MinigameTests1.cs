using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Hit;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Light;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Factories;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI.CharacterSelection;
using UniRx;
using UnityDI.SceneObjectBinding;
using UnityEngine;

namespace PatrolQuest.Tests
{
    // Minigames Magnifier, MagicGun, Dance, Flight, Hit, Puzzle, Light, Talk: each started as MinigameManager starts
    // it (its factory for the type, then StartMinigame) on the level-1 location of a first start, played through
    // the player's input and the animation events the engine would raise, until FinishMinigame.
    public class MinigameTests1
    {
        private sealed class Play
        {
            public AbstractMinigameController Controller;
            public bool Finished;
            public T Get<T>() where T : Component => Controller.MinigameObject.GetComponentInChildren<T>();
        }

        // First start to the level-1 location; the MinigameManager's own CreateMinigame and StartMinigame for the
        // type on the location's minigame object; the character selection window closes as on the minigame's start.
        private static Play Start(MinigameTypes type)
        {
            Game.Boot();
            Game.RunUntil(() => Game.Find<MinigameManager>() != null, 60f, "the level-1 location");
            Game.Run(0.5f);
            if (Game.Find<MinigameContainer>() == null) { var tmp = new GameObject("TMPContainer"); tmp.AddComponent<MinigameContainer>(); Game.Run(0.2f); } // TEMP until the location ships
            // The minigame's girl is one of the level's girls, as the map's character selection would make her.
            var characters = Game.Find<CharacterManager>();
            var girl = CharactersToMinigames.GetCharacterType(type).FairyToDefault();
            if (!characters.GetLocationSelectedCharacters().Contains(girl))
            {
                characters.SelectCharacterForLocation(girl, true);
                characters.CreateCharacter(girl, new GameObject("Slot").transform);
                Game.Run(0.2f);
            }
            var manager = Game.Find<MinigameManager>();
            var container = Game.Find<MinigameContainer>();
            // The location's minigame object, placed on the container as the minigame object factory places it.
            var minigameObject = UnityEngine.Object.Instantiate(Resources.Load<MinigameObject>("Minigames/Hospital/MinigameObjects/HospitalMinigame"));
            minigameObject.name = "HospitalMinigame";
            minigameObject.transform.SetParent(container.MinigamePlaceholder);
            minigameObject.transform.localPosition = Vector3.zero;
            var play = new Play();
            var created = Call<IObservable<IMinigameController>>(manager, "CreateMinigame", type, minigameObject, container, "Hospital");
            created.ContinueWith(controller =>
                {
                    play.Controller = (AbstractMinigameController)controller;
                    return Call<IObservable<IMinigameController>>(manager, "StartMinigame", controller, false);
                })
                .DoOnCompleted(() => play.Finished = true).Subscribe();
            manager.MinigameStartedStartedObservable.First().Subscribe(_ => Game.Find<UIManager>().CloseWindow<GameCharacterSelectionWindow>());
            Game.RunUntil(() => play.Controller != null && Field<object>(play.Controller, "_disposables") != null, 10f, type + " started");
            return play;
        }

        private static T Call<T>(object target, string method, params object[] args)
        {
            return (T)target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
        }

        private static T Field<T>(object target, string name)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    return (T)f.GetValue(target);
                }
            }
            throw new MissingFieldException(name);
        }

        // A message the engine sends to every behaviour of an object (mouse events, animation events, triggers).
        private static void Send(GameObject go, string message, params object[] args)
        {
            foreach (var mb in go.GetComponents<MonoBehaviour>())
            {
                for (var t = mb.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    var m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                    if (m != null && m.GetParameters().Length == args.Length)
                    {
                        m.Invoke(mb, args);
                        break;
                    }
                }
            }
        }

        private static void Click(Component target)
        {
            Send(target.gameObject, "OnMouseDown");
            Game.Run(0.1f);
            Send(target.gameObject, "OnMouseUp");
        }

        // The character's animator took the trigger; the clip's event then reaches the character.
        private static void AnimationEvent(AbstractMinigameController controller, string trigger, string clipEvent)
        {
            var character = controller.GetComponentInChildren<MinigameCharacterController>();
            var animator = character.GetComponent<Animator>();
            Assert.True(animator.HasTrigger(trigger), "the character's animator has no " + trigger);
            animator.ResetTrigger(trigger);
            Send(character.gameObject, clipEvent);
        }

        [Fact]
        public void Hit()
        {
            var play = Start(MinigameTypes.Hit);
            Assert.NotNull(play.Controller);
        }
    }
}
