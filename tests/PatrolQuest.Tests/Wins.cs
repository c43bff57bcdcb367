using System.Collections.Generic;
using System.Linq;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Common;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Dance;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.FireControl;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Flight;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Freezing;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.IcePiece;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Light;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.MagicGun;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Magnifier;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Puzzle;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Talk;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Teleport;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Wind;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PatrolQuest.Tests
{
    // Each minigame type played from its start to its win by the player's input, with positions read from the scene
    // (Game.Win picks the routine by type). finished tells whether the minigame has completed: it must not before a step.
    // A minigame test's start (Game.PlayTo) and its watch on the minigame's finish (with the test's checks of what the
    // finish leaves), after which the level goes on.
    public abstract class MinigameTest
    {
        protected bool _finished;

        protected AbstractMinigameController Start(MinigameTypes type, int seed) => Game.PlayTo(type, seed, () => _finished = true);

        protected bool Finished() => _finished;

        protected void RunUntilFinished(float seconds = 6f, Action atFinish = null)
        {
            Game.RunUntil(() => _finished, seconds, "the minigame's finish");
            atFinish?.Invoke();
            Game.MovesOn();
        }
    }

    public static class Wins
    {
        public static T Find<T>(Component root) where T : Component => root.GetComponentInChildren<T>(true);

        // The player's step, repeated while the minigame asks for more (a count of its own left above zero).
        private static void Repeat(Func<bool> more, Func<bool> finished, Action step)
        {
            for (var i = 0; more(); i++)
            {
                Assert.True(i < 30, "no win after 30 steps");
                Assert.False(finished());
                step();
            }
        }

        private static Func<bool> Left(Component controller, string count) => () => Game.Field<int>(controller, count) > 0;

        public static void Hit(AbstractMinigameController hit, Func<bool> finished)
        {
            var target = hit.GetComponentsInChildren<ColliderProxy>()[0].transform.position;
            Repeat(Left(hit, "_objectsHp"), finished, () => { Game.TapAt(target); Game.Run(1.1f); });
        }

        // Lever: taps on the target, each shot leaving at the slingshot's event.
        public static void Lever(AbstractMinigameController lever, Func<bool> finished)
        {
            var target = Find<ColliderProxy>(lever).transform.position;
            Repeat(Left(lever, "_currentHp"), finished, () => { Game.TapAt(target); Game.Run(1.5f); });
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
        public static void TalkRounds(Component talk, int rounds, bool matching)
        {
            for (var round = 0; round < rounds; round++)
            {
                Game.RunUntil(() => Icons(talk).Count == 3, 3f, "the girl's bubbles");
                Game.TapAt(Bubble(talk, matching));
                Game.RunUntil(() => Icons(talk).Count == 0, 3f, "the bubbles gone");
            }
        }

        public static void Talk(AbstractMinigameController talk, Func<bool> finished) =>
            Repeat(Left(talk, "_arguments"), finished, () => TalkRounds(talk, 1, true));

        public static void Puzzle(AbstractMinigameController puzzle, Func<bool> finished)
        {
            var hole = puzzle.MinigameObject.GetComponentInChildren<HoleMinigameInformer>().transform.position;
            foreach (var piece in puzzle.GetComponentsInChildren<PuzzleDragElement>().Where(p => !p.IsResolved))
            {
                Assert.False(finished());
                Game.DragAt(piece.transform.position, hole);
                Assert.True(piece.IsResolved);
                Game.Run(0.6f);
            }
        }

        // A finger pressed at one world point and lifted at another, one frame each.
        public static void Swipe(Vector3 from, Vector3 to)
        {
            Input.SetTouches(new Touch { position = Camera.main.WorldToScreenPoint(from), phase = TouchPhase.Began });
            Game.Run(0.1f);
            Input.SetTouches(new Touch { position = Camera.main.WorldToScreenPoint(to), phase = TouchPhase.Ended });
            Engine.Step();
            Input.SetTouches();
        }

        public static void MagicGun(AbstractMinigameController gun, Func<bool> finished)
        {
            var body = gun.transform.Find("Body").position;
            var target = gun.GetComponentInChildren<MagicGunTargetObjectTrigger>().transform.position;
            Repeat(Left(gun, "_currentHp"), finished, () => { Swipe(body, target); Game.Run(1.5f); });
        }

        // Dance: a press on each note as it comes.
        public static void Dance(AbstractMinigameController dance, Func<bool> finished) =>
            Repeat(Left(dance, "_danceHitPoint"), finished, () =>
            {
                var button = Game.Field<DanceObjectButton>(dance, "_currentDanceButton").GetComponentInChildren<DanceObjectButtonColliderProxy>();
                button.OnPointerDown(new PointerEventData { position = Camera.main.WorldToScreenPoint(button.transform.position) });
                Game.Run(0.5f);
            });

        // The player drags the lens toward a screen point, watching where it goes, then holds it there.
        public static void DragLens(MagnifierManipulator lens, Vector3 screen)
        {
            for (var i = 0; i < 60; i++)
            {
                lens.OnDrag(new PointerEventData { delta = (Vector2)(screen - lens.ScreenPosition) * 0.1f });
                Engine.Step();
            }
        }

        public static void Magnifier(AbstractMinigameController magnifier, Func<bool> finished) =>
            DragLens(Game.Find<MagnifierManipulator>(), Camera.main.WorldToScreenPoint(magnifier.transform.Find("Hidden").position));

        // The player rubs a small circle inside the symbol (or away from it).
        public static void Rub(LightSymbol symbol, Vector2 start, int steps)
        {
            symbol.OnBeginDrag(new PointerEventData { position = start });
            for (var i = 1; i <= steps; i++)
            {
                symbol.OnDrag(new PointerEventData { position = start + new Vector2(Mathf.Cos(i), Mathf.Sin(i)) * 30f });
                Engine.Step();
            }
            symbol.OnEndDrag(new PointerEventData { position = start });
        }

        public static void Light(AbstractMinigameController light, Func<bool> finished)
        {
            var symbol = Game.Field<LightSymbol>(light, "_currentSymbol");
            Rub(symbol, symbol.transform.position, 160);
        }

        // The player draws a line with the pointer through world points and lifts it at the last.
        public static void DrawLine(params Vector3[] points)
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

        public static void Flight(AbstractMinigameController flight, Func<bool> finished) =>
            DrawLine(flight.GetComponentInChildren<FlightMinigameManipulator>().transform.position, flight.transform.Find("Target").position);

        // The girl's action teleports the ice piece in (her event, then the effect's), and it shows.
        public static IcePieceDragElement ShownPiece(Component ice)
        {
            var piece = Find<IcePieceDragElement>(ice);
            Game.RunUntil(() => piece.GetComponent<SpriteRenderer>().enabled, 5f, "the ice piece shown");
            Game.Run(1.2f);
            return piece;
        }

        public static void IcePiece(AbstractMinigameController ice, Func<bool> finished) =>
            Game.DragAt(ShownPiece(ice).transform.position, Find<IcePieceMinigameInformer>(ice.MinigameObject).transform.position);

        // FireControl: taps on each fire still burning (in choke mode ChokeFireHpBase in a row), until none is left.
        public static void FireControl(AbstractMinigameController fire, Func<bool> finished)
        {
            var fires = Find<FireControlColliders>(fire).Effects;
            var burning = Game.Field<List<GameObject>>(fire, "_unresolveEffects");
            Repeat(() => burning.Count > 0, finished, () =>
            {
                foreach (var target in fires.Keys.Where(k => burning.Contains(fires[k])).ToList())
                {
                    for (var i = 0; i < 4; i++)
                    {
                        Game.TapAt(target.transform.position);
                    }
                }
                Game.Run(1f);
            });
        }

        // Teleport: taps on the item along its route; a tap with the route done plays the finish teleport.
        public static void Teleport(AbstractMinigameController teleport, Func<bool> finished)
        {
            var item = Find<ObjectTeleportController>(teleport).transform;
            var route = ((TeleportMinigameController)teleport)._currentTeleportposition;
            var done = false;
            Repeat(() => !done, finished, () =>
            {
                done = route.Count == 0;
                Game.TapAt(item.position);
                Game.Run(3f);
            });
        }

        // Wind: fast taps on the symbol until it is full.
        public static void Wind(AbstractMinigameController wind, Func<bool> finished)
        {
            var symbol = Game.Find<MainOverlayCanvas>().GetComponentInChildren<WindSymbol>();
            var full = false;
            symbol.FillAmountObservable.DoOnCompleted(() => full = true).Subscribe();
            for (var i = 0; i < 100 && !full; i++)
            {
                symbol.OnPointerDown(new PointerEventData { position = symbol.transform.position });
                Game.Run(0.1f);
            }
        }

        // Drags over the symbol's painted points under the frost (a share of them) on the brush surface, a frame a move;
        // each move must wipe a point.
        public static void Wipe(float share)
        {
            var brush = Game.Find<MainOverlayCanvas>().GetComponentInChildren<FreezingMinigameBrushManipulator>();
            var points = Game.Field<List<Vector3>>(brush.GetComponentInChildren<TextureMaskObject>(), "_controlPoints");
            Assert.NotEmpty(points);
            var keep = (int)(points.Count * (1f - share));
            var moves = points.Count - keep;
            brush.OnBeginDrag(new PointerEventData());
            for (var i = 0; points.Count > keep; i++)
            {
                Assert.True(i < moves, "the brush stopped wiping");
                brush.OnDrag(new PointerEventData { position = points[0] });
                Engine.Step();
            }
            brush.OnEndDrag(new PointerEventData());
        }

        public static void Wipe(AbstractMinigameController freezingOrNature, Func<bool> finished) => Wipe(1f);

        // The player drags the scanner's lens so that it looks at the given world point: the finger's way there in equal
        // moves, a frame each.
        public static void Aim(MagnifierManipulator lens, Vector3 point)
        {
            var delta = (Vector2)(Camera.main.WorldToScreenPoint(point) - lens.ScreenPosition) / 5f;
            for (var i = 0; i < 5; i++)
            {
                lens.OnDrag(new PointerEventData { delta = delta });
                Engine.Step();
            }
        }

        public static void ThermalScaner(AbstractMinigameController scaner, Func<bool> finished) =>
            Aim(Game.Find<MainCameraCanvas>().GetComponentInChildren<MagnifierManipulator>(), scaner.transform.Find("Hidden").position);
    }
}
