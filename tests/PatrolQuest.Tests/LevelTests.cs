/*
 * Drives whole level runs in xUnit tests through the Game harness, waiting on scene conditions
 * under bounded game time and asserting on what the scene holds. A level is reached fresh with
 * BootToLevel, or with BootToLevelFromMap, which saves a progress with earlier tasks won, picks
 * the task on the map, sets up the girl selection and presses Play. Inside a level the steps chain
 * as WalkToObject, then ChooseGirl, then WinMinigame, then a wait until the manager's
 * CurrentMinigameObject clears; PlayMinigame and WalkToAChoiceOf bundle that chain. Saved results
 * are read through Data, which resolves PersistentData from the DI builder at each read.
 */
using System.Linq;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement.Controllers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.LocationManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.LocationManagement.Controllers;
using DRARITEC.PatrolQuest.Assets.Scripts.Locations;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Light;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.CharacterSelection;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Collection.Game;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI.CharacterSelection;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.MainMenu;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI.HUD.Chase;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI.HUD.Common;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Map;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Tutorial;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.VictoryUI;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.WinLabel;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PatrolQuest.Tests
{
    // The run of a level and what surrounds its minigames, from a first start (level 1, Hospital) or from the map
    // (the shipped levels: 2 the Toska boss, 3 4 7 8 9 the chases, 5 two girls with rewards, 6 a collection, 44 the
    // Vizir boss, the last mission).
    public class LevelTests
    {
        /// <summary>
        /// These IDs are compared with each task's LevelID. BootToLevelFromMap marks every shipped
        /// ID below the chosen one as complete, so the map offers that level.
        /// </summary>
        private const int GirlsLevel = 5;
        private const int CollectionLevel = 6;
        private const int VizirBossLevel = 44;

        // A first start runs the logo and intro, then loads the level-1 location with its girls and HUD.
        internal static GameHUD BootToLevel()
        {
            // A fresh boot with no saved progress goes through the first-start path.
            Game.Boot();
            // The wait needs the location, its character controller and the HUD all present; the
            // 60 s limit covers the logo and intro before them.
            Game.RunUntil(() => Game.Find<LocationController>() != null && Game.Find<LocationCharacterController>() != null
                && Game.Find<GameHUD>() != null, 60f, "the level-1 location");
            Game.Run(0.5f);
            return Game.Find<GameHUD>();
        }

        // A start with the shipped levels before levelID won (the map then offers it) and, when a girl is named, that girl owned:
        // the map's task, the girl selection (the named girl's card dragged down into the level's free slot), its Play,
        // the level loaded.
        private static GameHUD BootToLevelFromMap(int levelID, CharacterTypes? girl = null)
        {
            Game.Boot();
            // Collects the level IDs of every task the TasksManager holds, so the saved progress
            // is built only from IDs the game knows.
            var shipped = UnityDI.SceneObjectBinding.ExtendedSceneObject.Builder.Resolve<TasksManager>().Tasks.Select(t => t.LevelID);
            // For levelID 5 the list holds every shipped ID below 5, and 5 itself stays open for
            // the map to offer.
            var progress = new PlayerProgress { TaskIdComplete = shipped.Where(id => id < levelID).ToList() };
            if (girl != null)
            {
                // Distinct keeps the list free of repeats: with girl Masha the added list is just
                // Alyonka, Masha.
                progress.AvailableCharacters.AddRange(new[] { CharacterTypes.Alyonka, CharacterTypes.Masha, girl.Value }.Distinct());
            }
            // Boots a second time, now from the built progress, which replaces the first start.
            Game.BootSaved(progress);
            Game.RunUntil(() => Game.Find<MapWindow>() != null, 30f, "the map");
            Game.Run(3f);
            // First throws when no MapTask on the map carries levelID, as happens if the level's
            // earlier tasks were not all marked complete.
            var task = Game.Find<MapWindow>().GetComponentsInChildren<MapTask>().First(t => t.CurrentTask != null && t.CurrentTask.LevelID == levelID);
            Game.Click(task);
            Game.RunUntil(() => Game.Find<CharacterSelectionWindow>() != null, 10f, "the girl selection");
            Game.Run(1.5f);
            if (girl != null)
            {
                // Single throws unless exactly one card in the window is for the named girl.
                var card = Game.Find<CharacterSelectionWindow>().GetComponentsInChildren<SelectCharacterButtonController>().Single(c => c.CharacterType == girl);
                // The drag ends 200 px below where it began, at the same x.
                card.OnBeginDrag(new PointerEventData { position = new Vector2(100, 300) });
                card.OnEndDrag(new PointerEventData { position = new Vector2(100, 100) });
                Game.Run(1.5f);
            }
            // The Play button is found among inactive children too, so it is clicked even if still
            // hidden.
            Click<MainMenuPlayButtonController>(Game.Find<CharacterSelectionWindow>());
            Game.RunUntil(() => Game.Find<LocationController>() != null && Game.Find<LocationCharacterController>() != null
                && Game.Find<GameHUD>() != null, 60f, "the level's location");
            Game.Run(0.5f);
            return Game.Find<GameHUD>();
        }

        // A minigame played through: the walk up to it, the girl choice, the win.
        internal static void PlayMinigame()
        {
            Game.WalkToObject();
            // ChooseGirl runs first and returns only once the minigame has started, so WinMinigame
            // gets the running controller.
            WinMinigame(ChooseGirl());
            // Waiting until the manager has no current object leaves the girls free to walk on to
            // the next object.
            Game.RunUntil(() => Game.Find<MinigameManager>().CurrentMinigameObject == null, 10f, "the minigame's finish");
        }

        /// <summary>
        /// Passing true to GetComponentInChildren makes inactive children count, so the click goes
        /// to the first T found under the window, hidden or not.
        /// </summary>
        private static void Click<T>(Component window) where T : Component => Game.Click(window.GetComponentInChildren<T>(true));

        /// <summary>
        /// Single throws unless the location holds exactly one ScrollingScript named "Ground";
        /// tests read its MovementDistance and x position.
        /// </summary>
        private static ScrollingScript Ground => Game.Find<LocationController>().GetComponentsInChildren<ScrollingScript>().Single(s => s.name == "Ground");

        /// <summary>
        /// Resolved anew at each read, so every assertion sees the PersistentData the container
        /// currently binds.
        /// </summary>
        private static PersistentData Data => UnityDI.SceneObjectBinding.ExtendedSceneObject.Builder.Resolve<PersistentData>();

        // The player taps on (on Move whenever it shows) until the condition holds.
        private static void TapUntil(Func<bool> condition, string what)
        {
            // At most 200 rounds of one tap and 0.3 s each, so the condition has up to 60 s of
            // game time to come true.
            for (var i = 0; i < 200 && !condition(); i++)
            {
                Game.TapMove();
                Game.Run(0.3f);
            }
            // The condition is checked once more after the loop; the message names what was not
            // reached.
            Assert.True(condition(), "the girls did not reach " + what);
        }

        // The player taps on until the girls' slot holder enters the final object's (or the chase finish's) trigger.
        internal static void WalkInto<T>() where T : Component
        {
            var reached = false;
            TapUntil(() =>
            {
                // Each round looks up the T again and takes its VictoryWindowTrigger, since the
                // object may come into the scene only once the girls get near it.
                var trigger = Game.Find<T>()?.GetComponent<VictoryWindowTrigger>();
                if (trigger != null && !reached)
                {
                    // First() takes only the trigger's first character entry; the flag it sets is
                    // what the tap loop polls.
                    trigger.OnCharacterTriggerEnter.First().Subscribe(_ => reached = true);
                }
                return reached;
            }, typeof(T).Name);
        }

        // The girl choice opens; its "in" animation ends in the idle state, whose behaviour hands over to the window; the
        // named girl's button is tapped when there is a choice (the tap makes it at once), else it is made after its delay;
        // the "out" animation runs to its event; the minigame starts.
        private static AbstractMinigameController ChooseGirl(CharacterTypes? girl = null)
        {
            var manager = Game.Find<MinigameManager>();
            var started = false;
            // The subscription is made before the girl choice is awaited, so a start that follows
            // an automatic choice is not missed.
            manager.MinigameStartedStartedObservable.First().Subscribe(_ => started = true);
            Game.RunUntil(() => Game.Find<GameCharacterSelectionWindow>() != null, 10f, "the girl choice");
            var animator = Game.Find<GameCharacterSelectionWindow>().GetComponent<Animator>();
            if (girl != null)
            {
                // Either the window becomes interactable, or it has already made the choice on its
                // own, shown by the "isComplete" trigger.
                Game.RunUntil(() => Game.Find<GameCharacterSelectionWindow>().IsInteractable || animator.Triggers.Contains("isComplete"), 10f, "the girl choice's idle state");
                if (Game.Find<GameCharacterSelectionWindow>().IsInteractable)
                {
                    // GirlButton gives null when no selectable button is for the girl, so this tap
                    // needs the object to offer her.
                    Game.Click(GirlButton(Game.Find<GameCharacterSelectionWindow>(), girl.Value));
                    // Checked right after the click, with no frames run, so the tap sets
                    // "isComplete" at once.
                    Assert.Contains("isComplete", animator.Triggers);
                }
            }
            // With no named girl, or after a tap, this waits until the choice has been made.
            Game.RunUntil(() => animator.Triggers.Contains("isComplete"), 10f, "the automatic choice");
            Game.RunUntil(() => started, 20f, "the minigame's start");
            // The cast throws if the manager's current controller is not an
            // AbstractMinigameController.
            return (AbstractMinigameController)manager.CurrentMinigameController;
        }

        // The girl's button in the girl choice, when an object offers her.
        private static GameCharacterSelectionWindowButton GirlButton(GameCharacterSelectionWindow window, CharacterTypes girl) =>
            window.GetComponentsInChildren<GameCharacterSelectionWindowButton>().SingleOrDefault(b => b.Selectable && b.SelectableCharacterType.FairyToDefault() == girl);

        // Minigames are played (the choice left to its timer) until an object's girl choice offers the girl: with the
        // level's prepicked girl beside her, the second object at the latest.
        private static GameCharacterSelectionWindow WalkToAChoiceOf(CharacterTypes girl)
        {
            // Two rounds at most: an object that does not offer the girl is played with the
            // automatic choice, and then the next object is tried.
            for (var i = 0; i < 2; i++)
            {
                Game.WalkToObject();
                Game.RunUntil(() => Game.Find<GameCharacterSelectionWindow>() != null, 10f, "the girl choice");
                // The open window is returned with the choice still pending, so the caller's
                // ChooseGirl can tap the girl.
                if (GirlButton(Game.Find<GameCharacterSelectionWindow>(), girl) != null)
                {
                    return Game.Find<GameCharacterSelectionWindow>();
                }
                WinMinigame(ChooseGirl());
                Game.RunUntil(() => Game.Find<MinigameManager>().CurrentMinigameObject == null, 10f, "the minigame's finish");
            }
            Assert.Fail("no object offered " + girl);
            // Assert.Fail throws, so this return is never reached; it only satisfies the method's
            // return type.
            return null;
        }

        // The minigame is won by the player's input (Game.Win); the win label, then the girl's victory window, whose
        // animator reaches its last state.
        private static void WinMinigame(AbstractMinigameController controller)
        {
            // The win label must appear, then the girl's victory window must open and close. Each
            // wait allows 10 s.
            Game.Win(controller);
            Game.RunUntil(() => Game.Find<WinLabelWindow>() != null, 10f, "the win label");
            Game.RunUntil(() => Game.Find<AbstractMinigameVictoryWindow>() != null, 10f, "the girl's victory window");
            Game.RunUntil(() => Game.Find<AbstractMinigameVictoryWindow>() == null, 10f, "the victory window's close");
        }

        [Fact]
        public void TappingMoveScrollsTheGroundAndTheNarratorHurriesUpWhenTapsStop()
        {
            var hud = BootToLevel();
            // On a first start Alyonka is among the location's selected characters.
            Assert.Contains(CharacterTypes.Alyonka, Game.Find<CharacterManager>().GetLocationSelectedCharacters());
            // The quit button is hidden in a first-start level, though it is shown in levels
            // started from the map.
            Assert.False(hud.GetComponentInChildren<QuitButtonController>(true).gameObject.activeSelf);
            // Up to 40 taps, 0.3 s apart, which is 12 s of game time, stopping once the ground has
            // scrolled more than 50 units.
            for (var i = 0; i < 40 && Ground.MovementDistance <= 50f; i++)
            {
                Click<MoveButtonController>(hud);
                Game.Run(0.3f);
            }
            Assert.True(Ground.MovementDistance > 50f, "the ground scrolled " + Ground.MovementDistance);
            // Right after the last tap the hurry-up line has not played; once taps stop, 1.5 s of
            // idle game time is enough for it.
            Assert.DoesNotContain("Narrator_HurryUp", Game.Played);
            Game.Run(1.5f);
            Assert.Contains("Narrator_HurryUp", Game.Played);
        }

        [Fact]
        public void AMinigameRunsFromTheSegmentTriggerThroughTheGirlChoiceToItsFinishAndTheNextSegment()
        {
            var hud = BootToLevel();
            Game.WalkToObject();
            var controller = ChooseGirl();
            // The minigame type picked by the automatic choice maps back, through FairyToDefault,
            // to Alyonka.
            Assert.Equal(CharacterTypes.Alyonka, CharactersToMinigames.GetCharacterType(controller.MinigameType).FairyToDefault());
            // Once the minigame has started the choice window is gone, and the Move button is
            // hidden for the minigame's length.
            Assert.Null(Game.Find<GameCharacterSelectionWindow>());
            Assert.False(hud.GetComponentInChildren<MoveButtonController>(true).gameObject.activeSelf);
            WinMinigame(controller);
            Game.RunUntil(() => Game.Find<MinigameManager>().CurrentMinigameObject == null, 10f, "the minigame's finish");
            // The won minigame's type is recorded in the saved progress.
            Assert.Contains(controller.MinigameType, Data.Progress.MinigamesPlayed);
            Assert.True(hud.GetComponentInChildren<MoveButtonController>(true).gameObject.activeSelf);
            Assert.NotNull(Game.Find<RoadSegmentMarker>());
            // The x position is taken before the tap; after one tap and 0.5 s the ground must have
            // moved to a lower x.
            var x = Ground.transform.position.x;
            Click<MoveButtonController>(hud);
            Game.Run(0.5f);
            Assert.True(Ground.transform.position.x < x, "the ground stays after the minigame");
        }

        // A girl alone (the console's test run: Varya from a Flight, Sneshka from a FireControl, at Hospital; Masha from a Talk
        // at Toska; Alyonka from a Lever at Vizir) plays on: after each of her minigames another object offers her one of
        // another type.
        [Theory]
        [InlineData(MinigameTypes.Flight, 0)]
        [InlineData(MinigameTypes.FireControl, 14)]
        [InlineData(MinigameTypes.Talk, 0, LocationTypes.Toska)]
        [InlineData(MinigameTypes.Lever, 0, LocationTypes.Vizir)]
        public void AGirlAloneGoesOnFromObjectToObjectPastHerSecondMinigame(MinigameTypes first, int seed, LocationTypes track = LocationTypes.Hospital)
        {
            // PlayTo gets the given minigame type under the given seed and track and returns its
            // controller; the first win is played fully.
            WinMinigame(Game.PlayTo(first, seed, track: track));
            var girl = CharactersToMinigames.GetCharacterType(first);
            Game.RunUntil(() => Game.Find<MinigameManager>().CurrentMinigameObject == null, 10f, "the minigame's finish");
            // MovesOn lets the girls walk from the first object to the second, whose minigame is
            // chosen and won automatically.
            Game.MovesOn();
            WinMinigame(ChooseGirl());
            Game.RunUntil(() => Game.Find<MinigameManager>().CurrentMinigameObject == null, 10f, "the minigame's finish");
            Game.WalkToObject();
            // The third object's automatically chosen minigame must belong to the same girl as the
            // first one.
            Assert.Equal(girl, CharactersToMinigames.GetCharacterType(ChooseGirl().MinigameType));
        }

        // The level's reward shows in its window after its minigame (the last) and lights its HUD icon.
        [Fact]
        public void WinningTheLastMinigameEndsTheLevelSavesTheTaskAddsItsItemAndReturnsToTheMap()
        {
            BootToLevelFromMap(GirlsLevel, CharacterTypes.Masha);
            // Slot1 of the HUD collection grid is visible from the start but at half opacity,
            // alpha 0.5; after the reward it must be opaque, alpha 1.
            var icon = Game.Find<CollectionUIController>().transform.Find("Items/Grid/Slot1").GetComponent<Image>();
            Assert.True(icon.gameObject.activeSelf);
            Assert.Equal(0.5f, icon.color.a);
            PlayMinigame();
            PlayMinigame();
            // After the level's first two minigames no reward window has opened.
            Assert.Null(Game.Find<GameCollectionWindow>());
            Game.WalkToObject();
            // Game.Win alone is used here because the steps awaited next are the reward window's
            // open and close.
            Game.Win(ChooseGirl());
            Game.RunUntil(() => Game.Find<GameCollectionWindow>() != null, 10f, "the reward's window");
            Game.RunUntil(() => Game.Find<GameCollectionWindow>() == null, 10f, "the reward window's close");
            Assert.Equal(1f, icon.color.a);
            Game.RunUntil(() => Game.Find<MinigameManager>().CurrentMinigameObject == null, 10f, "the minigame's finish");
            // After the last minigame the girls are tapped on into the VictoryWindowTrigger, which
            // opens the victory window.
            WalkInto<VictoryWindowTrigger>();
            Game.RunUntil(() => Game.Find<VictoryWindow>() != null, 20f, "the victory window");
            var victory = Game.Find<VictoryWindow>();
            // The victory window's Hospital final image is the one shown.
            Assert.True(victory.transform.Find("FinalImages/Hospital").gameObject.activeSelf);
            // A second collection window, for the level's item, comes before the return to the
            // map.
            Game.RunUntil(() => Game.Find<GameCollectionWindow>() != null, 10f, "the level's item");
            Game.RunUntil(() => Game.Find<MapWindow>() != null, 30f, "the map");
            // The saved progress holds item_1 and marks the level's task complete.
            Assert.Contains(Data.Progress.CollectedItems, item => item.ID == "item_1");
            Assert.True(Data.IsTaskComplete(GirlsLevel));
        }

        [Fact]
        public void TheHelpHandComesAfterTheFirstDelayThenAfterTheHelpDelaySinceTheLastTapAndGoesOnTheWin()
        {
            // Level 2's minigame is a lever; its help hand is timed in game time.
            BootToLevelFromMap(2);
            Game.WalkToObject();
            var lever = ChooseGirl();
            var hand = Game.Find<TutorialWindow>().HandController;
            Assert.False(hand.gameObject.activeSelf);
            // The hand must show within 1.2 s of the minigame's start.
            Game.Run(1.2f);
            Assert.True(hand.gameObject.activeSelf);
            // A tap on the lever's collider hides the hand at once.
            Game.TapAt(lever.GetComponentInChildren<ColliderProxy>().transform.position);
            Assert.False(hand.gameObject.activeSelf);
            // At 9 s after the tap the hand is still hidden, and by 10.5 s it is back, so the help
            // delay lies between those two times.
            Game.Run(9f);
            Assert.False(hand.gameObject.activeSelf);
            Game.Run(1.5f);
            Assert.True(hand.gameObject.activeSelf);
            // Winning the minigame hides the hand.
            Game.Win(lever);
            Assert.False(hand.gameObject.activeSelf);
        }

        [Fact]
        public void QuitFromALevelReturnsToTheMap()
        {
            var hud = BootToLevelFromMap(2);
            var quit = hud.GetComponentInChildren<QuitButtonController>(true);
            // In a level started from the map the quit button is shown.
            Assert.True(quit.gameObject.activeSelf);
            Click<QuitButtonController>(hud);
            Game.RunUntil(() => Game.Find<MapWindow>() != null, 30f, "the map");
            Assert.Null(Game.Find<LocationController>());
            // Quitting leaves the location gone and the level's task not complete.
            Assert.False(Data.IsTaskComplete(2));
        }

        [Fact]
        public void TheBossIsFoughtStageByStageThenItsFinalSceneAndTheLevelIsWon()
        {
            BootToLevelFromMap(2);
            Game.WalkToObject();
            var boss = Game.Find<BossMinigameObject>();
            // Both stages belong to the same BossMinigameObject; the second choice opens with no
            // walk between the stages.
            var first = ChooseGirl();
            Assert.Same(boss, first.MinigameObject);
            WinMinigame(first);
            // UnityEngine.Object's == reports a destroyed object as null, so this checks the first
            // stage's controller was destroyed after its win.
            Assert.True(first == null);
            var last = ChooseGirl();
            Assert.Same(boss, last.MinigameObject);
            WinMinigame(last);
            var final = boss.transform.Find("Final");
            // In the boss's Final child only Won is active; Fight and Cat are hidden.
            Assert.True(final.Find("Won").gameObject.activeSelf);
            Assert.False(final.Find("Fight").gameObject.activeSelf || final.Find("Cat").gameObject.activeSelf);
            Game.RunUntil(() => Game.Find<VictoryWindow>() != null, 20f, "the victory window");
            Assert.True(last == null);
        }

        [Fact]
        public void TheKanzlersFinalSceneShowsTheFreedMiceDancingAndClearsTheThrone()
        {
            BootToLevelFromMap(VizirBossLevel);
            Game.WalkToObject();
            var boss = Game.Find<BossMinigameObject>();
            Assert.Equal("VizirBoss", boss.name);
            // A single won minigame is enough to reach this boss's final scene.
            WinMinigame(ChooseGirl());
            var final = boss.transform.Find("Final");
            Assert.True(final.Find("Won").gameObject.activeSelf);
            // None of the four named children of Final is active.
            Assert.DoesNotContain(new[] { "Fight", "MouseKingRoped", "IceCube", "VizirTrone" }, n => final.Find(n).gameObject.activeSelf);
            // Every Animator under Won must be in the dance or jump state on base layer 0.
            Assert.All(final.Find("Won").GetComponentsInChildren<Animator>(), mouse => Assert.True(mouse.GetCurrentAnimatorStateInfo(0).IsName("dance") || mouse.GetCurrentAnimatorStateInfo(0).IsName("jump")));
            Game.RunUntil(() => Game.Find<VictoryWindow>() != null, 20f, "the victory window");
        }

        [Fact]
        public void TheChasedObjectLeadsTheGirlsThenRunsAwayAtTheFinishAndTheLevelIsWon()
        {
            var hud = BootToLevelFromMap(3);
            var chase = Game.Find<ChaseUIController>();
            var runner = Game.Find<ChaseObject>().Character;
            // The chased character is visible from the level's start.
            Assert.True(runner.gameObject.activeSelf);
            WalkInto<RunawayChaseFinishBehaviour>();
            // 1.6 s after the girls enter the finish trigger, the chase bar shows the character at
            // its end, position 1.
            Game.Run(1.6f);
            Assert.Equal(1f, chase.GetNormalizedCharacterPosition());
            Game.RunUntil(() => Game.Find<VictoryWindow>() != null, 20f, "the victory window");
        }

        [Theory]
        [InlineData(CharacterTypes.Alyonka, typeof(MinigameVictoryWindowAlyonka))]
        [InlineData(CharacterTypes.Masha, typeof(MinigameVictoryWindowMasha))]
        [InlineData(CharacterTypes.Sneshka, typeof(MinigameVictoryWindowSnejka))]
        [InlineData(CharacterTypes.Varya, typeof(MinigameVictoryWindowVarya))]
        public void AWonMinigameShowsTheWinLabelThenItsGirlsVictoryWindow(CharacterTypes girl, Type window)
        {
            // Alyonka is the level's own girl; Masha joins her.
            BootToLevelFromMap(GirlsLevel, girl == CharacterTypes.Alyonka ? CharacterTypes.Masha : girl);
            WalkToAChoiceOf(girl);
            // ChooseGirl taps the named girl's button when the window becomes interactable.
            var controller = ChooseGirl(girl);
            Assert.Equal(girl, CharactersToMinigames.GetCharacterType(controller.MinigameType).FairyToDefault());
            Game.Win(controller);
            Game.RunUntil(() => Game.Find<WinLabelWindow>() != null, 10f, "the win label");
            Game.RunUntil(() => Game.Find<AbstractMinigameVictoryWindow>() != null, 10f, "the girl's victory window");
            // IsType needs the exact type of the open window, so a subclass would fail.
            Assert.IsType(window, Game.Find<AbstractMinigameVictoryWindow>());
            // Once the victory window is open the win label is gone.
            Assert.Null(Game.Find<WinLabelWindow>());
        }

        [Fact]
        public void TheBackKeyQuitsALevelEvenDuringAMinigame()
        {
            BootToLevelFromMap(2);
            Game.WalkToObject();
            ChooseGirl();
            // Escape is pressed while the minigame runs.
            Input.SetKeyDown(KeyCode.Escape);
            Game.RunUntil(() => Game.Find<MapWindow>() != null, 30f, "the map");
            // On the map the MinigameManager is gone along with the level, and the task is not
            // complete.
            Assert.Null(Game.Find<MinigameManager>());
            Assert.False(Data.IsTaskComplete(2));
        }

        // The girls pass the segment after which the chase's finish trigger is placed, and reach it.
        private static void ReachChaseFinish() => WalkInto<AbstractChaseFinishBehaviour>();

        // The player taps on until the level is won.
        private static void TapUntilWon(GameHUD hud)
        {
            // At most 60 taps, 0.25 s apart, which is 15 s of game time, stopping as soon as a
            // LevelWinWindow appears.
            for (var i = 0; i < 60 && Game.Find<LevelWinWindow>() == null; i++)
            {
                Click<MoveButtonController>(hud);
                Game.Run(0.25f);
            }
            Assert.NotNull(Game.Find<LevelWinWindow>());
        }

        [Fact]
        public void AChasedownFinishIsWonOnlyByTappingFastEnoughToCatchUp()
        {
            var hud = BootToLevelFromMap(4);
            ReachChaseFinish();
            // Four seconds with no taps after the finish does not win the level; only the taps in
            // TapUntilWon catch up.
            Game.Run(4f);
            Assert.Null(Game.Find<LevelWinWindow>());
            TapUntilWon(hud);
        }

        [Fact]
        public void AChasedownIconFinishShowsTheChasedObjectsVictoryIconOnTheCatch()
        {
            var hud = BootToLevelFromMap(7);
            // The chase UI's Icon image is hidden before and at the finish, and is shown only on
            // the catch.
            var icon = Game.Find<ChaseUIController>().transform.Find("Icon").GetComponent<Image>();
            var chased = Game.Find<ChaseObject>();
            Assert.False(icon.gameObject.activeSelf);
            ReachChaseFinish();
            Assert.False(icon.gameObject.activeSelf);
            TapUntilWon(hud);
            Assert.True(icon.gameObject.activeSelf);
            // The icon takes the chased object's VictoryImage sprite.
            Assert.Same(chased.VictoryImage, icon.sprite);
        }

        [Fact]
        public void AChasedownSelectiveFinishFirstRunsAwayDroppingAPartThenIsCaughtByTapping()
        {
            var hud = BootToLevelFromMap(8);
            var chase = Game.Find<ChaseUIController>();
            // The Cart child of the chased character is the part that is dropped.
            var part = Game.Find<ChaseObject>().Character.Find("Cart").gameObject;
            ReachChaseFinish();
            // One tap at the finish; the cart is still shown after 1 s and hidden by 1.6 s.
            Click<MoveButtonController>(hud);
            Game.Run(1f);
            Assert.True(part.activeSelf);
            Game.Run(0.6f);
            Assert.False(part.activeSelf);
            // After the drop the chased object sits at the bar's end, and the level is won only by
            // further taps.
            Assert.Equal(1f, chase.GetNormalizedCharacterPosition());
            Assert.Null(Game.Find<LevelWinWindow>());
            TapUntilWon(hud);
        }

        [Fact]
        public void ARunawayDiscoverFinishLeavesATraceOnTheGroundThatIsWonWhenTheGirlsReachIt()
        {
            var hud = BootToLevelFromMap(9);
            var chased = Game.Find<ChaseObject>();
            ReachChaseFinish();
            Game.Run(1.6f);
            // By 1.6 s after the finish the chased character is hidden and its DiscoverObject is
            // shown.
            Assert.False(chased.Character.gameObject.activeSelf);
            Assert.True(chased.DiscoverObject.gameObject.activeSelf);
            // The trace is parented to the location's GroundTransform, so it moves with that
            // transform.
            Assert.Same(Game.Find<LocationController>().GroundTransform, chased.DiscoverObject.parent);
            // Two more seconds without taps does not win the level; the girls must be tapped up to
            // the trace.
            Game.Run(2f);
            Assert.Null(Game.Find<LevelWinWindow>());
            TapUntilWon(hud);
        }

        [Fact]
        public void ACollectionTaskMarksItsRewardsOnTheProgressBar()
        {
            var hud = BootToLevelFromMap(CollectionLevel);
            // The progress bar's Item1 handle is shown, and its image uses the sprite named
            // hospital_key.
            var handle = hud.transform.Find("ProgressBar/Item1");
            Assert.True(handle.gameObject.activeSelf);
            Assert.Equal("hospital_key", handle.GetComponentInChildren<Image>().sprite.name);
        }
    }
}
