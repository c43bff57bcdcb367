using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.LocationManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Common;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.FireControl;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Freezing;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.IcePiece;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Lever;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Light;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Magnifier;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.NatureControl;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Teleport;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.ThermalScaner;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Wind;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI.CharacterSelection;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Map;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using UniRx;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PatrolQuest.Tests
{
    // Minigames Lever, ThermalScaner, IcePiece, FireControl, Teleport, Wind, Freezing, NatureControl: each started as
    // MinigameManager starts it (the girl choice, its factory for the type, StartMinigame with the girl that
    // CharacterManager creates for it) and played through the player's input and the events the engine would raise,
    // until the controller's FinishMinigame completes its state.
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
        // starts one: the level-1 location with that girl), then the MinigameManager's own steps: the object on the
        // location's container, the in-game girl choice, the factory of that type, StartMinigame; runs until prepared.
        private static Run<T> Start<T>(MinigameTypes type, string objectName = "HospitalMinigame") where T : AbstractMinigameController
        {
            Game.Boot();
            new PersistentData().IsFirstStart = false;
            Game.RunUntil(() => Game.Find<MapWindow>() != null, 30f, "the map");
            var girl = CharactersToMinigames.GetCharacterType(type);
            ExtendedSceneObject.Builder.Resolve<TasksManager>().StartTestTask(girl.FairyToDefault(), LocationTypes.Hospital, girl.IsFairyTypeCharacter());
            Game.RunUntil(() => Game.Find<MinigameContainer>() != null, 30f, "the level");
            Game.Run(1f);
            var manager = Game.Find<MinigameManager>();
            var container = Game.Find<MinigameContainer>();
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
            // The girl choice's "in" animation ends in its idle state; the automatic choice; its "out" animation to its event.
            Game.RunUntil(() => Game.Find<GameCharacterSelectionWindow>() != null, 10f, "the girl choice");
            var animator = Game.Find<GameCharacterSelectionWindow>().GetComponent<Animator>();
            ScriptableObject.CreateInstance<GameCharacterSelectionWindowIdleBehaviour>().OnStateEnter(animator, default, 0);
            Game.RunUntil(() => animator.Triggers.Contains("isComplete"), 10f, "the automatic choice");
            animator.Play("Window_out");
            Game.RunUntil(() => run.Controller != null, 10f, "the minigame prepared");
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
            var slingshot = Find<AlyonkaSligshotController>(run.Controller);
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

        // A tap while a shot is on its way is ignored; two hits shake the target but do not finish the game.
        [Fact]
        public void LeverIgnoresTapsDuringAShotAndNeedsThreeHits()
        {
            var run = Start<LeverMinigameController>(MinigameTypes.Lever);
            var target = Find<ColliderProxy>(run.Controller);
            var slingshot = Find<AlyonkaSligshotController>(run.Controller);
            var girl = slingshot.GetComponent<Animator>();
            Click(target);
            Click(target);
            Assert.Single(girl.Triggers, "Animation Event");
            slingshot.OnShotAnimationEvent();
            Game.Run(1.2f);
            Click(target);
            slingshot.OnShotAnimationEvent();
            Game.Run(3f);
            var targetAnimator = Find<MinigameLeverObjectAnimator>(run.Controller).GetComponent<Animator>();
            Assert.Equal(new[] { "Shake", "Shake" }, targetAnimator.Triggers);
            Assert.False(run.Finished);
        }

        // The girl's animation event starts the ice teleport, whose event shows the piece; dragged onto the target, the
        // contact snaps it to the target's end point.
        private static void ShowIce(Run<IcePieceMinigameController> run)
        {
            var girl = Find<MinigameIcePieceCharacterController>(run.Controller);
            Assert.Contains("Animation Event", girl.GetComponent<Animator>().Triggers);
            Send(girl, "AnimationEvent");
            Send(Find<IceTeleportFx>(run.Controller), "ShowIce");
            Game.Run(1.2f);
        }

        private static void Drag(Component piece, Vector3 to)
        {
            var camera = Camera.main;
            Input.SetMouse(camera.WorldToScreenPoint(piece.transform.position), true);
            Send(piece, "OnMouseDown");
            Input.SetMouse(camera.WorldToScreenPoint(to), true);
            Send(piece, "OnMouseDrag");
            Input.SetMouse(camera.WorldToScreenPoint(to), false);
            Send(piece, "OnMouseUp");
        }

        [Fact]
        public void IcePieceWinsWhenDraggedOntoItsTarget()
        {
            var run = Start<IcePieceMinigameController>(MinigameTypes.IcePiece);
            ShowIce(run);
            var piece = Find<IcePieceDragElement>(run.Controller);
            var target = Find<IcePieceMinigameInformer>(run.Controller);
            Drag(piece, target.transform.position);
            Send(piece, "OnTriggerEnter", target.GetComponent<Collider>());
            Game.RunUntil(() => run.Finished, 5f, "the ice piece minigame to finish");
            Assert.Equal(target.EndTrigger, piece.transform.parent);
        }

        // A contact with anything but the target leaves the piece in play; once snapped, it no longer drags.
        [Fact]
        public void IcePieceSnapsOnlyOnItsTarget()
        {
            var run = Start<IcePieceMinigameController>(MinigameTypes.IcePiece);
            ShowIce(run);
            var piece = Find<IcePieceDragElement>(run.Controller);
            var target = Find<IcePieceMinigameInformer>(run.Controller);
            Send(piece, "OnTriggerEnter", new GameObject("Rock").AddComponent<BoxCollider>());
            Game.Run(2f);
            Assert.True(piece.isDrag);
            Assert.False(run.Finished);
            Send(piece, "OnTriggerEnter", target.GetComponent<Collider>());
            Game.Run(0.1f);
            var at = piece.transform.position;
            Drag(piece, at + new Vector3(3f, 0f, 0f));
            Assert.Equal(at, piece.transform.position);
        }

        // FireControl: taps on the fires queue them; the girl puts out one fire at the end of each halo (her animation's
        // events); with none left the game is won.
        [Fact]
        public void FireControlWinsWhenEveryFireIsOut()
        {
            var run = Start<FireControlMinigameController>(MinigameTypes.FireControl);
            var halo = Game.Find<FireControlAnimationTrigger>();
            foreach (var fire in Find<FireControlColliders>(run.Controller).Effects.Keys.ToList())
            {
                Click(fire);
            }
            for (var i = 0; i < 2; i++)
            {
                Game.Run(0.2f);
                Send(halo, "StartHalo");
                Send(halo, "EndHalo");
            }
            Game.RunUntil(() => run.Finished, 5f, "the fire control minigame to finish");
        }

        // Taps alone put out nothing; each halo's end puts out one fire, and the game waits for the last.
        [Fact]
        public void FireControlPutsOutOneFirePerHalo()
        {
            var run = Start<FireControlMinigameController>(MinigameTypes.FireControl);
            var halo = Game.Find<FireControlAnimationTrigger>();
            var girl = halo.GetComponent<Animator>();
            foreach (var fire in Find<FireControlColliders>(run.Controller).Effects.Keys.ToList())
            {
                Click(fire);
                Click(fire);
            }
            Game.Run(3f);
            Assert.Single(girl.Triggers, "Animation Event");
            Send(halo, "StartHalo");
            Send(halo, "EndHalo");
            Game.Run(3f);
            Assert.False(run.Finished);
            Assert.Equal(2, girl.Triggers.Count(t => t == "Animation Event"));
        }

        // In choke mode one fire starts out and the others burn; a burning fire goes to the girl only after
        // ChokeFireHpBase taps in a row (smaller after the second), and a fire that is out flares up again in a while.
        [Fact]
        public void FireControlChokeFireNeedsRepeatedTapsAndFlaresUp()
        {
            var run = Start<FireControlMinigameController>(MinigameTypes.FireControl, "HospitalGardenMinigame");
            var fires = Find<FireControlColliders>(run.Controller).Effects;
            var girl = Find<FireControlAnimationTrigger>(run.Controller).GetComponent<Animator>();
            var burning = fires.Single(fire => fire.Value.activeSelf).Key;
            var extinguished = fires.Single(fire => !fire.Value.activeSelf).Value;
            for (var i = 0; i < 3; i++)
            {
                Click(burning);
                Game.Run(0.1f);
            }
            Assert.DoesNotContain("Animation Event", girl.Triggers);
            Assert.Contains("Decrease", burning.GetComponentInChildren<Animator>().Triggers);
            Click(burning);
            Game.Run(0.1f);
            Assert.Contains("Animation Event", girl.Triggers);
            Game.Run(6f);
            Assert.True(extinguished.activeSelf);
        }

        // The teleport effects' animators: a set "activate" trigger plays their "TeleportItem_FX" state, whose events
        // (added at run time by TeleportFx and TeleportFXController) then fire on the clock.
        private static void Teleports(Component root, float seconds)
        {
            Engine.RunUntil(() =>
            {
                foreach (var animator in root.GetComponentsInChildren<Animator>())
                {
                    if (animator.HasTrigger("activate") && animator.runtimeAnimatorController.animationClips.Any(c => c.name == "TeleportItem_FX"))
                    {
                        animator.ResetTrigger("activate");
                        animator.Play("TeleportItem_FX", 0, 0f);
                    }
                }
                return false;
            }, seconds);
        }

        // Teleport: each tap on the item sends it and the girl along the route; a tap with the route done plays the
        // finish teleport.
        [Fact]
        public void TeleportWinsAtTheEndOfTheRoute()
        {
            var run = Start<TeleportMinigameController>(MinigameTypes.Teleport);
            var item = Find<ObjectTeleportController>(run.Controller).GetComponent<ColliderProxy>();
            for (var i = 0; i < 3; i++)
            {
                Click(item);
                Teleports(run.Object, 4f);
            }
            Game.RunUntil(() => run.Finished, 5f, "the teleport minigame to finish");
            Assert.Equal(Find<TeleportObjectEndPosition>(run.Controller).transform.position, item.transform.position);
        }

        // A tap while a teleport runs is ignored: the route moves on one step per finished teleport.
        [Fact]
        public void TeleportIgnoresTapsDuringATeleport()
        {
            var run = Start<TeleportMinigameController>(MinigameTypes.Teleport);
            var item = Find<ObjectTeleportController>(run.Controller).GetComponent<ColliderProxy>();
            Click(item);
            Click(item);
            Assert.Single(run.Controller._currentTeleportposition);
            Teleports(run.Object, 4f);
            Click(item);
            Assert.Empty(run.Controller._currentTeleportposition);
            Assert.False(run.Finished);
        }

        // Wind: fast taps on the symbol fill it; the girl's "wind_active" animation then fires the shot at its event.
        [Fact]
        public void WindWinsWhenTheSymbolIsFull()
        {
            var run = Start<WindMinigameController>(MinigameTypes.Wind);
            var symbol = Game.Find<MainOverlayCanvas>().GetComponentInChildren<WindSymbol>();
            var full = false;
            symbol.FillAmountObservable.DoOnCompleted(() => full = true).Subscribe();
            for (var i = 0; i < 100 && !full; i++)
            {
                symbol.OnPointerDown(new PointerEventData { position = symbol.transform.position });
                Game.Run(0.1f);
            }
            Assert.True(full);
            var girl = Find<MinigameCharacterController>(run.Controller).GetComponent<Animator>();
            Assert.StartsWith("MashaFairy", girl.name);
            Assert.Equal(run.Controller.transform.Find("CharacterSlot"), girl.transform.parent);
            Assert.Contains("Animation Event", girl.Triggers);
            girl.Play("wind_active");
            Game.RunUntil(() => run.Finished, 5f, "the wind minigame to finish");
        }

        // Two taps a second do not fill the symbol, and the girl's "wind_active" event before it is full shoots nothing.
        [Fact]
        public void WindNeedsMoreThanTwoTapsASecond()
        {
            var run = Start<WindMinigameController>(MinigameTypes.Wind);
            var symbol = Game.Find<MainOverlayCanvas>().GetComponentInChildren<WindSymbol>();
            var fill = 0f;
            symbol.FillAmountObservable.Subscribe(value => fill = value);
            for (var i = 0; i < 10; i++)
            {
                symbol.OnPointerDown(new PointerEventData { position = symbol.transform.position });
                Game.Run(0.55f);
            }
            Assert.Equal(0f, fill);
            Find<MinigameCharacterController>(run.Controller).GetComponent<Animator>().Play("wind_active");
            Game.Run(4f);
            Assert.False(run.Finished);
        }

        // Drags over the symbol's painted points under the frost (a share of them) on the brush surface.
        private static void Wipe(float share)
        {
            var brush = Game.Find<MainOverlayCanvas>().GetComponentInChildren<FreezingMinigameBrushManipulator>();
            var points = Game.Field<List<Vector3>>(brush.GetComponentInChildren<TextureMaskObject>(), "_controlPoints");
            Assert.NotEmpty(points);
            var keep = (int)(points.Count * (1f - share));
            brush.OnBeginDrag(new PointerEventData());
            while (points.Count > keep)
            {
                brush.OnDrag(new PointerEventData { position = points[0] });
            }
            brush.OnEndDrag(new PointerEventData());
        }

        // Freezing: wiping the frost off the symbol fades it; the girl's "freeze_action" animation then finishes the
        // game at its events.
        [Fact]
        public void FreezingWinsWhenTheFrostIsWiped()
        {
            var run = Start<FreezingMinigameController>(MinigameTypes.Freezing);
            Wipe(1f);
            Game.Run(1.5f);
            var girl = Find<MinigameCharacterController>(run.Controller).GetComponent<Animator>();
            Assert.Contains("Animation Event", girl.Triggers);
            girl.Play("freeze_action");
            Game.RunUntil(() => run.Finished, 5f, "the freezing minigame to finish");
            Assert.Contains("activate", Find<PuddleFreezingMinigameInformer>(run.Controller).GetComponent<Animator>().Triggers);
        }

        // Freezing takes its symbol from its own rotation (not NatureControl's), and a wipe short of the win value
        // leaves the game running.
        [Fact]
        public void FreezingUsesItsOwnSymbolsAndNeedsMostOfTheFrostWiped()
        {
            var run = Start<FreezingMinigameController>(MinigameTypes.Freezing);
            var symbols = Game.Field<Dictionary<MinigameTypes, List<int>>>(ExtendedSceneObject.Builder.Resolve<PersistentData>().LevelProgress, "_minigameSymbolIndexes");
            Assert.Single(symbols[MinigameTypes.Freezing]);
            Assert.Empty(symbols[MinigameTypes.NatureControl]);
            Wipe(0.8f);
            Game.Run(3f);
            Assert.DoesNotContain("Animation Event", Find<MinigameCharacterController>(run.Controller).GetComponent<Animator>().Triggers);
            Assert.False(run.Finished);
        }

        // NatureControl: wiping the symbol sets the girl's action going; the object's roots grow as the symbol fades,
        // and her action's event finishes the game.
        [Fact]
        public void NatureControlWinsWhenTheSymbolIsWiped()
        {
            var run = Start<NatureControlMinigameController>(MinigameTypes.NatureControl, "HospitalGardenMinigame");
            Wipe(1f);
            Game.Run(2f);
            Assert.Contains("activate", run.Object.transform.Find("Roots").GetComponent<Animator>().Triggers);
            var girl = Find<MinigameCharacterController>(run.Controller).GetComponent<Animator>();
            Assert.Contains("Animation Event", girl.Triggers);
            girl.Play("Masha_animalControl_action");
            Game.RunUntil(() => run.Finished, 5f, "the nature control minigame to finish");
        }

        // The player drags the scanner's lens so that it looks at the given point.
        private static void Aim(MagnifierManipulator lens, Vector3 point)
        {
            var canvas = lens.GetComponent<Image>().canvas.GetComponent<RectTransform>().sizeDelta;
            var move = point - lens.LensTransform.position;
            lens.OnDrag(new PointerEventData { delta = new Vector2(move.x * Screen.width / canvas.x, move.y * Screen.height / canvas.y) });
        }

        // ThermalScaner: the lens held on the hidden object for a second finds it; the object teleports out and back
        // (the effect's animation events), and the game is won.
        [Fact]
        public void ThermalScanerWinsWhenTheLensFindsTheObject()
        {
            var run = Start<ThermalScanerMinigameController>(MinigameTypes.ThermalScaner, "HospitalGardenMinigame");
            var lens = Game.Find<MainCameraCanvas>().GetComponentInChildren<MagnifierManipulator>();
            var hidden = run.Controller.transform.Find("Hidden");
            Aim(lens, hidden.position);
            var bubble = run.Controller.transform.Find("Bubble").GetComponent<Animator>();
            Game.RunUntil(() => bubble.Triggers.Contains("explode"), 3f, "the object found");
            Teleports(run.Object, 4f);
            Assert.True(run.Finished);
            Assert.False(hidden.gameObject.activeSelf);
        }

        // The lens away from the object finds nothing, and a look shorter than a second, broken off, starts over.
        [Fact]
        public void ThermalScanerNeedsTheLensOnTheObjectForASecond()
        {
            var run = Start<ThermalScanerMinigameController>(MinigameTypes.ThermalScaner, "HospitalGardenMinigame");
            var lens = Game.Find<MainCameraCanvas>().GetComponentInChildren<MagnifierManipulator>();
            var hidden = run.Controller.transform.Find("Hidden").position;
            var bubble = run.Controller.transform.Find("Bubble").GetComponent<Animator>();
            Aim(lens, hidden + new Vector3(0f, 5f, 0f));
            Game.Run(2f);
            Aim(lens, hidden);
            Game.Run(0.6f);
            Aim(lens, hidden + new Vector3(0f, 5f, 0f));
            Game.Run(0.1f);
            Aim(lens, hidden);
            Game.Run(0.6f);
            Assert.Empty(bubble.Triggers);
            Game.Run(0.6f);
            Assert.Contains("explode", bubble.Triggers);
        }
    }
}
