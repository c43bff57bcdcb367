/*
 * Drives the whole game through the Game helper and checks what each action leaves behind. Actions
 * are boots with or without kept data, runs of frames, and clicks and taps. The results are read
 * back from services resolved through the builder, from PlayerPrefs, from the session log files
 * under the persistent path, and from audio sources found by name. Within one test, PlayerPrefs
 * and the log folder carry state from one boot to the next, so checks of saved data come after a
 * Game.Boot(keepData: true). Tests that change static switches (permission refusals, system
 * language, console output) restore them in finally, so the following tests start from the
 * defaults.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DRARITEC.PatrolQuest.Assets.Scripts;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.AudioManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.LoadingManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.LocationManagement.Controllers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.CharacterSelection;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI.HUD.Common;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.MainMenu;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Map;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Options;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Options.ToggleControllers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ParentalControl;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Restart;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.VictoryUI;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using DRARITEC.PatrolQuest.Utility.DeveloperConsole;
using Fabric.Crashlytics;
using UniRx;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PatrolQuest.Tests
{
    // Saving, logs, the developer console, audio and loading.
    public class SystemTests
    {
        /// <summary>
        /// Tests call this again after every boot, as the restart tests do with loaded, rather than
        /// reusing an instance resolved before the reboot.
        /// </summary>
        private static T Resolve<T>() => ExtendedSceneObject.Builder.Resolve<T>();

        /// <summary>
        /// GameObject.Find returns null when no active object has that name, so this throws instead
        /// of returning null. Callers use it only once the scene holding that source is up.
        /// </summary>
        private static AudioSource Source(string type) => GameObject.Find(type).GetComponent<AudioSource>();

        /// <summary>
        /// Reads AudioManager's private _mixer field by reflection so the tests can compare
        /// activeSnapshot names. If that field is renamed, GetField returns null and this line
        /// throws.
        /// </summary>
        private static UnityEngine.Audio.AudioMixer Mixer(AudioManager audio) => (UnityEngine.Audio.AudioMixer)typeof(AudioManager).GetField("_mixer", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(audio);

        /// <summary>
        /// The Info page test expects the persistent path it shows to be this folder's parent,
        /// Game.Persistent.
        /// </summary>
        private static string LogFolder => Path.Combine(Game.Persistent, "LanternLogs");

        /// <summary>
        /// Only looping sources count as music here. Every music check takes Single() of this
        /// array, so two tracks looping at once fail those asserts.
        /// </summary>
        private static AudioSource[] Looped(AudioManager audio) => audio.GetComponentsInChildren<AudioSource>().Where(s => s.loop).ToArray();

        // A second start (the first start's mark saved before it), up to the map with the menu music playing.
        private static AudioManager BootToMenu()
        {
            Game.BootSaved();
            // A fixed five seconds gives the map time to open and the menu music time to start,
            // where other tests wait on a condition instead.
            Game.Run(5f);
            return Resolve<AudioManager>();
        }

        private static void OpenConsole() => Game.OpenConsole();

        /// <summary>
        /// Takes the label text as the console draws it (for example "Debug" or "Null Reference"),
        /// not a component.
        /// </summary>
        private static void Click(string text) => Game.ClickGui(text);

        // The first start's level 1 won, then the music switched off in the options behind the gate; a restart keeps both.
        [Fact]
        public void ProgressAndSettingsSurviveARestart()
        {
            LevelTests.BootToLevel();
            var data = Resolve<PersistentData>();
            // On the very first boot both first-launch flags are set and the start count is 1.
            Assert.True(data.AppFirstLaunch);
            Assert.True(data.IsFirstStart);
            Assert.Equal(1, data.ApplicationStartedCount);
            LevelTests.PlayMinigame();
            LevelTests.WalkInto<VictoryWindowTrigger>();
            Game.RunUntil(() => Game.Find<MapWindow>() != null, 60f, "the map");
            Game.Run(3f);
            Game.Click(Game.Find<MapWindow>().GetComponentInChildren<MainMenuUIController>(true).GetComponentInChildren<MainMenuOptionsButtonController>(true));
            // The options button leads to a gate first; pressing its symbol and waiting 2.5
            // seconds brings up the options window.
            Game.GateSymbol(true).OnPointerDown(new PointerEventData());
            Game.Run(2.5f);
            Game.Click(Game.Find<OptionsWindow>().GetComponentInChildren<MusicToggle>().Toggle);
            // Checked before the restart, so a failure here points at saving rather than loading.
            // The saved progress holds a TaskIdComplete element.
            Assert.Contains("<TaskIdComplete>", PlayerPrefs.GetString("Progress"));

            // keepData keeps PlayerPrefs, so everything asserted below is what the first session
            // saved.
            Game.Boot(keepData: true);
            var loaded = Resolve<PersistentData>();
            Assert.False(loaded.AppFirstLaunch);
            Assert.False(loaded.IsFirstStart);
            Assert.Equal(new[] { 1 }, loaded.Progress.TaskIdComplete);
            Assert.False(loaded.IsMusicEnabled);
            Assert.True(loaded.IsSoundEnabled);
            // The start count grows by one per boot: 1 on the first, 2 after this restart.
            Assert.Equal(2, loaded.ApplicationStartedCount);
        }

        [Fact]
        public void UnreadableOrDtdProgressGivesFreshProgressWithTheStartCharacters()
        {
            Game.Boot();
            // The progress declares a DTD with an entity e, and TaskIdComplete refers to it as
            // &e;. If the entity were expanded the list would hold 7, but the test expects it
            // empty, so such a document must yield fresh progress.
            PlayerPrefs.SetString("Progress", "<?xml version=\"1.0\"?><!DOCTYPE PlayerProgress [<!ENTITY e \"7\">]><PlayerProgress><TaskIdComplete><int>&e;</int></TaskIdComplete></PlayerProgress>");
            Game.Boot(keepData: true);
            var data = Resolve<PersistentData>();
            // Only the progress is replaced: the first boot already happened, so the first-launch
            // flag stays false.
            Assert.False(data.AppFirstLaunch);
            Assert.Empty(data.Progress.TaskIdComplete);
            // Fresh progress starts with GlobalConfig.StartCharacters as its available characters.
            Assert.Equal(Resolve<GlobalConfig>().StartCharacters, data.Progress.AvailableCharacters);
        }

        // A completed game with the outro seen goes to the restart popup, whose OK resets the progress.
        [Fact]
        public void ResetProgressKeepsOnlyCharactersSkinsAndPurchases()
        {
            Game.Boot();
            // Every LevelID in TasksContainer is marked complete. With outroSeen this makes a
            // finished game, which leads to the restart popup.
            var progress = new PlayerProgress
            {
                TaskIdComplete = Resolve<TasksContainer>().TaskSettingsContainers.Select(t => t.LevelID).ToList(),
                AvailableCharacters = { CharacterTypes.Alyonka, CharacterTypes.Masha, CharacterTypes.Varya },
                Purchases = { "all" },
            };
            // A single skin for Varya, so the check after the reset can tell that skins were kept.
            progress.SkinsData[CharacterTypes.Varya] = new List<string> { "clothes_01" };
            Game.BootSaved(progress, outroSeen: true);
            Game.RunUntil(() => Game.Find<RestartPopup>() != null, 30f, "the restart popup");
            Game.Click(Game.Find<RestartPopup>().GetComponentInChildren<RestartButton>());
            // Rebooting reads back what the reset saved, not what the live session holds in
            // memory.
            Game.Boot(keepData: true);
            var data = Resolve<PersistentData>();
            Assert.Empty(data.Progress.TaskIdComplete);
            Assert.Contains(CharacterTypes.Varya, data.Progress.AvailableCharacters);
            Assert.Equal("clothes_01", data.Progress.SkinsData[CharacterTypes.Varya].Single());
            Assert.Equal(new[] { "all" }, data.Progress.Purchases);
            // The reset turns the progress into a first start again and clears the final video
            // flag, while characters, skins and purchases stay.
            Assert.True(data.IsFirstStart);
            Assert.False(data.IsFinalVideoWatched);
        }

        [Fact]
        public void RefusedPermissionWithNeverAskIsStoredAndAsksNoMore()
        {
            // Both switches are static and outlive the test, so the finally block clears them for
            // the tests that follow.
            UniAndroidPermission.Refuses = true;
            UniAndroidPermission.NeverAskAgain = true;
            try
            {
                Game.Boot();
                // Right after the boot the Preloader scene is still active, since the refusal
                // holds the start back.
                Assert.Equal("Preloader", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                Game.RunUntil(() => Game.Find<GameMain>() != null, 2f, "start after the alerts");
                // The never-ask answer is stored as 1 in NEVER_ASK_PERMISSIONS.
                Assert.Equal(1, PlayerPrefs.GetInt("NEVER_ASK_PERMISSIONS"));
                Game.Boot(keepData: true);
                // On the next boot GameMain is there at once, with no wait: the stored flag means
                // nothing is asked.
                Assert.NotNull(Game.Find<GameMain>());
            }
            finally
            {
                UniAndroidPermission.Refuses = false;
                UniAndroidPermission.NeverAskAgain = false;
            }
        }

        [Fact]
        public void RefusedPermissionShowsTheAlertsThenStartsAndAsksAgainNextTime()
        {
            UniAndroidPermission.Refuses = true;
            try
            {
                Game.Boot();
                Game.RunUntil(() => Game.Find<GameMain>() != null, 2f, "start after the alerts");
                // PlayerGet.GetInt also returns 0 for a missing key, so this passes whether the
                // flag was written as 0 or not at all.
                Assert.Equal(0, PlayerPrefs.GetInt("NEVER_ASK_PERMISSIONS"));
                Game.Boot(keepData: true);
                // Without the stored flag, the next boot is held back again before GameMain,
                // because the request and its alerts come back.
                Assert.Null(Game.Find<GameMain>());
            }
            finally
            {
                UniAndroidPermission.Refuses = false;
            }
        }

        // The game's own log lines, and the exception that the console's Debug page raises.
        [Fact]
        public void LogLinesGoToTheLogFileAndCrashlytics()
        {
            Game.Boot();
            OpenConsole();
            Click("Debug");
            Click("Null Reference");
            // Single() expects a fresh Boot to leave exactly one log file, the one for this
            // session.
            var lines = File.ReadAllLines(Directory.GetFiles(LogFolder).Single());
            // This line is checked again below against Crashlytics.Events, so the file line and
            // the Crashlytics event must have the same text.
            var log = lines.Single(l => l.EndsWith("[Log] Developer console initialize"));
            // The file must hold a TargetInvocationException with the NullReferenceException as
            // its inner exception (the ---> line).
            Assert.Contains(lines, l => l.Contains("[Exception] System.Reflection.TargetInvocationException"));
            Assert.Contains(lines, l => l.Contains("---> System.NullReferenceException"));
            Assert.Contains(log, Crashlytics.Events);
            // The Crashlytics event must name both the exception type and DeveloperConsoleDebug,
            // not only the message.
            Assert.Contains(Crashlytics.Events, l => l.Contains("System.NullReferenceException") && l.Contains("DeveloperConsoleDebug"));
        }

        [Fact]
        public void DeveloperConsoleOpensByGestureAndDrawsItsPages()
        {
            Game.Boot();
            var console = Game.Find<DeveloperConsole>();
            // After one frame with the console closed, nothing has been drawn.
            Engine.Step();
            Assert.Empty(GUI.Drawn);
            OpenConsole();
            Assert.True(console.Visible);
            // The first seven labels, in order, are the Space and Exit buttons followed by the
            // page tabs.
            Assert.Equal(new[] { "Space", "Exit", "Debug", "Info", "Levels", "Log", "TestRun" }, GUI.Drawn.Take(7));
            // Without the development build flag set, which the Cheat tests turn on, the Cheat tab
            // is absent.
            Assert.DoesNotContain("Cheat", GUI.Drawn);
            Click("Info");
            Assert.Contains("Persistent Data Path : " + Game.Persistent, GUI.Drawn);
            Click("Debug");
            Click("Show Fps");
            Assert.Contains("Hide Fps", GUI.Drawn);
            Game.Run(1f);
            // After one second with the FPS shown, some drawn label must parse as 29 or 30.
            Assert.Contains(GUI.Drawn, t => int.TryParse(t, out var fps) && fps >= 29 && fps <= 30);
            Click("Exit");
            Assert.False(console.Visible);
            // Once Exit is clicked, no console label is drawn, not even Space.
            Assert.DoesNotContain("Space", GUI.Drawn);
        }

        [Fact]
        public void DeveloperConsoleSendsTheCurrentAndAnEarlierLogToTheLogServer()
        {
            Game.StartServers();
            Game.Boot();
            // The earlier session's log holds the exception that the console's Debug page raised in it.
            var marker = "System.NullReferenceException";
            OpenConsole();
            Click("Debug");
            Click("Null Reference");
            System.Threading.Thread.Sleep(1000); // log files are named to the second
            Game.Boot(keepData: true);
            // LogFileNames is expected to hold one name, the earlier session's log. The current
            // log is then the other file in the folder.
            var earlier = Resolve<DeveloperConsole>().SaveLogs.LogFileNames.Single();
            var current = Directory.GetFiles(LogFolder).Single(f => f != earlier);
            // The servers answer an upload with the file they kept it in, which the game logs.
            var log = new StringWriter();
            // Console output is captured to read the upload replies, and the original writer is
            // put back in finally.
            var console = Console.Out;
            Console.SetOut(log);
            try
            {
                OpenConsole();
                Click("Log");
                Click("Send");
                // With ClickSkip at 1, the second click lands on a later Send label than the
                // first; the test then waits for two separate uploads.
                GUI.ClickSkip = 1;
                Click("Send");
                // Each "Form upload complete!" line names the file the server kept; each such file
                // is read back whole.
                Func<string[]> kept = () => System.Text.RegularExpressions.Regex.Matches(log.ToString(), "Form upload complete! (\\S+)").Select(m => File.ReadAllText(m.Groups[1].Value)).ToArray();
                Game.RunUntil(() => kept().Length == 2, 10f, "both uploads");
                // Each kept upload starts with the log file's path and a CRLF. The current log
                // must not contain the exception; the earlier one must.
                Assert.Contains(kept(), t => t.StartsWith(current + "\r\n") && !t.Contains(marker));
                Assert.Contains(kept(), t => t.StartsWith(earlier + "\r\n") && t.Contains(marker));
            }
            finally
            {
                Console.SetOut(console);
            }
        }

        [Fact]
        public void TheCheatPageOfADevelopmentBuildBuysAll()
        {
            Game.Boot();
            // The flag is set after the boot but before the console opens, so the Cheat tab is
            // drawn.
            Debug.SetDevelopmentBuildForTest(true);
            OpenConsole();
            Click("Cheat");
            Click("Buy ALL");
            var characters = Resolve<PersistentData>().Progress.AvailableCharacters;
            Assert.Contains(CharacterTypes.Varya, characters);
            Assert.Contains(CharacterTypes.Sneshka, characters);
        }

        // The sounds the game was asked to play and had no item, source or clip for, as AudioManager logs them in the
        // session logs (a stop of a loop that no longer plays is logged as an error, and is no sound played).
        private static string[] SoundsRefused() => Directory.GetFiles(LogFolder).SelectMany(File.ReadAllLines)
            .Select(l => System.Text.RegularExpressions.Regex.Match(l, @"\[Log\] (Sound with name: .* not found|Wrong source type: .*|Audio clip reference is missing: .*)$"))
            .Where(m => m.Success).Select(m => m.Groups[1].Value).ToArray();

        /// <summary>
        /// Both the HUD and the location must be found, because a HUD alone does not yet mean the
        /// level's location has loaded.
        /// </summary>
        private static bool InTheLevel() => Game.Find<GameHUD>() != null && Game.Find<LocationController>() != null;

        [Fact]
        public void TheCheatPageGoesToTheLastMissionsCharacterSelection()
        {
            BootToMenu();
            Debug.SetDevelopmentBuildForTest(true);
            OpenConsole();
            Click("Cheat");
            Click("Go to last misson");
            // The cheat selects level 44 on the Vizir track and opens that task's character
            // selection.
            Assert.Equal(44, Resolve<TasksManager>().SelectedTask.LevelID);
            Assert.Equal("Vizir", Resolve<TasksManager>().SelectedTask.Track.ToString());
            Assert.NotNull(Game.Find<CharacterSelectionWindow>());
        }

        [Fact]
        public void AudioPlaysMusicSoundsAndSnapshotsThroughTheScenesSources()
        {
            // A second start (level 1 won): the map with the menu music.
            Game.BootSaved(new PlayerProgress { TaskIdComplete = { 1 } });
            var audio = Resolve<AudioManager>();
            Game.RunUntil(() => Game.Find<MapWindow>() != null, 30f, "the map");
            Game.Run(3f);
            // On the map the only looping source is the menu music; the reference is kept so the
            // test can later watch it go.
            var menu = Looped(audio).Single();
            Assert.Equal("Music_MainMenu", menu.clip.name);
            Assert.True(menu.isPlaying);
            Assert.Equal("MainMenu", Mixer(audio).activeSnapshot.name);
            // The tap on the map's task sounds on the menu's effects source for its clip's length.
            Game.Click(Game.Find<MapWindow>().GetComponentsInChildren<MapTask>().First(t => t.CurrentTask != null));
            Assert.True(Source("MenuSFX").isPlaying);
            Game.Run(0.6f);
            // Within 0.6 seconds the effect has finished, so the menu's effects source is no
            // longer playing.
            Assert.False(Source("MenuSFX").isPlaying);
            // The girl selection's Play loads the level: the track's music, the level's snapshot, the task's voice.
            Game.RunUntil(() => Game.Find<CharacterSelectionWindow>() != null, 10f, "the girl selection");
            Game.Run(1.5f);
            Game.Click(Game.Find<CharacterSelectionWindow>().GetComponentInChildren<MainMenuPlayButtonController>());
            Game.RunUntil(() => InTheLevel() && Source("SlideVoice").isPlaying, 60f, "the task's voice in the level");
            // Unity's overloaded == treats a destroyed object as null, so this waits until the
            // menu music's source has been destroyed.
            Game.RunUntil(() => menu == null, 1f, "the menu music gone");
            Assert.Equal("Music_Track", Looped(audio).Single().clip.name);
            Assert.Equal("Slide", Mixer(audio).activeSnapshot.name);
            // None of the session's log lines report a missing sound, a wrong source type or a
            // missing clip.
            Assert.Empty(SoundsRefused());
        }

        // Play in the girl selection shows the loading screen over the blocked menu while the level's scene loads; once the
        // location is in, it hides behind the fader, and the level's canvas takes taps.
        [Fact]
        public void LoadingScreenHidesBehindTheFaderAndUnblocksTheMenu()
        {
            BootToMenu();
            Game.Click(Game.Find<MapWindow>().GetComponentsInChildren<MapTask>().First(t => t.CurrentTask != null));
            Game.RunUntil(() => Game.Find<CharacterSelectionWindow>() != null, 10f, "the girl selection");
            Game.Run(1.5f);
            var loading = Resolve<LoadingScreenManager>();
            var fader = Resolve<FaderManager>();
            var canvas = Game.Find<MainCameraCanvas>().GetComponent<CanvasGroup>();
            var faderStates = new List<bool>();
            // Records every state change of the fader in order; the end of the test expects
            // exactly true, then false.
            fader.StateChangedObservable.Subscribe(faderStates.Add);
            var hidden = false;
            loading.LoadingScreenHiddenObservable.Subscribe(_ => hidden = true);
            Game.Click(Game.Find<CharacterSelectionWindow>().GetComponentInChildren<MainMenuPlayButtonController>(true));
            // Right after the click the loading screen is up and the main canvas ignores taps.
            Assert.True(loading.gameObject.activeSelf);
            Assert.False(canvas.interactable);
            var image = fader.GetComponentInChildren<UnityEngine.UI.Image>();
            // The fader's alpha rising above zero marks that the level is loaded and the fader is
            // coming in; the loading screen stays active until then.
            Game.RunUntil(() => image.color.a > 0f, 30f, "the level loaded and the fader coming in");
            Assert.True(loading.gameObject.activeSelf);
            Game.RunUntil(() => hidden, 1f, "loading screen hidden");
            Assert.False(loading.gameObject.activeSelf);
            // The canvas is found again rather than reusing the one read before the load.
            Assert.True(Game.Find<MainCameraCanvas>().GetComponent<CanvasGroup>().interactable);
            Game.Run(0.5f);
            // The fader went in once and out once, ending fully transparent.
            Assert.Equal(new[] { true, false }, faderStates);
            Assert.Equal(0f, image.color.a);
        }

        [Fact]
        public void OnlyTenLogFilesAreKeptTheOldestGoes()
        {
            Game.Boot();
            // Nine extra files next to this session's own log make ten in the folder.
            for (var i = 0; i < 9; i++)
            {
                File.WriteAllText(Path.Combine(LogFolder, "old_" + i + ".txt"), "old");
            }
            var earlier = Directory.GetFiles(LogFolder);
            // Log names have a one-second resolution: the next session gets a name of its own.
            System.Threading.Thread.Sleep(1000);
            // The new session adds an eleventh log. The limit drops the oldest, leaving ten, of
            // which nine are from before, and saveLogsCount reads 10.
            Game.Boot(keepData: true);
            var files = Directory.GetFiles(LogFolder);
            Assert.Equal(10, files.Length);
            Assert.Equal(9, earlier.Intersect(files).Count());
            Assert.Equal(10, PlayerPrefs.GetInt("saveLogsCount"));
        }

        [Fact]
        public void DeveloperConsoleLevelsPageOpensTheChosenTaskInTheMenu()
        {
            BootToMenu();
            OpenConsole();
            Click("Levels");
            // The Levels page labels each task as its LevelID followed by " - ", so this picks
            // level 2.
            Click(GUI.Drawn.First(t => t.StartsWith("2 - ")));
            Assert.Equal(2, Resolve<TasksManager>().SelectedTask.LevelID);
            Assert.NotNull(Game.Find<CharacterSelectionWindow>());
        }

        [Fact]
        public void DeveloperConsoleTestRunStartsTheTestTaskAndTheAutoClickerRunsOnM()
        {
            BootToMenu();
            OpenConsole();
            Click("TestRun");
            Click("Masha");
            Click("Start Test");
            Game.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Game", 5f, "game scene");
            var task = Resolve<TasksManager>().SelectedTask;
            Assert.Equal(new[] { CharacterTypes.Masha }, task.Characters);
            // The test task gives Masha alone three stages of 99 each.
            Assert.Equal(new[] { 99, 99, 99 }, task.StageCount);
            Game.Run(3f);
            // Pressing M turns the auto clicker on, after which its button shows "Move off".
            Input.SetKeyDown(KeyCode.M);
            Game.Run(1f);
            Assert.Contains("Move off", GUI.Drawn);
        }

        [Fact]
        public void RussianDeviceGetsTheRussianVoiceWhichDucksTheMusic()
        {
            // The language is static, so finally sets it back to English for the other tests.
            Application.systemLanguage = SystemLanguage.Russian;
            try
            {
                // A first start: the level-1 location loads with the track's music and the task's voice over it.
                Game.Boot();
                var audio = Resolve<AudioManager>();
                Game.RunUntil(() => InTheLevel() && Source("SlideVoice").isPlaying, 60f, "the task's voice in the level");
                var music = Looped(audio).Single();
                Assert.Equal("Music_Track", music.clip.name);
                Game.Run(0.6f);
                // While the voice plays, the music is ducked to 0.25, compared to three decimal
                // places.
                Assert.Equal(0.25f, music.volume, 3);
                // The Russian clip is longer than the English one.
                Game.Run(2f);
                // 2.6 seconds after the voice started it is still playing, and by 4.1 seconds it
                // has stopped with the music back at full volume.
                Assert.True(Source("SlideVoice").isPlaying);
                Game.Run(1.5f);
                Assert.False(Source("SlideVoice").isPlaying);
                Assert.Equal(1f, music.volume, 3);
                Assert.Empty(SoundsRefused());
            }
            finally
            {
                Application.systemLanguage = SystemLanguage.English;
            }
        }

        [Fact]
        public void SwitchingMusicFadesTheOldTrackOut()
        {
            // The test run's level up to a minigame: its music replaces the track's, under the minigame's snapshot.
            var hit = Game.PlayTo(MinigameTypes.Hit, 4);
            var audio = Resolve<AudioManager>();
            // The track's music must be gone within two seconds of the minigame starting.
            Game.RunUntil(() => Looped(audio).All(s => s.clip.name != "Music_Track"), 2f, "the track's music gone");
            var minigame = Looped(audio).Single(s => s.clip.name == "Music_Minigame");
            Assert.Equal("Minigame", Mixer(audio).activeSnapshot.name);
            // Once it is won, the track's music comes back and the minigame's fades out under it, then goes.
            Game.Win(hit);
            var volumes = new List<float>();
            Game.RunUntil(() =>
            {
                // Volumes are sampled only while the minigame's source still exists and the
                // track's music is back, which is the overlap of the fade.
                if (minigame != null && Looped(audio).Any(s => s.clip.name == "Music_Track"))
                {
                    volumes.Add(minigame.volume);
                }
                // A destroyed source compares equal to null, which ends the wait.
                return minigame == null;
            }, 20f, "the minigame's music gone");
            // At least one sample must lie strictly between 0.01 and 0.99, so the fade was seen
            // partway and the music did not just cut off.
            Assert.Contains(volumes, v => v > 0.01f && v < 0.99f);
            // Equality with the list sorted in descending order means each sample is at most the
            // one before it, so the volume never rose during the fade.
            Assert.Equal(volumes.OrderByDescending(v => v), volumes);
            Assert.Equal("Music_Track", Looped(audio).Single().clip.name);
            Assert.Equal("Slide", Mixer(audio).activeSnapshot.name);
            Assert.Empty(SoundsRefused());
        }
    }
}
