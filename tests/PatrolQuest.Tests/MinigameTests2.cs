using System.Collections.Generic;
using System.Linq;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Common;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.FireControl;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Freezing;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.IcePiece;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Lever;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Light;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Magnifier;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Teleport;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Wind;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using UniRx;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using UnityEngine.EventSystems;
using static PatrolQuest.Tests.Wins;

namespace PatrolQuest.Tests
{
    // Minigames Lever, IcePiece, FireControl, Teleport, Wind, Freezing, NatureControl, ThermalScaner: each reached as a
    // player reaches it (Game.PlayTo: the console's test run with its girl, the walk, the girl choice) and played through
    // taps, drags and the UI's pointer events, until the controller's FinishMinigame completes its state.
    public class MinigameTests2 : MinigameTest
    {
        // Lever: three taps on the target, each shot leaving at the slingshot's event; the target's "Lever" animation then
        // ends in its finish event.
        [Fact]
        public void LeverWinsAfterThreeHits()
        {
            var lever = Start(MinigameTypes.Lever, 0);
            Wins.Lever(lever, Finished);
            Assert.Contains("Lever", Find<MinigameLeverObjectAnimator>(lever).GetComponent<Animator>().Triggers);
            RunUntilFinished();
        }

        // A tap while a shot is on its way is ignored; two hits shake the target but do not finish the game.
        [Fact]
        public void LeverIgnoresTapsDuringAShotAndNeedsThreeHits()
        {
            var lever = Start(MinigameTypes.Lever, 0);
            var target = Find<ColliderProxy>(lever).transform.position;
            var girl = Find<AlyonkaSligshotController>(lever).GetComponent<Animator>();
            Game.TapAt(target);
            Game.TapAt(target);
            Assert.Single(girl.Triggers, "Animation Event");
            Game.Run(1.5f);
            Game.TapAt(target);
            Game.Run(3f);
            Assert.Equal(new[] { "Shake", "Shake" }, Find<MinigameLeverObjectAnimator>(lever).GetComponent<Animator>().Triggers);
            Assert.False(_finished);
        }

        // Dropped anywhere but on the target, the piece stays in play; dragged onto it, it snaps into its end trigger, no
        // longer drags, and the game is won.
        [Fact]
        public void IcePieceSnapsOnlyOnItsTarget()
        {
            var ice = Start(MinigameTypes.IcePiece, 34);
            var piece = ShownPiece(ice);
            var informer = Find<IcePieceMinigameInformer>(ice.MinigameObject);
            var target = informer.transform.position;
            Game.DragAt(piece.transform.position, target + new Vector3(0f, 3f, 0f));
            Game.Run(2f);
            Assert.True(piece.isDrag);
            Assert.False(_finished);
            Game.DragAt(piece.transform.position, target);
            Game.Run(0.6f);
            var at = piece.transform.position;
            Game.DragAt(at, at + new Vector3(3f, 0f, 0f));
            Assert.Equal(at, piece.transform.position);
            Assert.Equal(informer.EndTrigger, piece.transform.parent);
            RunUntilFinished();
        }

        // Taps alone put out nothing; each halo puts out one fire, and the second action waits for the first.
        [Fact]
        public void FireControlPutsOutOneFirePerHalo()
        {
            var fire = Start(MinigameTypes.FireControl, 14);
            var girl = Find<FireControlAnimationTrigger>(fire).GetComponent<Animator>();
            foreach (var target in Find<FireControlColliders>(fire).Effects.Keys.ToList())
            {
                Game.TapAt(target.transform.position);
                Game.TapAt(target.transform.position);
            }
            Assert.Single(girl.Triggers, "Animation Event");
            Game.Run(0.3f);
            Assert.Single(girl.Triggers, "Animation Event");
            Game.Run(0.6f);
            Assert.Equal(2, girl.Triggers.Count(t => t == "Animation Event"));
            Assert.False(_finished);
        }

        // In choke mode one fire starts out and the others burn; the fire that is out flares up again in a while, and a
        // burning fire goes to the girl only after ChokeFireHpBase taps in a row.
        [Fact]
        public void FireControlChokeFireFlaresUpAndNeedsRepeatedTaps()
        {
            var fire = Start(MinigameTypes.FireControl, 1);
            Assert.Equal("HospitalGardenMinigame", fire.MinigameObject.name);
            var fires = Find<FireControlColliders>(fire).Effects;
            var girl = Find<FireControlAnimationTrigger>(fire).GetComponent<Animator>();
            var burning = fires.Single(f => f.Value.activeSelf).Key;
            var extinguished = fires.Single(f => !f.Value.activeSelf).Value;
            Game.Run(6f);
            Assert.True(extinguished.activeSelf);
            for (var i = 0; i < 3; i++)
            {
                Game.TapAt(burning.transform.position);
            }
            Assert.DoesNotContain("Animation Event", girl.Triggers);
            Assert.Contains("Decrease", burning.GetComponentInChildren<Animator>().Triggers);
            Game.TapAt(burning.transform.position);
            Assert.Contains("Animation Event", girl.Triggers);
        }

        // Teleport: each tap on the item sends it and the girl along the route; a tap with the route done plays the finish
        // teleport.
        [Fact]
        public void TeleportWinsAtTheEndOfTheRoute()
        {
            var teleport = Start(MinigameTypes.Teleport, 3);
            Wins.Teleport(teleport, Finished);
            RunUntilFinished(atFinish: () =>
            {
                var item = Find<ObjectTeleportController>(teleport).transform;
                Assert.Equal(Find<TeleportObjectEndPosition>(teleport.MinigameObject).transform.position, item.position);
            });
        }

        // A tap while a teleport runs is ignored: the route moves on one step per finished teleport.
        [Fact]
        public void TeleportIgnoresTapsDuringATeleport()
        {
            var teleport = (TeleportMinigameController)Start(MinigameTypes.Teleport, 3);
            var item = Find<ObjectTeleportController>(teleport).transform;
            Game.TapAt(item.position);
            Game.TapAt(item.position);
            Assert.Single(teleport._currentTeleportposition);
            Game.Run(3f);
            Game.TapAt(item.position);
            Assert.Empty(teleport._currentTeleportposition);
            Assert.False(_finished);
        }

        // Wind: fast taps on the symbol fill it; the girl's looping "wind_active" then shoots at its event.
        [Fact]
        public void WindWinsWhenTheSymbolIsFull()
        {
            var wind = Start(MinigameTypes.Wind, 0);
            Wins.Wind(wind, Finished);
            var girl = Find<MinigameCharacterController>(wind).GetComponent<Animator>();
            Assert.StartsWith("MashaFairy", girl.name);
            Assert.Equal(wind.transform.Find("CharacterSlot"), girl.transform.parent);
            RunUntilFinished();
            // The shot's explosion sounds once its particles stop.
            Assert.Contains("S0025", Game.Played);
        }

        // Two taps a second do not fill the symbol, and the girl does not start blowing.
        [Fact]
        public void WindNeedsMoreThanTwoTapsASecond()
        {
            var wind = Start(MinigameTypes.Wind, 0);
            var symbol = Game.Find<MainOverlayCanvas>().GetComponentInChildren<WindSymbol>();
            var fill = 0f;
            symbol.FillAmountObservable.Subscribe(value => fill = value);
            for (var i = 0; i < 10; i++)
            {
                symbol.OnPointerDown(new PointerEventData { position = symbol.transform.position });
                Game.Run(0.55f);
            }
            Assert.Equal(0f, fill);
            Game.Run(4f);
            Assert.DoesNotContain("Animation Event", Find<MinigameCharacterController>(wind).GetComponent<Animator>().Triggers);
            Assert.False(_finished);
        }

        // Freezing: wiping the frost off the symbol fades it; the girl's "freeze_action" then freezes the puddle and
        // finishes the game at its events.
        [Fact]
        public void FreezingWinsWhenTheFrostIsWiped()
        {
            var freezing = Start(MinigameTypes.Freezing, 0);
            Wipe(freezing, Finished);
            RunUntilFinished(8f, () => Assert.Contains("activate", Find<PuddleFreezingMinigameInformer>(freezing.MinigameObject).GetComponent<Animator>().Triggers));
        }

        // Freezing takes its symbol from its own rotation (not NatureControl's), and a wipe short of the win value leaves
        // the game running.
        [Fact]
        public void FreezingUsesItsOwnSymbolsAndNeedsMostOfTheFrostWiped()
        {
            var freezing = Start(MinigameTypes.Freezing, 0);
            var symbols = Game.Field<Dictionary<MinigameTypes, List<int>>>(ExtendedSceneObject.Builder.Resolve<PersistentData>().LevelProgress, "_minigameSymbolIndexes");
            Assert.Single(symbols[MinigameTypes.Freezing]);
            Assert.Empty(symbols[MinigameTypes.NatureControl]);
            Wipe(0.8f);
            Game.Run(3f);
            Assert.DoesNotContain("Animation Event", Find<MinigameCharacterController>(freezing).GetComponent<Animator>().Triggers);
            Assert.False(_finished);
        }

        // NatureControl: wiping the symbol sets the girl's action going; the object's roots grow as the symbol fades, and
        // her action's event finishes the game.
        [Fact]
        public void NatureControlWinsWhenTheSymbolIsWiped()
        {
            var nature = Start(MinigameTypes.NatureControl, 1);
            Wipe(nature, Finished);
            RunUntilFinished(8f, () => Assert.Contains("activate", nature.MinigameObject.transform.Find("Roots").GetComponent<Animator>().Triggers));
        }

        // ThermalScaner: the lens held on the hidden object for a second finds it; the object teleports out and back (the
        // effect's events), and the game is won.
        [Fact]
        public void ThermalScanerWinsWhenTheLensFindsTheObject()
        {
            var scaner = Start(MinigameTypes.ThermalScaner, 8);
            var hidden = scaner.transform.Find("Hidden");
            Wins.ThermalScaner(scaner, Finished);
            RunUntilFinished(8f, () =>
            {
                Assert.Contains("explode", scaner.transform.Find("Bubble").GetComponent<Animator>().Triggers);
                Assert.False(hidden.gameObject.activeSelf);
            });
        }

        // The lens away from the object finds nothing, and a look shorter than a second, broken off, starts over.
        [Fact]
        public void ThermalScanerNeedsTheLensOnTheObjectForASecond()
        {
            var scaner = Start(MinigameTypes.ThermalScaner, 8);
            var lens = Game.Find<MainCameraCanvas>().GetComponentInChildren<MagnifierManipulator>();
            var hidden = scaner.transform.Find("Hidden").position;
            var bubble = scaner.transform.Find("Bubble").GetComponent<Animator>();
            Aim(lens, hidden + new Vector3(0f, 3f, 0f));
            Game.Run(2f);
            Aim(lens, hidden);
            Game.Run(0.6f);
            Aim(lens, hidden + new Vector3(0f, 3f, 0f));
            Game.Run(0.1f);
            Aim(lens, hidden);
            Game.Run(0.6f);
            Assert.Empty(bubble.Triggers);
            Game.Run(0.6f);
            Assert.Contains("explode", bubble.Triggers);
        }
    }
}
