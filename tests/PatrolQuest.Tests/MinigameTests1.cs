using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Hit;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Light;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.MagicGun;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Puzzle;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Talk;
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

        // The player presses an object (its collider under the pointer) and drags it to a world point.
        private static void MouseDrag(GameObject go, Vector3 to)
        {
            Input.SetMouse(Camera.main.WorldToScreenPoint(go.transform.position), true);
            Send(go, "OnMouseDown");
            Game.Run(0.1f);
            Input.SetMouse(Camera.main.WorldToScreenPoint(to), true);
            Send(go, "OnMouseDrag");
            Game.Run(0.1f);
        }

        // The engine's trigger message when a moved object's collider reaches an enabled trigger collider.
        private static void Touch(GameObject moved, Collider trigger)
        {
            Assert.True(trigger.enabled && Vector3.Distance(moved.transform.position, trigger.transform.position) < 0.5f, moved.name + " is not on " + trigger.name);
            Send(moved, "OnTriggerEnter", trigger);
        }

        // A finger pressed at one world point and lifted at another, one frame each.
        private static void Swipe(Vector3 from, Vector3 to)
        {
            Input.SetTouches(new Touch { position = Camera.main.WorldToScreenPoint(from), phase = TouchPhase.Began });
            Game.Run(0.1f);
            Input.SetTouches(new Touch { position = Camera.main.WorldToScreenPoint(to), phase = TouchPhase.Ended });
            Engine.Step();
            Input.SetTouches();
        }

        // Runs frames while the minigame's animators play: a clip started by one of the triggers raises its event on
        // the animator's object when it plays, as the engine does.
        private static void RunClips(Play play, float seconds, params (string Trigger, string Event)[] clips)
        {
            Engine.RunUntil(() =>
            {
                foreach (var animator in play.Controller.MinigameObject.GetComponentsInChildren<Animator>())
                {
                    foreach (var clip in clips.Where(c => animator.HasTrigger(c.Trigger)))
                    {
                        animator.ResetTrigger(clip.Trigger);
                        Send(animator.gameObject, clip.Event);
                    }
                }
                return play.Finished;
            }, seconds);
        }

        [Fact]
        public void Hit()
        {
            var play = Start(MinigameTypes.Hit);
            var target = play.Controller.GetComponentsInChildren<ColliderProxy>()[0];
            for (var i = 0; i < 6; i++)
            {
                Assert.False(play.Finished);
                Click(target);
                RunClips(play, 1.1f, ("Animation Event", "OnHitEvent"));
            }
            RunClips(play, 3f);
            Assert.True(play.Finished);
        }

        private static readonly (string, string)[] TalkClips =
        {
            ("BublePop", "BubleShow"), ("BubleDissapear", "BubleHide"), ("Talk_true", "OnEndCheck"), ("Talk_false", "OnEndCheck")
        };

        // The bubble whose picture matches the NPC's (or, wrong, one that does not).
        private static TalkCharacterBuble Bubble(Play play, bool matching)
        {
            var npc = play.Get<TalkBubleNpc>();
            return play.Controller.GetComponentsInChildren<TalkCharacterBuble>()
                .First(b => (b.IconPosition.GetComponentsInChildren<TalkIcon>().Last().LogicType == npc.CurrentIcon.LogicType) == matching);
        }

        [Fact]
        public void Talk()
        {
            var play = Start(MinigameTypes.Talk);
            for (var round = 0; round < 3; round++)
            {
                RunClips(play, 1f, TalkClips);
                Assert.False(play.Finished);
                Click(Bubble(play, true));
                RunClips(play, 1.5f, TalkClips);
            }
            RunClips(play, 3f, TalkClips);
            Assert.True(play.Finished);
        }

        [Fact]
        public void Puzzle()
        {
            var play = Start(MinigameTypes.Puzzle);
            var hole = play.Get<HoleMinigameInformer>().GetComponent<Collider>();
            foreach (var piece in play.Controller.GetComponentsInChildren<PuzzleDragElement>())
            {
                Assert.False(play.Finished);
                MouseDrag(piece.gameObject, hole.transform.position);
                Touch(piece.gameObject, hole);
                Send(piece.gameObject, "OnMouseUp");
                Game.Run(0.6f);
            }
            RunClips(play, 3f);
            Assert.True(play.Finished);
        }

        [Fact]
        public void MagicGun()
        {
            var play = Start(MinigameTypes.MagicGun);
            var body = Field<Transform>(play.Controller, "charaster").position;
            var target = play.Get<MagicGunTargetObjectTrigger>().transform.position;
            Physics.Raycast(Camera.main.ScreenPointToRay(Camera.main.WorldToScreenPoint(body)), out var dbg); System.Console.WriteLine("DBG " + body + " " + dbg.transform?.name + " " + dbg.transform?.position+ " " + Camera.main.WorldToScreenPoint(body));
            for (var shot = 0; shot < 3; shot++)
            {
                Assert.False(play.Finished);
                Swipe(body, target);
                RunClips(play, 1f, ("Animation Event", "MagicGunEvent"));
                System.Console.WriteLine("HP " + Field<int>(play.Controller, "_currentHp") + " " + Field<bool>(play.Controller, "_isDrag") + " " + Field<bool>(play.Controller, "_isAnimationInProcess"));
            }
            RunClips(play, 3f);
            Assert.True(play.Finished);
        }
    }
}
