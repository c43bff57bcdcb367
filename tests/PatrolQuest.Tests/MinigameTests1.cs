/*
 * Plays each minigame along its winning input path from the shared Wins helpers, and checks that
 * wrong or badly timed inputs leave it unfinished. Each test starts a minigame through Start with
 * its type and a number from the MinigameTest base; winning tests pass Finished as the callback
 * and RunUntilFinished steps game time until the finish flag is set. Negative tests run time and
 * then read private fields through Game.Field to show a counter or position did not change. Light
 * and Magnifier get an 8-second limit for their win.
 */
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
using static PatrolQuest.Tests.Wins;

namespace PatrolQuest.Tests
{
    // Minigames Hit, Talk, Puzzle, MagicGun, Dance, Magnifier, Light, Flight: each reached as a player reaches it (the
    // developer console's test run with its girl, the walk to a minigame object, the girl choice; Game.PlayTo) and played
    // through taps, drags and swipes; the animators play their controllers, the physics sends the contacts.
    public class MinigameTests1 : MinigameTest
    {
        [Fact]
        public void Hit()
        {
            // Wins.Hit receives the started minigame and the Finished callback; RunUntilFinished
            // then advances time until the win is flagged.
            Wins.Hit(Start(MinigameTypes.Hit, 4), Finished);
            RunUntilFinished();
        }

        [Fact]
        public void Talk()
        {
            Wins.Talk(Start(MinigameTypes.Talk, 3), Finished);
            RunUntilFinished();
        }

        [Fact]
        public void Puzzle()
        {
            Wins.Puzzle(Start(MinigameTypes.Puzzle, 3), Finished);
            RunUntilFinished();
        }

        [Fact]
        public void MagicGun()
        {
            Wins.MagicGun(Start(MinigameTypes.MagicGun, 34), Finished);
            RunUntilFinished();
        }

        [Fact]
        public void Dance()
        {
            Wins.Dance(Start(MinigameTypes.Dance, 3), Finished);
            RunUntilFinished();
        }

        [Fact]
        public void Light()
        {
            Wins.Light(Start(MinigameTypes.Light, 2), Finished);
            // Light's win gets 8 seconds instead of the default limit.
            RunUntilFinished(8f);
        }

        // Rules the wins rest on: inputs that are not the right ones do not bring the win.

        [Fact]
        public void Talk_WrongRepliesDoNotCount()
        {
            var talk = Start(MinigameTypes.Talk, 3);
            // Four rounds of wrong replies leave _arguments at 3, the same number Start was given.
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
            // Six taps in a row on the first target reach the girl's animator as a single
            // Animation Event trigger; the rest fall in the cooldown.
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
                // Swipes that start and end on the body never reach the target, so none of the
                // four tries, 1.5 s apart, shoots.
                Swipe(body, body);
                Game.Run(1.5f);
            }
            // A release on the target shoots only after a press on the girl.
            var target = gun.GetComponentInChildren<MagicGunTargetObjectTrigger>().transform.position;
            // A press and release on the target without a press on the girl shoots nothing either,
            // so _currentHp stays at 3.
            Swipe(target, target);
            Game.Run(1.5f);
            Assert.False(_finished);
            Assert.Equal(3, Game.Field<int>(gun, "_currentHp"));
        }

        [Fact]
        public void Puzzle_OnlyTheHoleTakesAPiece()
        {
            var puzzle = Start(MinigameTypes.Puzzle, 3);
            var pieces = puzzle.GetComponentsInChildren<PuzzleDragElement>();
            // Dropping piece 0 on piece 1's position leaves it unresolved.
            Game.DragAt(pieces[0].transform.position, pieces[1].transform.position);
            Game.Run(3f);
            Assert.False(pieces[0].IsResolved);
            Assert.False(_finished);
        }

        // The lens follows the drag away from the object and finds nothing there; dragged onto it, it finds it.
        [Fact]
        public void Magnifier_TheLensAwayFromTheObjectFindsNothing()
        {
            var magnifier = Start(MinigameTypes.Magnifier, 1);
            var lens = Game.Find<MagnifierManipulator>();
            // The lens is dragged to screen point (100, 100); being within 5 px of it shows that
            // it followed the drag.
            DragLens(lens, new Vector3(100f, 100f, 0f));
            Game.Run(3f);
            Assert.True(Vector2.Distance(new Vector2(100f, 100f), lens.ScreenPosition) < 5f, "the lens stayed at " + lens.ScreenPosition);
            Assert.False(_finished);
            // The win path still works from there.
            Wins.Magnifier(magnifier, Finished);
            RunUntilFinished(8f);
        }

        // A stroke rubbing inside the symbol fills it; once it has crossed the outline, rubbing on outside adds nothing.
        [Fact]
        public void Light_AStrokeLeavingTheSymbolStopsFilling()
        {
            var light = Start(MinigameTypes.Light, 2);
            var symbol = Game.Field<LightSymbol>(light, "_currentSymbol");
            var fill = Game.Field<UnityEngine.UI.Image>(symbol, "_progressSprite");
            var inside = (Vector2)symbol.transform.position;
            var filled = 0f;
            symbol.OnBeginDrag(new PointerEventData { position = inside });
            // Each of the 240 drag steps is a point on a 30 px circle: the first 40 circle the
            // symbol's centre, the rest a point 400 px to its right. The fill sampled at step 40
            // must be partial (0.1 to 0.9) and must not change after the stroke leaves.
            for (var i = 1; i <= 240; i++)
            {
                symbol.OnDrag(new PointerEventData { position = (i <= 40 ? inside : inside + new Vector2(400f, 0f)) + new Vector2(Mathf.Cos(i), Mathf.Sin(i)) * 30f });
                // A frame is stepped after each drag point so the fill is updated between moves.
                Engine.Step();
                if (i == 40)
                {
                    filled = fill.fillAmount;
                }
            }
            symbol.OnEndDrag(new PointerEventData { position = inside + new Vector2(400f, 0f) });
            Assert.InRange(filled, 0.1f, 0.9f);
            Assert.Equal(filled, fill.fillAmount);
            Game.Run(3f);
            Assert.False(_finished);
        }

        [Fact]
        public void Dance_MissedNotesDoNotCount()
        {
            var dance = Start(MinigameTypes.Dance, 3);
            var first = Game.Field<DanceObjectButton>(dance, "_currentDanceButton");
            // Fifteen seconds with no input move the minigame past its first button while
            // _danceHitPoint stays at 4.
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
            // The line ends 2 units up and right of the girl, not on the target, so she stays at
            // her start.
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
            // The line passes through the obstacle on its way to the target; after 5 s the girl is
            // back at her start position.
            DrawLine(start, flight.GetComponentInChildren<FlightObstacleCollider>().transform.position, flight.transform.Find("Target").position);
            Game.Run(5f);
            Assert.Equal(start, girl.position);
            Assert.False(_finished);
        }
    }
}
