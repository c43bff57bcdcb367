using System.Collections.Generic;
using System.Linq;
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
using UnityEngine;
using UnityEngine.EventSystems;

namespace PatrolQuest.Tests
{
    // Minigames Hit, Talk, Puzzle, MagicGun, Dance, Magnifier, Light, Flight: each reached as a player reaches it (the
    // developer console's test run with its girl, the walk to a minigame object, the girl choice; Game.PlayTo) and played
    // through taps, drags and swipes; the animators play their controllers, the physics sends the contacts.
    public class MinigameTests1
    {
        private bool _finished;

        private AbstractMinigameController Start(MinigameTypes type, int seed) => Game.PlayTo(type, seed, () => _finished = true);

        private void RunUntilFinished(float seconds = 6f) => Game.RunUntil(() => _finished, seconds, "the minigame's finish");

        [Fact]
        public void Hit()
        {
            var hit = Start(MinigameTypes.Hit, 4);
            var target = hit.GetComponentsInChildren<ColliderProxy>()[0].transform.position;
            for (var i = 0; i < 6; i++)
            {
                Assert.False(_finished);
                Game.TapAt(target);
                Game.Run(1.1f);
            }
            RunUntilFinished();
        }

        // The icons shown in the girl's bubbles, and the bubble whose icon matches the NPC's (or, wrong, one that does not).
        private static List<TalkIcon> Icons(Component talk) =>
            talk.GetComponentsInChildren<TalkCharacterBuble>().SelectMany(b => b.IconPosition.GetComponentsInChildren<TalkIcon>()).ToList();

        private static Vector3 Bubble(Component talk, bool matching)
        {
            var npc = talk.GetComponentInChildren<TalkBubleNpc>();
            return talk.GetComponentsInChildren<TalkCharacterBuble>()
                .First(b => (b.IconPosition.GetComponentsInChildren<TalkIcon>().Last().LogicType == npc.CurrentIcon.LogicType) == matching).transform.position;
        }

        // Rounds of the talk: the bubbles pop up, the player taps one, they go.
        private static void TalkRounds(Component talk, int rounds, bool matching)
        {
            for (var round = 0; round < rounds; round++)
            {
                Game.RunUntil(() => Icons(talk).Count == 3, 3f, "the girl's bubbles");
                Game.TapAt(Bubble(talk, matching));
                Game.RunUntil(() => Icons(talk).Count == 0, 3f, "the bubbles gone");
            }
        }

        [Fact]
        public void Talk()
        {
            var talk = Start(MinigameTypes.Talk, 3);
            TalkRounds(talk, 3, true);
            RunUntilFinished();
        }

        [Fact]
        public void Puzzle()
        {
            var puzzle = Start(MinigameTypes.Puzzle, 3);
            var hole = puzzle.MinigameObject.GetComponentInChildren<HoleMinigameInformer>().transform.position;
            foreach (var piece in puzzle.GetComponentsInChildren<PuzzleDragElement>())
            {
                Assert.False(_finished);
                Game.DragAt(piece.transform.position, hole);
                Assert.True(piece.IsResolved);
                Game.Run(0.6f);
            }
            RunUntilFinished();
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

        [Fact]
        public void MagicGun()
        {
            var gun = Start(MinigameTypes.MagicGun, 34);
            var body = gun.transform.Find("Body").position;
            var target = gun.GetComponentInChildren<MagicGunTargetObjectTrigger>().transform.position;
            for (var shot = 0; shot < 3; shot++)
            {
                Assert.False(_finished);
                Swipe(body, target);
                Game.Run(1.5f);
            }
            RunUntilFinished();
        }

        [Fact]
        public void Dance()
        {
            var dance = Start(MinigameTypes.Dance, 3);
            for (var note = 0; note < 4; note++)
            {
                Assert.False(_finished);
                var button = Game.Field<DanceObjectButton>(dance, "_currentDanceButton").GetComponentInChildren<DanceObjectButtonColliderProxy>();
                button.OnPointerDown(new PointerEventData { position = Camera.main.WorldToScreenPoint(button.transform.position) });
                Game.Run(0.5f);
            }
            RunUntilFinished();
        }

        // The player drags the lens toward a screen point, watching where it goes, then holds it there.
        private static void DragLens(MagnifierManipulator lens, Vector3 screen)
        {
            for (var i = 0; i < 60; i++)
            {
                lens.OnDrag(new PointerEventData { delta = (Vector2)(screen - lens.ScreenPosition) * 0.1f });
                Engine.Step();
            }
        }

        [Fact]
        public void Magnifier()
        {
            var magnifier = Start(MinigameTypes.Magnifier, 1);
            DragLens(Game.Find<MagnifierManipulator>(), Camera.main.WorldToScreenPoint(magnifier.transform.Find("Hidden").position));
            RunUntilFinished(8f);
        }

        // The player rubs a small circle inside the symbol (or away from it).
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
            var light = Start(MinigameTypes.Light, 2);
            var symbol = Game.Field<LightSymbol>(light, "_currentSymbol");
            Rub(symbol, symbol.transform.position, 160);
            RunUntilFinished(8f);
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
            var flight = Start(MinigameTypes.Flight, 0);
            var girl = flight.GetComponentInChildren<FlightMinigameManipulator>().transform;
            DrawLine(girl.position, flight.transform.Find("Target").position);
            RunUntilFinished(10f);
        }

        // Rules the wins rest on: inputs that are not the right ones do not bring the win.

        [Fact]
        public void Talk_WrongRepliesDoNotCount()
        {
            var talk = Start(MinigameTypes.Talk, 3);
            TalkRounds(talk, 4, false);
            Assert.False(_finished);
            Assert.Equal(3, Game.Field<int>(talk, "_arguments"));
        }

        [Fact]
        public void Hit_TapsDuringTheCooldownAreDropped()
        {
            var hit = Start(MinigameTypes.Hit, 4);
            var target = hit.GetComponentsInChildren<ColliderProxy>()[0].transform.position;
            var girl = hit.GetComponentInChildren<HitMinigameVaryaAnimationEvent>().GetComponent<Animator>();
            for (var i = 0; i < 6; i++)
            {
                Game.TapAt(target);
            }
            Assert.Equal(1, girl.Triggers.Count(t => t == "Animation Event"));
            Game.Run(3f);
            Assert.False(_finished);
        }

        [Fact]
        public void MagicGun_ReleasesAwayFromTheTargetDoNotShoot()
        {
            var gun = Start(MinigameTypes.MagicGun, 34);
            var body = gun.transform.Find("Body").position;
            for (var shot = 0; shot < 4; shot++)
            {
                Swipe(body, body);
                Game.Run(1.5f);
            }
            Assert.False(_finished);
            Assert.Equal(3, Game.Field<int>(gun, "_currentHp"));
        }

        [Fact]
        public void Puzzle_OnlyTheHoleTakesAPiece()
        {
            var puzzle = Start(MinigameTypes.Puzzle, 3);
            var pieces = puzzle.GetComponentsInChildren<PuzzleDragElement>();
            Game.DragAt(pieces[0].transform.position, pieces[1].transform.position);
            Game.Run(3f);
            Assert.False(pieces[0].IsResolved);
            Assert.False(_finished);
        }

        [Fact]
        public void Magnifier_TheLensAwayFromTheObjectFindsNothing()
        {
            Start(MinigameTypes.Magnifier, 1);
            DragLens(Game.Find<MagnifierManipulator>(), new Vector3(100f, 100f, 0f));
            Game.Run(3f);
            Assert.False(_finished);
        }

        [Fact]
        public void Light_AStrokeLeavingTheSymbolStopsFilling()
        {
            var light = Start(MinigameTypes.Light, 2);
            var symbol = Game.Field<LightSymbol>(light, "_currentSymbol");
            Rub(symbol, (Vector2)symbol.transform.position + new Vector2(400f, 0f), 200);
            Game.Run(3f);
            Assert.False(_finished);
        }

        [Fact]
        public void Dance_MissedNotesDoNotCount()
        {
            var dance = Start(MinigameTypes.Dance, 3);
            var first = Game.Field<DanceObjectButton>(dance, "_currentDanceButton");
            Game.Run(15f);
            Assert.NotEqual(first, Game.Field<DanceObjectButton>(dance, "_currentDanceButton"));
            Assert.Equal(4, Game.Field<int>(dance, "_danceHitPoint"));
            Assert.False(_finished);
        }

        [Fact]
        public void Flight_ALineNotEndingOnTheTargetDoesNotFly()
        {
            var flight = Start(MinigameTypes.Flight, 0);
            var girl = flight.GetComponentInChildren<FlightMinigameManipulator>().transform;
            var start = girl.position;
            DrawLine(start, start + new Vector3(2f, 2f, 0f));
            Game.Run(2f);
            Assert.Equal(start, girl.position);
            Assert.False(_finished);
        }

        [Fact]
        public void Flight_TheObstacleSendsTheGirlBack()
        {
            var flight = Start(MinigameTypes.Flight, 0);
            var girl = flight.GetComponentInChildren<FlightMinigameManipulator>().transform;
            var start = girl.position;
            DrawLine(start, flight.GetComponentInChildren<FlightObstacleCollider>().transform.position, flight.transform.Find("Target").position);
            Game.Run(5f);
            Assert.Equal(start, girl.position);
            Assert.False(_finished);
        }
    }
}
