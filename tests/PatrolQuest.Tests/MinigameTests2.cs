using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.LocationManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Lever;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Light;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Map;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using UniRx;
using UnityDI.SceneObjectBinding;
using UnityEngine;

namespace PatrolQuest.Tests
{
    public class MinigameTests2
    {
        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        private sealed class Run<T> where T : AbstractMinigameController
        {
            public T Controller;
            public bool Finished;
            public MinigameObject Object;
        }

        // A test run with the minigame's girl on the Hospital track (TasksManager.StartTestTask, as the developer console
        // starts one), then the MinigameManager's own steps: the object on the location's container, the in-game girl
        // choice, the factory of that type, StartMinigame; runs until the minigame is prepared.
        private static Run<T> Start<T>(MinigameTypes type, string objectName = "HospitalMinigame") where T : AbstractMinigameController
        {
            Game.Boot();
            new PersistentData().IsFirstStart = false;
            Game.RunUntil(() => Game.Find<MapWindow>() != null, 30f, "the map");
            var girl = CharactersToMinigames.GetCharacterType(type);
            ExtendedSceneObject.Builder.Resolve<TasksManager>().StartTestTask(girl.FairyToDefault(), LocationTypes.Hospital, girl.IsFairyTypeCharacter());
            Game.RunUntil(() => Game.Find<MinigameManager>() != null, 30f, "the level");
            Game.Run(1f);
            var manager = Game.Find<MinigameManager>();
            var container = Game.Find<MinigameContainer>() ?? new GameObject("TEMP").AddComponent<MinigameContainer>();
            var prefab = Resources.Load<MinigameObject>("Minigames/Hospital/MinigameObjects/" + objectName);
            var run = new Run<T> { Object = UnityEngine.Object.Instantiate(prefab) };
            run.Object.name = prefab.name;
            run.Object.transform.SetParent(container.MinigamePlaceholder);
            run.Object.transform.localPosition = Vector3.zero;
            run.Object.ConfigureAspectPositions();
            var pair = System.Activator.CreateInstance(typeof(MinigameManager).GetNestedType("MinigameObjectPair`1", BindingFlags.NonPublic)
                .MakeGenericType(typeof(MinigameObject)), container, run.Object);
            var select = (System.IObservable<IMinigameController>)typeof(MinigameManager).GetMethod("SelectMinigame", Private)
                .MakeGenericMethod(typeof(MinigameObject)).Invoke(manager, new object[] { pair, new List<MinigameTypes> { type }, -1f });
            var start = typeof(MinigameManager).GetMethod("StartMinigame", Private);
            select.ContinueWith(c => (System.IObservable<IMinigameController>)start.Invoke(manager, new object[] { c, false }))
                .DoOnCompleted(() => run.Finished = true).Subscribe(c => run.Controller = (T)c);
            Game.RunUntil(() => run.Controller != null, 30f, "the minigame prepared");
            return run;
        }

        // Delivers a message as the engine does (a click on a collider, a physics contact, an animation event).
        private static void Send(Component target, string message, params object[] args)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (method != null)
                {
                    method.Invoke(target, args);
                    return;
                }
            }
            throw new System.MissingMethodException(target.GetType().Name, message);
        }

        private static void Click(Component target)
        {
            Send(target, "OnMouseDown");
            Send(target, "OnMouseUp");
        }

        private static T Find<T>(Component root) where T : Component => root.GetComponentInChildren<T>(true);

        // Lever: three taps on the target, each shot leaving at the slingshot's animation event; the target's "Lever"
        // animation then ends in its finish event.
        [Fact]
        public void LeverWinsAfterThreeHits()
        {
            var run = Start<LeverMinigameController>(MinigameTypes.Lever);
            var target = Find<ColliderProxy>(run.Controller);
            var slingshot = Game.Find<AlyonkaSligshotController>();
            var targetAnimator = Find<MinigameLeverObjectAnimator>(run.Controller);
            for (var i = 0; i < 3; i++)
            {
                Click(target);
                slingshot.OnShotAnimationEvent();
                Game.Run(1.2f);
            }
            Assert.Contains("Lever", Find<Animator>(targetAnimator).Triggers);
            targetAnimator.SetFinish();
            Game.RunUntil(() => run.Finished, 5f, "the lever minigame to finish");
        }
    }
}
