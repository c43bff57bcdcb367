using System.Collections.Generic;
using System.IO;
using System.Linq;
using DRARITEC.PatrolQuest.Assets.Scripts;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.AudioManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.MainMenu;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using DRARITEC.PatrolQuest.Utility.DeveloperConsole;
using Fabric.Crashlytics;
using UnityDI.SceneObjectBinding;
using UnityEngine;

namespace PatrolQuest.Tests
{
    // Saving, logs, the developer console, audio and loading (issue 13).
    public class SystemTests
    {
        private static T Resolve<T>() => ExtendedSceneObject.Builder.Resolve<T>();

        private static AudioSource Source(string type) => GameObject.Find(type).GetComponent<AudioSource>();

        private static UnityEngine.Audio.AudioMixer Mixer(AudioManager audio) => (UnityEngine.Audio.AudioMixer)typeof(AudioManager).GetField("_mixer", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(audio);

        private static string LogFolder => Path.Combine(Game.Persistent, "LanternLogs");

        // The console's gesture: taps at the top, bottom, left and right middles of the screen.
        private static void OpenConsole()
        {
            foreach (var (x, y) in new[] { (960, 1000), (960, 100), (100, 540), (1800, 540) })
            {
                Input.SetMouse(new Vector3(x, y, 0f), true);
                Engine.Step();
                Input.SetMouse(new Vector3(x, y, 0f), false);
                Engine.Step();
            }
            Engine.Step();
        }

        private static void Click(string text)
        {
            GUI.Click = text;
            Engine.Step();
            Assert.True(GUI.Click == null, "no IMGUI button " + text);
            Engine.Step();
        }

        [Fact]
        public void ProgressAndSettingsSurviveARestart()
        {
            Game.Boot();
            var data = Resolve<PersistentData>();
            Assert.True(data.AppFirstLaunch);
            Assert.True(data.IsFirstStart);
            data.SetTaskComplete(3);
            data.Progress.SkinsData[CharacterTypes.Masha] = new List<string> { "clothes_02" };
            data.SaveProgress();
            data.IsFirstStart = false;
            data.IsMusicEnabled = false;
            Assert.Contains("<TaskIdComplete>", PlayerPrefs.GetString("Progress"));

            Game.Boot(keepData: true);
            var loaded = Resolve<PersistentData>();
            Assert.NotSame(data, loaded);
            Assert.False(loaded.AppFirstLaunch);
            Assert.False(loaded.IsFirstStart);
            Assert.Equal(new[] { 3 }, loaded.Progress.TaskIdComplete);
            Assert.Equal("clothes_02", loaded.Progress.SkinsData[CharacterTypes.Masha].Single());
            Assert.False(loaded.IsMusicEnabled);
            Assert.True(loaded.IsSoundEnabled);
        }

        [Fact]
        public void StoragePermissionLetsTheGameStart()
        {
            Game.Boot();
            Assert.Equal("_Start", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.NotNull(Game.Find<GameMain>());
        }

        [Fact]
        public void LogLinesGoToTheLogFileAndCrashlytics()
        {
            Game.Boot();
            Debug.Log("issue13 log line");
            var file = Directory.GetFiles(LogFolder).Single();
            Assert.Contains(File.ReadAllLines(file), l => l.EndsWith("[Log] issue13 log line"));
            Assert.Contains(Crashlytics.Events, l => l.EndsWith("[Log] issue13 log line"));
        }

        [Fact]
        public void DeveloperConsoleOpensByGestureAndDrawsItsPages()
        {
            Game.Boot();
            var console = Game.Find<DeveloperConsole>();
            Engine.Step();
            Assert.Empty(GUI.Drawn);
            OpenConsole();
            Assert.True(console.Visible);
            Assert.Equal(new[] { "Space", "Exit", "Cheat", "Debug", "Info", "Levels", "Log", "TestRun" }, GUI.Drawn.Take(8));
            Click("Info");
            Assert.Contains("Persistent Data Path : " + Game.Persistent, GUI.Drawn);
            Click("Debug");
            Click("Show Fps");
            Assert.True(DeveloperFpsCounter.Instance.Visible);
            Assert.Contains("Hide Fps", GUI.Drawn);
            Click("Exit");
            Assert.False(console.Visible);
            Assert.DoesNotContain("Space", GUI.Drawn);
        }

        [Fact]
        public void AudioPlaysMusicSoundsAndSnapshotsThroughTheScenesSources()
        {
            Game.Boot();
            var audio = Game.Find<AudioManager>();
            Game.RunUntil(() => Game.Find<MainMenuUIController>() != null, 10, "main menu");
            Game.Run(0.2f);
            var music = audio.GetComponentsInChildren<AudioSource>().Single(s => s.loop);
            Assert.Equal("Music_MainMenu", music.clip.name);
            Assert.True(music.isPlaying);
            Assert.Equal("MainMenu", audio.GetComponent<AudioManager>() == null ? null : Mixer(audio).activeSnapshot.name);
            audio.PlaySound("S0001");
            Assert.True(Source("MenuSFX").isPlaying);
            Game.Run(0.6f);
            Assert.False(Source("MenuSFX").isPlaying);
        }
    }
}
