/*
 * Drives the menu screens end to end: it boots the game with prepared saved progress, steps
 * simulated time, clicks or drags the UI components it finds, then checks which windows exist,
 * which buttons are visible, and what was saved to prefs and progress. Most tests start through
 * BootToMap, which seeds progress and waits for the map window and the main menu bar; ChooseTask
 * and OpenSelection build on it to reach character selection. Resolve reads bound managers and
 * persisted data directly, so the tests can check what the UI wrote. A window variable compared
 * with null relies on Unity's destroyed-object equality, so it turns true once that window is
 * destroyed.
 */
using System.Linq;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.CharacterSelection;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Collection;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Level;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Market;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Map;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.MainMenu;
using DRARITEC.PatrolQuest.Assets.Scripts;
using DRARITEC.PatrolQuest.Assets.Scripts.Build;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.AudioManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Options;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Options.ButtonControllers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Options.ToggleControllers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ParentalControl;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Common;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Message;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Message.Blocks;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Message.Blocks.Buttons;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Message.Blocks.Images;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Restart;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Shop;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using UnityDI.SceneObjectBinding;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityUi.Localization;

namespace PatrolQuest.Tests
{
    // The menus, each from the program's start: a start with the data a game leaves once level 1
    // is won (a second start) opens the map.
    public class MenuTests
    {
        /// <summary>
        /// Waits up to 30 seconds of game time for both the map window and the main menu
        /// controller, because Bar looks the bar's buttons up under the window. The settle run then
        /// lets whatever the start arms (rank window, rating query, restart popup) appear; tests
        /// that must catch a window as it opens pass 0.
        /// </summary>
        private static MapWindow BootToMap(PlayerProgress progress = null, float settle = 3f, bool outroSeen = false)
        {
            // The null default is replaced here because an object default can't be a parameter
            // constant; task 1 complete is the state after winning level 1.
            Game.BootSaved(progress ?? new PlayerProgress { TaskIdComplete = { 1 } }, outroSeen);
            Game.RunUntil(() => Game.Find<MapWindow>() != null && Game.Find<MainMenuUIController>() != null, 30f, "the map window");
            Game.Run(settle);
            return Game.Find<MapWindow>();
        }

        // Every level the tasks container ships (all won: the game is completed).
        private static System.Collections.Generic.List<int> AllLevels() =>
            System.Text.RegularExpressions.Regex.Matches(System.IO.File.ReadAllText(System.IO.Path.Combine(Game.Assets, "Config", "TasksContainer.json")), "\"_levelID\":\\s*(\\d+)")
                .Select(m => int.Parse(m.Groups[1].Value)).ToList();

        /// <summary>
        /// Asks the scene builder for a bound instance, used to inspect managers and persisted data
        /// directly instead of through the UI.
        /// </summary>
        private static T Resolve<T>() => ExtendedSceneObject.Builder.Resolve<T>();

        private static void Click(Component c) => Game.Click(c);

        /// <summary>
        /// Both lookups include inactive children, so a hidden button is still found and its
        /// activeSelf can be asserted false.
        /// </summary>
        private static T Bar<T>(Component window) where T : Component => window.GetComponentInChildren<MainMenuUIController>(true).GetComponentInChildren<T>(true);

        // Opens the gate from the options button; returns the button of the symbol it asks for
        // (right) or of another symbol.
        private static ParentalControlWindowButtonController OpenGate(MapWindow map, bool right)
        {
            // The options button on the bar opens the parental gate first, not the options window.
            Click(Bar<MainMenuOptionsButtonController>(map));
            return Game.GateSymbol(right);
        }

        // Clicks a task on the map (its button's animator plays the activation to its event), then
        // waits for character selection.
        private static CharacterSelectionWindow ChooseTask(MapTask task)
        {
            // The click only starts the task button's activation animation; selection opens from
            // its event, hence the wait, and the extra 1.5 s lets the window settle before slots
            // are read.
            Click(task);
            Game.RunUntil(() => Game.Find<CharacterSelectionWindow>() != null, 10f, "character selection");
            Game.Run(1.5f);
            return Game.Find<CharacterSelectionWindow>();
        }

        [Fact]
        public void MainMenuBarOnTheMapShowsItsButtonsOpensTheGateAndQuitsOnBack()
        {
            var map = BootToMap();
            // On the map the bar shows Back and Options while Buy stays hidden.
            Assert.True(Bar<MainMenuBackButtonController>(map).gameObject.activeSelf);
            Assert.True(Bar<MainMenuOptionsButtonController>(map).gameObject.activeSelf);
            Assert.False(Bar<MainMenuBuyButtonController>(map).gameObject.activeSelf);
            Click(Bar<MainMenuOptionsButtonController>(map));
            // The gate appears in the same step as the click, before any time is run.
            Assert.NotNull(Game.Find<ParentalControlWindow>());
            Game.Run(1f);
            Click(Game.Find<ParentalControlWindow>().GetComponentInChildren<ParentalControlWindowExitButtonController>());
            Game.Run(1f);
            // The exit button closes the gate and leaves the map in place.
            Assert.Null(Game.Find<ParentalControlWindow>());
            Click(Bar<MainMenuBackButtonController>(map));
            // Back on the map, with no window above it, sets Engine.Quitting.
            Assert.True(Engine.Quitting);
        }

        [Fact]
        public void OptionsBehindTheGateKeepTogglesAndOpenLinks()
        {
            var map = BootToMap();
            // The right symbol is pressed and never released: 2.5 s exceeds the 2-second hold the
            // gate shows, so options open on the hold alone.
            OpenGate(map, true).OnPointerDown(new PointerEventData());
            Game.Run(2.5f);
            var options = Game.Find<OptionsWindow>();
            Assert.NotNull(options);
            // The label shows the build version as the game's build reports it.
            Assert.Equal("1.0.0", options.GetComponentInChildren<BuildVersionLabel>().GetComponent<Text>().text);
            Click(options.GetComponentInChildren<MusicToggle>());
            Click(options.GetComponentInChildren<VoiceToggle>());
            Game.Run(1f);
            // With music and voice both toggled off, one second later no audio source under the
            // AudioManager is still looping, so the background music has stopped.
            var audio = Resolve<AudioManager>();
            Assert.DoesNotContain(audio.GetComponentsInChildren<AudioSource>(), s => s.loop);
            Click(options.GetComponentInChildren<PrivacyPolicyButton>());
            Click(options.GetComponentInChildren<SupportButton>());
            // OpenedUrls records the privacy page and the support mail link in the order of the
            // clicks.
            Assert.Equal(new[] { "http://studio.example/privacy/", "mailto:support@studio.example" }, Engine.OpenedUrls);
            // The read defaults to 1, so a missing key fails the check; only a stored 0 passes,
            // for music and for sound alike.
            Assert.Equal(0, PlayerPrefs.GetInt("IsMusicEnabled", 1));
            Assert.Equal(0, PlayerPrefs.GetInt("IsSoundEnabled", 1));
            // Back on the options window closes only that window; 0.1 s lets the destruction
            // happen before the destroyed-object null check.
            Click(Bar<MainMenuBackButtonController>(options));
            Game.Run(0.1f);
            Assert.True(options == null);
            // The game's own music and sounds stay off: the rank button's click and the rank window's menu music.
            Click(Game.Find<MapWindow>().GetComponentInChildren<RankButtonController>());
            Game.Run(0.1f);
            // The rank window opens with the toggles off and must not start its menu music.
            Assert.NotNull(Game.Find<RankWindow>());
            Assert.DoesNotContain(audio.GetComponentsInChildren<AudioSource>(), s => s.loop);
            // The MenuSFX source, which would play the rank button's click, must stay silent.
            Assert.False(GameObject.Find("MenuSFX").GetComponent<AudioSource>().isPlaying);
        }

        [Fact]
        public void GateHeldForTheConfiguredTimeOpensOptions()
        {
            var map = BootToMap();
            var symbol = OpenGate(map, true);
            // The gate's text shows the hold time, which contains the 2 that the timing below
            // relies on.
            Assert.Contains("2", Game.Find<ParentalControlWindow>().GetComponentInChildren<Text>().text);
            // Held for 1.5 s options are still closed; another 0.6 s brings the hold to 2.1 s,
            // past the 2 s, and options open.
            symbol.OnPointerDown(new PointerEventData());
            Game.Run(1.5f);
            Assert.Null(Game.Find<OptionsWindow>());
            Game.Run(0.6f);
            Assert.NotNull(Game.Find<OptionsWindow>());
        }

        [Fact]
        public void GateFailsOnAWrongSymbolOrAnEarlyRelease()
        {
            var map = BootToMap();
            // Collects each result the gate reports, in order, across both attempts.
            var results = new System.Collections.Generic.List<bool>();
            var wrong = OpenGate(map, false);
            // A subscription is made after each OpenGate because every opening creates a new gate
            // window with its own observable.
            Game.Find<ParentalControlWindow>().ParentalControlResultObservable.Subscribe(results.Add);
            wrong.OnPointerDown(new PointerEventData());
            // Holding a wrong symbol for 2.5 s closes the gate and reports false.
            Game.Run(2.5f);
            Assert.Null(Game.Find<ParentalControlWindow>());
            var right = OpenGate(map, true);
            Game.Find<ParentalControlWindow>().ParentalControlResultObservable.Subscribe(results.Add);
            right.OnPointerDown(new PointerEventData());
            Game.Run(1f);
            // The right symbol released after 1 s, short of 2 s, also reports false, so exactly
            // two false results arrive and options stay closed.
            right.OnPointerUp(new PointerEventData());
            Game.Run(2f);
            Assert.Equal(new[] { false, false }, results);
            Assert.Null(Game.Find<OptionsWindow>());
        }

        // The rating prompt a won level arms (yes/no popups), then the market's Apps tapped offline (a popup with its yes block).
        [Fact]
        public void MessagePopUpAnswersYesOnItsYesBlockAndCancelOnBackOrBackdrop()
        {
            // IsRatingRequestReady arms the rating query, which the settle run lets appear on the
            // map.
            BootToMap(new PlayerProgress { TaskIdComplete = { 1 }, IsRatingRequestReady = true });
            var query = Game.Find<MessagePopUp>();
            // No closes the query and leads to the feedback request, not the rating one.
            Click(query.GetComponentInChildren<NoButton>());
            Game.Run(0.1f);
            Assert.True(query == null);
            var feedback = Game.Find<MessagePopUp>();
            // The text is compared through Localization.Get of its source key, so the check holds
            // whatever language is active.
            Assert.Equal(Localization.Get("Расскажите, пожалуйста, нам, что вы думаете об игре."), feedback.GetComponentInChildren<MessageBlock>().GetComponentInChildren<Text>().text);
            // Back cancels, which the prompt takes as a decline: no mail, and it stops.
            Click(Bar<MainMenuBackButtonController>(feedback));
            Game.Run(0.1f);
            Assert.True(feedback == null);
            Assert.Empty(Engine.OpenedUrls);
            // ReviewShow is read with a default of true; only a stored false passes, which shows
            // the decline stopped later prompts.
            Assert.False(Resolve<PersistentData>().GetBool("ReviewShow", true));
            // Going offline makes the market's Apps tap raise the no-connection popup; finally
            // restores reachability so later steps and tests are not left offline.
            Application.internetReachability = NetworkReachability.NotReachable;
            try
            {
                // The same popup is closed once through its backdrop and once through its single
                // Yes button.
                foreach (var yes in new[] { false, true })
                {
                    Click(Game.Find<MarketWindow>().transform.Find("Apps"));
                    var popUp = Game.Find<MessagePopUp>();
                    // The No button exists in this popup but is inactive, so it is searched with
                    // inactive children included.
                    Assert.False(popUp.GetComponentInChildren<NoButton>(true).gameObject.activeInHierarchy);
                    Click(yes ? popUp.GetComponentsInChildren<YesButton>().Single() : popUp.GetComponentInChildren<BackgroundBackButton>());
                    Game.Run(0.1f);
                    Assert.True(popUp == null);
                }
            }
            finally
            {
                Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            }
        }

        [Fact]
        public void GameCompletedPlaysTheOutroThenRestartResetsProgressAndReplaysTheIntro()
        {
            // With every level won and three girls owned, arrival plays the final video and then
            // raises the restart popup, awaited for up to 20 s.
            BootToMap(new PlayerProgress { TaskIdComplete = AllLevels(), AvailableCharacters = { CharacterTypes.Alyonka, CharacterTypes.Masha, CharacterTypes.Varya } });
            Game.RunUntil(() => Game.Find<RestartPopup>() != null, 20f, "the restart popup");
            var data = Resolve<PersistentData>();
            // Watching the video to its end sets IsFinalVideoWatched in persisted data.
            Assert.True(data.IsFinalVideoWatched);
            // The market panel hidden for the video shows again.
            Assert.NotNull(Game.Find<MarketWindow>());
            // Restart clears completed tasks at once but keeps the three owned characters, and
            // sets IsFirstStart so the intro runs again.
            Click(Game.Find<RestartPopup>().GetComponentInChildren<RestartButton>());
            Assert.Empty(data.Progress.TaskIdComplete);
            Assert.Equal(3, data.Progress.AvailableCharacters.Count);
            Assert.True(data.IsFirstStart);
            // The replayed intro ends by selecting level 1.
            Game.RunUntil(() => Resolve<TasksManager>().SelectedTask?.LevelID == 1, 20f, "level 1 after the intro");
        }

        /// <summary>
        /// Builds progress with level 1 won and count collected items named item_1 up to
        /// item_count, each with its rank-checked flag set as given. Unchecked items make the map
        /// open the rank window for the rank they reach.
        /// </summary>
        private static PlayerProgress WithItems(int count, bool rankChecked) => new PlayerProgress
        {
            TaskIdComplete = { 1 },
            CollectedItems = Enumerable.Range(1, count).Select(i => new CollectionItem("item_" + i) { IsNewRankChecked = rankChecked }).ToList()
        };

        [Fact]
        public void NewRankAfterAWonLevelShowsItsFXThenCloses()
        {
            // Settle 0 lets the wait below catch the rank window within 3 s of arrival.
            BootToMap(WithItems(3, false), settle: 0f);
            Game.RunUntil(() => Game.Find<RankWindow>() != null, 3f, "the rank window");
            var rank = Game.Find<RankWindow>();
            // Opening the window marks every collected item as rank checked, so the same rank is
            // not shown again.
            Assert.All(Resolve<PersistentData>().Progress.CollectedItems, item => Assert.True(item.IsNewRankChecked));
            var fx = rank.GetComponentInChildren<RankFXController>();
            // Three items reach the rank whose FX item is 2, matching the Rank2 item awaited
            // below.
            Assert.Equal(2, fx.ItemID);
            var header = rank.GetComponentInChildren<Text>();
            var before = header.text;
            // After the FX the rank's item shows and the header's animation swaps it to the new rank; the window then closes.
            Game.RunUntil(() => rank.GetComponentsInChildren<RankItem>(true).Single(i => i.name == "Rank2").gameObject.activeSelf, 5f, "the new rank's item");
            Game.RunUntil(() => header.text != before, 3f, "the header's swap");
            Game.RunUntil(() => rank == null, 5f, "the rank window's close");
            // Three items stay well below the 21 that the last-rank test uses to make the progress
            // fully ranked.
            Assert.False(Resolve<PersistentData>().Progress.IsFullyRanked);
        }

        [Fact]
        public void CharacterSelectionPrepicksTheTaskGirlAndPlayLoadsTheLevel()
        {
            var map = BootToMap();
            // With level 1 won, the first map task that has a task is level 2.
            var selection = ChooseTask(map.GetComponentsInChildren<MapTask>().First(t => t.CurrentTask != null));
            Assert.Equal(2, Resolve<TasksManager>().SelectedTask.LevelID);
            // The map window is destroyed once selection opens.
            Assert.True(map == null);
            // Choosing the task saves its track, Toska, as the current track.
            Assert.Equal("Toska", Resolve<PersistentData>().Progress.CurrentTrackType.ToString());
            var slots = selection.GetComponentsInChildren<CharacterCarouselSlot>();
            // Level 2 enables only slot1, and the task's girl Alyonka is prepicked into it.
            Assert.Equal(new[] { "slot1" }, slots.Where(x => !x.IsDisabled).Select(x => x.name));
            Assert.Equal(CharacterTypes.Alyonka, slots.Single(x => !x.IsDisabled).CharacterType);
            var play = Bar<MainMenuPlayButtonController>(selection);
            // Play must be both visible and active to be usable.
            Assert.True(play.gameObject.activeSelf && play.IsActive);
            Click(play);
            Game.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Game", 10f, "the game scene");
            // Play hands the selected characters to the CharacterManager, which the game scene
            // then reports.
            Assert.Equal(new[] { CharacterTypes.Alyonka }, Resolve<CharacterManager>().GetLocationSelectedCharacters());
        }

        // Character selection for level 2, its carousel entering its default front state.
        private static CharacterSelectionWindow OpenSelection()
        {
            // The extra 0.2 s lets the carousel reach its default front state before skins or
            // slots are read.
            var map = BootToMap();
            var selection = ChooseTask(map.GetComponentsInChildren<MapTask>().First(t => t.CurrentTask != null));
            Game.Run(0.2f);
            return selection;
        }

        /// <summary>
        /// Skin buttons are matched by object name, inactive ones included, so a hidden Locked
        /// button can still be checked.
        /// </summary>
        private static SkinChangeButtonController SkinButton(Component window, string type) =>
            window.GetComponentsInChildren<SkinChangeButtonController>(true).Single(b => b.name == type);

        [Fact]
        public void SkinsCycleSkippingTheSecretOneAndOnlyTheOwnedOneIsKept()
        {
            var selection = OpenSelection();
            // The slot's girl is its last child: with level 2 both prepicks (the task's girl and the
            // tutorial fill) load into the one free slot.
            var body = selection.GetComponentInChildren<CharacterCarouselSlot>().GetComponentsInChildren<SkinnedMeshRenderer>().Last();
            // SkinsData lists the skins each character owns; Alyonka starts with clothes_00 only.
            var skins = Resolve<PersistentData>().Progress.SkinsData[CharacterTypes.Alyonka];
            Assert.Equal(new[] { "clothes_00" }, skins);
            Assert.False(SkinButton(selection, "Locked").gameObject.activeSelf);
            var seen = new System.Collections.Generic.List<string>();
            // Three Next clicks record the shown material and whether Locked shows: clothes_01 and
            // clothes_02 are locked, then the cycle wraps back to the owned clothes_00.
            for (var i = 0; i < 3; i++)
            {
                Click(SkinButton(selection, "Next"));
                seen.Add(body.material.name + (SkinButton(selection, "Locked").gameObject.activeSelf ? " locked" : ""));
            }
            Assert.Equal(new[] { "clothes_01 locked", "clothes_02 locked", "clothes_00" }, seen);
            // Previous from clothes_00 wraps back to clothes_02.
            Click(SkinButton(selection, "Previous"));
            Assert.Equal("clothes_02", body.material.name);
            // Browsing locked skins never adds them to the owned list.
            Assert.Equal(new[] { "clothes_00" }, skins);
        }

        [Fact]
        public void LockedSkinSwapsPlayForBuyAndSendsToTheShop()
        {
            var selection = OpenSelection();
            Click(SkinButton(selection, "Next"));
            Game.Run(0.1f);
            // Showing a locked skin hides Play and shows Buy in its place.
            Assert.False(Bar<MainMenuPlayButtonController>(selection).gameObject.activeSelf);
            Assert.True(Bar<MainMenuBuyButtonController>(selection).gameObject.activeSelf);
            // Locked opens the shop with its VaryaCard shown and its SnejkaCard hidden.
            Click(SkinButton(selection, "Locked"));
            var shop = Game.Find<ShopWindow>();
            Assert.NotNull(shop);
            Assert.True(shop.transform.Find("VaryaCard").gameObject.activeSelf);
            Assert.False(shop.transform.Find("SnejkaCard").gameObject.activeSelf);
        }

        // Level 5 takes a second girl: a swipe turns the carousel to another slot, and a locked girl's card dragged down
        // into the free slot swaps Play for Buy; her LockedGirl button opens the shop on her card.
        [Fact]
        public void ASwipeTurnsTheCarouselAndALockedGirlInTheFreeSlotLeadsToTheShop()
        {
            // With levels 1 and 2 won, the map offers level 5, picked by its LevelID.
            var map = BootToMap(new PlayerProgress { TaskIdComplete = { 1, 2 } });
            var selection = ChooseTask(map.GetComponentsInChildren<MapTask>().First(t => t.CurrentTask != null && t.CurrentTask.LevelID == 5));
            var carousel = selection.GetComponentInChildren<CarouselAnimatorController>();
            var first = carousel.CurrentSlotName;
            var swipe = selection.GetComponentInChildren<CharacterSelectionSwipeController>();
            // Only the begin and end positions are sent: a 600 px leftward drag counts as a swipe,
            // and 1.5 s lets the carousel finish turning.
            swipe.OnBeginDrag(new PointerEventData { position = new Vector2(1200, 500) });
            swipe.OnEndDrag(new PointerEventData { position = new Vector2(600, 500) });
            Game.Run(1.5f);
            Assert.NotEqual(first, carousel.CurrentSlotName);
            var varya = selection.GetComponentsInChildren<SelectCharacterButtonController>().Single(c => c.CharacterType == CharacterTypes.Varya);
            // Varya's card is dragged 200 px down, from y 300 to y 100, which drops her into the
            // free slot.
            varya.OnBeginDrag(new PointerEventData { position = new Vector2(100, 300) });
            varya.OnEndDrag(new PointerEventData { position = new Vector2(100, 100) });
            Game.Run(1.5f);
            Assert.True(Bar<MainMenuBuyButtonController>(selection).gameObject.activeSelf);
            Click(SkinButton(selection, "LockedGirl"));
            Assert.True(Game.Find<ShopWindow>().transform.Find("VaryaCard").gameObject.activeSelf);
        }

        // A girl placed in level 5's free slot is taken out again by a tap on her card and by a swipe up on her slot (the
        // drag from top to bottom, which the slot names Up): her outro ends, the slot empties and, with the locked girl gone,
        // Play comes back.
        [Fact]
        public void APlacedGirlIsTakenOutByATapOnHerCardAndByASwipeUpOnHerSlot()
        {
            var map = BootToMap(new PlayerProgress { TaskIdComplete = { 1, 2 } });
            var selection = ChooseTask(map.GetComponentsInChildren<MapTask>().First(t => t.CurrentTask != null && t.CurrentTask.LevelID == 5));
            var varya = selection.GetComponentsInChildren<SelectCharacterButtonController>().Single(c => c.CharacterType == CharacterTypes.Varya);
            var slots = selection.GetComponentsInChildren<CharacterCarouselSlot>().Where(x => !x.IsDisabled).ToArray();
            // Both take-out actions run in turn on the same selection, and each pass first places
            // Varya again, so the second pass also shows she can be placed after removal.
            foreach (var takeOut in new System.Action<CharacterCarouselSlot>[]
            {
                slot => Game.Click(varya),
                slot =>
                {
                    // The swipe runs on the slot's RotateSlot from y 700 to y 400, a 300 px change
                    // on the same x.
                    slot.RotateSlot.OnBeginDrag(new PointerEventData { position = new Vector2(960, 700) });
                    slot.RotateSlot.OnEndDrag(new PointerEventData { position = new Vector2(960, 400) });
                }
            })
            {
                varya.OnBeginDrag(new PointerEventData { position = new Vector2(100, 300) });
                varya.OnEndDrag(new PointerEventData { position = new Vector2(100, 100) });
                Game.Run(1.5f);
                // The slot is found after placement because which enabled slot takes her is left
                // to the carousel.
                var slot = slots.Single(x => x.CharacterType == CharacterTypes.Varya);
                Assert.True(Bar<MainMenuBuyButtonController>(selection).gameObject.activeSelf);
                takeOut(slot);
                // Two seconds cover her outro before the slot is checked empty and Play is checked
                // back.
                Game.Run(2f);
                Assert.True(slot.IsEmpty);
                var play = Bar<MainMenuPlayButtonController>(selection);
                Assert.True(play.gameObject.activeSelf && play.IsActive);
            }
        }

        // The popup hides its Back, so neither a tap nor the back key leaves it.
        [Fact]
        public void GameCompletedWithTheOutroSeenGoesStraightToRestartWithNoWayBack()
        {
            // With the outro already seen, the restart popup is up as soon as the map settles.
            BootToMap(new PlayerProgress { TaskIdComplete = AllLevels() }, outroSeen: true);
            var restart = Game.Find<RestartPopup>();
            Assert.NotNull(restart);
            Assert.False(Bar<MainMenuBackButtonController>(restart).gameObject.activeSelf);
            // A simulated Escape neither quits nor closes the popup.
            Input.SetKeyDown(KeyCode.Escape);
            Game.Run(0.1f);
            Assert.False(Engine.Quitting);
            Assert.True(restart != null);
            // The fader shown over the map goes again, so the popup is not behind it.
            Assert.Equal(0f, Resolve<FaderManager>().GetComponentInChildren<Image>().color.a);
        }

        [Fact]
        public void MapSwipeAndRotateButtonsTurnTheGlobeToTheNextLocationAndSaveIt()
        {
            var map = BootToMap();
            var swipe = map.GetComponentInChildren<MapSwipeController>();
            // A 200 px leftward drag turns the globe to the next location, Hospital, and 3 s lets
            // the turn finish before the saved track is read.
            swipe.OnBeginDrag(new PointerEventData { position = new Vector2(300, 100) });
            swipe.OnEndDrag(new PointerEventData { position = new Vector2(100, 100) });
            Game.Run(3f);
            Assert.Equal("Hospital", Resolve<PersistentData>().Progress.CurrentTrackType.ToString());
            // Only one MapBackground remains, and it belongs to the new location.
            Assert.Equal(new[] { "Hospital" }, map.GetComponentsInChildren<MapBackground>().Select(b => b.LocationID));
            // RotateLeft turns the globe back to Toska, and the saved track follows.
            Click(map.GetComponentsInChildren<MapButtonRotator>().Single(b => b.name == "RotateLeft"));
            Game.Run(3f);
            Assert.Equal("Toska", Resolve<PersistentData>().Progress.CurrentTrackType.ToString());
        }

        [Fact]
        public void LastRankMarksTheProgressFullyRankedAndTheRankButtonThenShowsTheTopRank()
        {
            // Twenty-one unchecked items reach the last rank: the window is open on arrival and
            // IsFullyRanked is already set.
            BootToMap(WithItems(21, false));
            var rank = Game.Find<RankWindow>();
            Assert.NotNull(rank);
            Assert.True(Resolve<PersistentData>().Progress.IsFullyRanked);
            Game.RunUntil(() => rank == null, 10f, "the rank window's close");
            // The next start shows no rank window: the rank was seen.
            Game.Boot(keepData: true);
            Game.RunUntil(() => Game.Find<MapWindow>() != null, 30f, "the map window");
            Game.Run(3f);
            Assert.Null(Game.Find<RankWindow>());
            Click(Game.Find<MapWindow>().GetComponentInChildren<RankButtonController>());
            rank = Game.Find<RankWindow>();
            // The rank button opens the window on the top rank, whose header reads Level 8.
            Assert.Equal("Level 8", rank.GetComponentInChildren<Text>().text);
            Click(Bar<MainMenuBackButtonController>(rank));
            Game.Run(0.1f);
            Assert.True(rank == null);
        }

        // Six items, the window's third not among them and its second new: its reveal brings the count to the first step.
        [Fact]
        public void CollectionCatAndProgressStepFollowTheCollectedCount()
        {
            // Seven items minus the one at index 2 (item_3) leave six; every item but item_2 is
            // marked shown, so item_2 is the only new one.
            var progress = WithItems(7, true);
            progress.CollectedItems.RemoveAt(2);
            progress.CollectedItems.Where(i => i.ID != "item_2").ToList().ForEach(i => i.MarkAsShown());
            var map = BootToMap(progress);
            Click(Bar<MainMenuCollectionButtonController>(map));
            Game.Run(0.1f);
            var collection = Game.Find<CollectionWindow>();
            Assert.NotNull(collection);
            Assert.True(map == null);
            var items = collection.GetComponentsInChildren<CollectionWindowItem>(true);
            // The first two window items show and the third stays hidden.
            Assert.Equal(new[] { true, true, false }, items.Select(i => i.gameObject.activeSelf));
            // Opening the window clears the unshown flag on every collected item.
            Assert.All(Resolve<PersistentData>().Progress.CollectedItems, i => Assert.False(i.UnshownOnCollectionWindow));
            var steps = collection.GetComponentsInChildren<CollectionWindowProgressBarItem>();
            // All three step highlights start transparent; after 3 s of the reveal only the first
            // is lit.
            Assert.Equal(new[] { 0f, 0f, 0f }, steps.Select(x => x.transform.Find("Active").GetComponent<Image>().color.a));
            Game.Run(3f);
            Assert.Equal(new[] { 1f, 0f, 0f }, steps.Select(x => x.transform.Find("Active").GetComponent<Image>().color.a));
            var bar = collection.GetComponentInChildren<Slider>();
            // The bar ends at 3 of 3, and the cat's fill state is 1, the first step.
            Assert.Equal((3f, 3f), (bar.value, bar.maxValue));
            Assert.Equal(1, collection.GetComponentInChildren<CollectionWindowCatController>().GetComponent<Animator>().GetInteger("CollectionFillState"));
            // Back on the collection window returns to a new map window.
            Click(Bar<MainMenuBackButtonController>(collection));
            Game.Run(0.5f);
            Assert.True(collection == null);
            Assert.NotNull(Game.Find<MapWindow>());
        }

        [Fact]
        public void CharacterSelectionBackReturnsToTheMap()
        {
            // Back from selection destroys it and brings back a map window.
            var map = BootToMap();
            var selection = ChooseTask(map.GetComponentsInChildren<MapTask>().First(t => t.CurrentTask != null));
            Click(Bar<MainMenuBackButtonController>(selection));
            Game.Run(0.1f);
            Assert.True(selection == null);
            Assert.NotNull(Game.Find<MapWindow>());
            // The globe stands on the task's track: once its pointer has shown, the task is tapped
            // again, back from selection, after a swipe away and back, and after a restart.
            CharacterSelectionWindow TapTask()
            {
                // The 4 s run lets the globe stand on the task's track and its pointer show before
                // the tap; the track is checked before tapping level 2.
                Game.Run(4f);
                Assert.Equal("Toska", Resolve<PersistentData>().Progress.CurrentTrackType.ToString());
                Game.Click(Game.Find<MapWindow>().GetComponentsInChildren<MapTask>().First(t => t.CurrentTask?.LevelID == 2));
                Game.RunUntil(() => Game.Find<CharacterSelectionWindow>() != null, 10f, "character selection");
                return Game.Find<CharacterSelectionWindow>();
            }
            Click(Bar<MainMenuBackButtonController>(TapTask()));
            var swipe = Game.Find<MapWindow>().GetComponentInChildren<MapSwipeController>();
            Game.Run(4f);
            // A 200 px leftward drag moves the globe off Toska; the reverse drag brings it back,
            // and TapTask's 4 s run covers that turn.
            swipe.OnBeginDrag(new PointerEventData { position = new Vector2(300, 100) });
            swipe.OnEndDrag(new PointerEventData { position = new Vector2(100, 100) });
            Game.Run(3f);
            Assert.NotEqual("Toska", Resolve<PersistentData>().Progress.CurrentTrackType.ToString());
            swipe.OnBeginDrag(new PointerEventData { position = new Vector2(100, 100) });
            swipe.OnEndDrag(new PointerEventData { position = new Vector2(300, 100) });
            TapTask();
            // After a reboot that keeps the data, the globe again stands on Toska and the task can
            // be tapped.
            Game.Boot(keepData: true);
            Game.RunUntil(() => Game.Find<MapWindow>() != null, 30f, "the map window");
            TapTask();
        }

        // A link in the market's page followed once the connection is lost.
        [Fact]
        public void MessagePopUpAsAnImagePopUpShowsOnlyThatImageWithItsYesBlock()
        {
            // Servers are started before boot because the market's web view must show before its
            // link is followed.
            Game.StartServers();
            BootToMap();
            Click(Game.Find<MarketWindow>().transform.Find("Apps"));
            Game.RunUntil(() => Game.Find<UniWebView>()?.IsShown == true, 10f, "the market web view");
            Application.internetReachability = NetworkReachability.NotReachable;
            try
            {
                // Following the app link while offline raises a popup with only the no-connection
                // image and its message block hidden; Yes closes it without opening any URL.
                Game.Find<UniWebView>().FollowLink("uniwebview://com.example.showcase");
                var popUp = Game.Find<MessagePopUp>();
                Assert.Equal(new[] { "NoConnectionImage" }, popUp.GetComponentsInChildren<MessagePopUpImage>().Select(i => i.name));
                Assert.False(popUp.GetComponentInChildren<MessageBlock>(true).gameObject.activeSelf);
                Click(popUp.GetComponentsInChildren<YesButton>().Single());
                Game.Run(0.1f);
                Assert.True(popUp == null);
                Assert.Empty(Engine.OpenedUrls);
            }
            finally
            {
                Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            }
        }

        [Fact]
        public void EscapeClicksTheBackButtonOfTheTopmostWindowOnly()
        {
            var map = BootToMap();
            // The gate is held through to open options above the map.
            OpenGate(map, true).OnPointerDown(new PointerEventData());
            Game.Run(2.5f);
            var options = Game.Find<OptionsWindow>();
            // Escape closes only the topmost window, options: the map stays and the game does not
            // quit.
            Input.SetKeyDown(KeyCode.Escape);
            Game.Run(0.1f);
            Assert.True(options == null);
            Assert.False(Engine.Quitting);
            Assert.NotNull(Game.Find<MapWindow>());
        }
    }
}
