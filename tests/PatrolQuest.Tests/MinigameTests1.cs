using System.Linq;
using System.Reflection;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.LocationManagement.Controllers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Dance;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Flight;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Hit;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Light;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.MagicGun;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Magnifier;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Puzzle;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Talk;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI.CharacterSelection;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;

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
        private static Play Start(MinigameTypes type, string objectName = "HospitalMinigame")
        {
            Game.Boot();
            Game.RunUntil(() => Game.Find<MinigameContainer>() != null && Game.Find<MinigameManager>() != null, 60f, "the level-1 location");
            Game.Run(0.5f);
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
            var minigameObject = UnityEngine.Object.Instantiate(Resources.Load<MinigameObject>("Minigames/Hospital/MinigameObjects/" + objectName));
            minigameObject.name = objectName;
            minigameObject.transform.SetParent(container.MinigamePlaceholder);
            minigameObject.transform.localPosition = Vector3.zero;
            // The level has scrolled the container to where the minigame's camera shift frames it, as the minigame cycle does.
            var ground = container.GetComponentInParent<ScrollingScript>().transform;
            ground.position -= new Vector3(container.MinigamePlaceholder.position.x - Camera.main.transform.position.x - minigameObject.CameraOffset, 0f, 0f);
            var play = new Play();
            var created = Call<IObservable<IMinigameController>>(manager, "CreateMinigame", type, minigameObject, container, "Hospital");
            created.ContinueWith(controller =>
                {
                    play.Controller = (AbstractMinigameController)controller;
                    return Call<IObservable<IMinigameController>>(manager, "StartMinigame", controller, false);
                })
                .DoOnCompleted(() => play.Finished = true).Subscribe();
            manager.MinigameStartedStartedObservable.First().Subscribe(_ => Game.Find<UIManager>().CloseWindow<GameCharacterSelectionWindow>());
            Game.RunUntil(() => play.Controller != null && Game.Field<object>(play.Controller, "_disposables") != null, 10f, type + " started");
            return play;
        }

        private static T Call<T>(object target, string method, params object[] args)
        {
            return (T)target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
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

        // The engine's trigger message when a moved object's collider reaches an enabled trigger collider (within reach of
        // its centre: half a unit for a puzzle piece, a body's size for a girl).
        private static void Touch(GameObject moved, Collider trigger, float reach = 0.5f)
        {
            Assert.True(trigger.enabled && Vector3.Distance(moved.transform.position, trigger.transform.position) < reach, moved.name + " is not on " + trigger.name);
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

        // Runs frames while the minigame's animators play: a trigger starts its state (a clip of the animator's
        // controller, whose events then fire as it plays) or a clip whose event calls the named method on the object.
        private static void RunClips(Play play, float seconds, params (string Trigger, string Event)[] clips)
        {
            Engine.RunUntil(() =>
            {
                foreach (var animator in play.Controller.MinigameObject.GetComponentsInChildren<Animator>())
                {
                    foreach (var clip in clips.Where(c => animator.HasTrigger(c.Trigger)))
                    {
                        animator.ResetTrigger(clip.Trigger);
                        if (animator.runtimeAnimatorController != null && animator.runtimeAnimatorController.animationClips.Any(c => c.name == clip.Event))
                        {
                            animator.Play(clip.Event, 0, 0f);
                        }
                        else
                        {
                            Send(animator.gameObject, clip.Event);
                        }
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
            var body = Game.Field<Transform>(play.Controller, "charaster").position;
            var target = play.Get<MagicGunTargetObjectTrigger>().transform.position;
            for (var shot = 0; shot < 3; shot++)
            {
                Assert.False(play.Finished);
                Swipe(body, target);
                RunClips(play, 1f, ("Animation Event", "MagicGunEvent"));
            }
            RunClips(play, 3f);
            Assert.True(play.Finished);
        }

        [Fact]
        public void Dance()
        {
            var play = Start(MinigameTypes.Dance);
            for (var note = 0; note < 4; note++)
            {
                Assert.False(play.Finished);
                var button = Game.Field<DanceObjectButton>(play.Controller, "_currentDanceButton").GetComponentInChildren<DanceObjectButtonColliderProxy>();
                button.OnPointerDown(new PointerEventData { position = Camera.main.WorldToScreenPoint(button.transform.position) });
                Game.Run(0.5f);
            }
            RunClips(play, 3f);
            Assert.True(play.Finished);
        }

        [Fact]
        public void Magnifier()
        {
            var play = Start(MinigameTypes.Magnifier, "HospitalLampMinigame");
            var lens = Game.Find<MagnifierManipulator>();
            var hidden = Camera.main.WorldToScreenPoint(play.Controller.transform.Find("Hidden").position);
            // The player drags the lens toward the hidden object, watching where it goes, then holds it there.
            for (var i = 0; i < 60; i++)
            {
                lens.OnDrag(new PointerEventData { delta = (Vector2)(hidden - lens.ScreenPosition) * 0.1f });
                Engine.Step();
            }
            Assert.False(play.Finished);
            RunClips(play, 5f, ("activate", "TeleportItem_FX"));
            Assert.True(play.Finished);
        }

        // The player rubs a small circle inside the symbol (or a path from outside across its outline).
        private static void Rub(LightSymbol symbol, Vector2 start, int steps)
        {
            symbol.OnBeginDrag(new PointerEventData { position = start });
            for (var i = 1; i <= steps; i++)
            {
                symbol.OnDrag(new PointerEventData { position = start + new Vector2(Mathf.Cos(i), Mathf.Sin(i)) * 30f });
                Engine.Step();
            }
            symbol.OnEndDrag(new PointerEventData { position = start });
        }

        [Fact]
        public void Light()
        {
            var play = Start(MinigameTypes.Light, "HospitalLampMinigame");
            var symbol = Game.Field<LightSymbol>(play.Controller, "_currentSymbol");
            Rub(symbol, symbol.transform.position, 160);
            RunClips(play, 6f, ("Animation Event", "Magic_02"), ("destroy", "fog_destroy"));
            Assert.True(play.Finished);
        }

        // The player draws a line with the pointer through world points and lifts it at the last.
        private static void DrawLine(params Vector3[] points)
        {
            for (var p = 1; p < points.Length; p++)
            {
                for (var i = 0; i <= 10; i++)
                {
                    Input.SetMouse(Camera.main.WorldToScreenPoint(Vector3.Lerp(points[p - 1], points[p], i / 10f)), true);
                    Engine.Step();
                }
            }
            Input.SetMouse(Camera.main.WorldToScreenPoint(points[points.Length - 1]), false);
            Engine.Step();
        }

        [Fact]
        public void Flight()
        {
            var play = Start(MinigameTypes.Flight);
            var girl = play.Controller.GetComponentInChildren<FlightMinigameManipulator>().transform;
            var target = play.Controller.transform.Find("Target");
            DrawLine(girl.position, target.position);
            Game.Run(1f);
            Touch(girl.gameObject, target.GetComponent<Collider>(), 1.5f);
            RunClips(play, 6f, ("activate", "TeleportItem_FX"));
            Assert.True(play.Finished);
        }

        // Rules the wins rest on: inputs that are not the right ones do not bring the win.

        [Fact]
        public void Talk_WrongRepliesDoNotCount()
        {
            var play = Start(MinigameTypes.Talk);
            for (var round = 0; round < 4; round++)
            {
                RunClips(play, 1f, TalkClips);
                Click(Bubble(play, false));
                RunClips(play, 1.5f, TalkClips);
            }
            Assert.False(play.Finished);
            Assert.Equal(3, Game.Field<int>(play.Controller, "_arguments"));
        }

        [Fact]
        public void Hit_TapsDuringTheCooldownAreDropped()
        {
            var play = Start(MinigameTypes.Hit);
            var target = play.Controller.GetComponentsInChildren<ColliderProxy>()[0];
            var character = play.Controller.GetComponentInChildren<HitMinigameVaryaAnimationEvent>().GetComponent<Animator>();
            for (var i = 0; i < 6; i++)
            {
                Click(target);
            }
            Assert.Equal(1, character.Triggers.Count(t => t == "Animation Event"));
            RunClips(play, 3f, ("Animation Event", "OnHitEvent"));
            Assert.False(play.Finished);
        }

        [Fact]
        public void MagicGun_ReleasesAwayFromTheTargetDoNotShoot()
        {
            var play = Start(MinigameTypes.MagicGun);
            var body = Game.Field<Transform>(play.Controller, "charaster").position;
            for (var shot = 0; shot < 4; shot++)
            {
                Swipe(body, body);
                RunClips(play, 1f, ("Animation Event", "MagicGunEvent"));
            }
            Assert.False(play.Finished);
            Assert.Equal(3, Game.Field<int>(play.Controller, "_currentHp"));
        }

        [Fact]
        public void Puzzle_OnlyTheHoleTakesAPiece()
        {
            var play = Start(MinigameTypes.Puzzle);
            var pieces = play.Controller.GetComponentsInChildren<PuzzleDragElement>();
            MouseDrag(pieces[0].gameObject, pieces[1].transform.position);
            Touch(pieces[0].gameObject, pieces[1].GetComponent<Collider>());
            Send(pieces[0].gameObject, "OnMouseUp");
            RunClips(play, 3f);
            Assert.False(pieces[0].IsResolved);
            Assert.False(play.Finished);
        }

        [Fact]
        public void Magnifier_TheLensAwayFromTheObjectFindsNothing()
        {
            var play = Start(MinigameTypes.Magnifier, "HospitalLampMinigame");
            var lens = Game.Find<MagnifierManipulator>();
            for (var i = 0; i < 60; i++)
            {
                lens.OnDrag(new PointerEventData { delta = new Vector2(-5f, -5f) });
                Engine.Step();
            }
            RunClips(play, 3f, ("activate", "TeleportItem_FX"));
            Assert.False(play.Finished);
        }

        [Fact]
        public void Light_AStrokeLeavingTheSymbolStopsFilling()
        {
            var play = Start(MinigameTypes.Light, "HospitalLampMinigame");
            var symbol = Game.Field<LightSymbol>(play.Controller, "_currentSymbol");
            var center = (Vector2)symbol.transform.position;
            symbol.OnBeginDrag(new PointerEventData { position = center });
            for (var i = 1; i <= 200; i++)
            {
                symbol.OnDrag(new PointerEventData { position = center + new Vector2(400f, 0f) + new Vector2(Mathf.Cos(i), Mathf.Sin(i)) * 30f });
                Engine.Step();
            }
            symbol.OnEndDrag(new PointerEventData { position = center });
            RunClips(play, 3f, ("Animation Event", "Magic_02"), ("destroy", "fog_destroy"));
            Assert.False(play.Finished);
        }

        [Fact]
        public void Dance_MissedNotesDoNotCount()
        {
            var play = Start(MinigameTypes.Dance);
            var first = Game.Field<DanceObjectButton>(play.Controller, "_currentDanceButton");
            RunClips(play, 15f);
            Assert.NotEqual(first, Game.Field<DanceObjectButton>(play.Controller, "_currentDanceButton"));
            Assert.Equal(4, Game.Field<int>(play.Controller, "_danceHitPoint"));
            Assert.False(play.Finished);
        }

        [Fact]
        public void Flight_ALineNotEndingOnTheTargetDoesNotFly()
        {
            var play = Start(MinigameTypes.Flight);
            var girl = play.Controller.GetComponentInChildren<FlightMinigameManipulator>().transform;
            var start = girl.position;
            DrawLine(start, start + new Vector3(2f, 2f, 0f));
            RunClips(play, 2f, ("activate", "TeleportItem_FX"));
            Assert.Equal(start, girl.position);
            Assert.False(play.Finished);
        }

        [Fact]
        public void Flight_TheObstacleSendsTheGirlBack()
        {
            var play = Start(MinigameTypes.Flight);
            var girl = play.Controller.GetComponentInChildren<FlightMinigameManipulator>().transform;
            var start = girl.position;
            var obstacle = play.Get<FlightObstacleCollider>().Collider;
            DrawLine(start, obstacle.transform.position, play.Controller.transform.Find("Target").position);
            Game.RunUntil(() => Vector3.Distance(girl.position, obstacle.transform.position) < 1.5f, 2f, "the girl at the obstacle");
            Touch(girl.gameObject, obstacle, 1.5f);
            RunClips(play, 3f, ("activate", "TeleportItem_FX"));
            Assert.Equal(start, girl.position);
            Assert.False(play.Finished);
        }
    }
}
