// The host's part that Unity would play: it builds the first scenes as they stand in the project
// (the preloader, then _Start with GameMain and its serialized references), registers the menu and
// game scenes with the canvases and cameras the code looks up in them, and runs the frame loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DRARITEC.PatrolQuest.Assets;
using DRARITEC.PatrolQuest.Assets.Scripts;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace PatrolQuest.Start
{
    public static class Program
    {
        // Usage: PatrolQuest.Start [seconds to run, default 120] [persistent data folder]
        public static int Main(string[] args)
        {
            var seconds = args.Length > 0 ? float.Parse(args[0]) : 120f;
            Boot(FindAssets(), args.Length > 1 ? args[1] : null);
            Engine.RunUntil(() => Engine.Quitting, seconds);
            // The player quits: objects are destroyed and PlayerPrefs written, as Unity does.
            Engine.Reset();
            return 0;
        }

        public static string FindAssets()
        {
            for (var dir = AppContext.BaseDirectory; dir != null; dir = Path.GetDirectoryName(dir))
            {
                var assets = Path.Combine(dir, "src", "PatrolQuest", "Assets");
                if (Directory.Exists(assets))
                {
                    return assets;
                }
            }
            throw new DirectoryNotFoundException("src/PatrolQuest/Assets");
        }

        // Resets the engine, hands it the project's settings (ProjectSettings.json in the data folder) and the paths (saved data
        // by default in a folder named after the product), registers the scenes and loads the first one, as Unity does at launch.
        public static void Boot(string dataPath, string persistentDataPath)
        {
            Engine.Reset();
            var settings = JObject.Parse(File.ReadAllText(Path.Combine(dataPath, "ProjectSettings.json")));
            Engine.SetProjectSettings((string)settings["productName"], (string)settings["bundleIdentifier"], settings["layers"].ToObject<Dictionary<string, int>>());
            persistentDataPath ??= Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Application.productName);
            Directory.CreateDirectory(persistentDataPath);
            Engine.SetPaths(dataPath, persistentDataPath);
            Engine.RegisterScene("Preloader", () => new GameObject("Preloader").AddComponent<Preloader>());
            Engine.RegisterScene("_Start", () => BuildStart(dataPath));
            Engine.RegisterScene("MainMenu", BuildCanvases);
            Engine.RegisterScene("Game", BuildCanvases);
            UnityEngine.SceneManagement.SceneManager.LoadScene("Preloader");
        }

        // GameMain with every serialized reference: the three configs from their data files under Config/,
        // the manager prefabs from theirs under Prefabs/.
        private static void BuildStart(string dataPath)
        {
            var gameMain = new GameObject("GameMain").AddComponent<GameMain>();
            foreach (var field in typeof(GameMain).GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.IsDefined(typeof(SerializeField))))
            {
                var file = Path.Combine(dataPath, "Config", field.FieldType.Name + ".json");
                field.SetValue(gameMain, Engine.LoadAsset(File.Exists(file) ? file : Path.Combine(dataPath, "Prefabs", field.FieldType.Name + ".prefab.json"), field.FieldType));
            }
        }

        private static void BuildCanvases()
        {
            var camera = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            camera.transform.position = new Vector3(0f, 0f, -10f);
            // The UI camera that MainCameraCanvas renders through, which the minigames move; it sees the UI layer alone.
            var uiCamera = new GameObject("UI Camera").AddComponent<Camera>();
            uiCamera.transform.position = new Vector3(0f, 0f, -10f);
            uiCamera.cullingMask = 1 << LayerMask.NameToLayer("UI");
            uiCamera.depth = 1f;
            AddCanvas<MainCameraCanvas>(RenderMode.ScreenSpaceCamera, uiCamera);
            AddCanvas<MainOverlayCanvas>(RenderMode.ScreenSpaceOverlay, null);
            // The scene's audio sources (an AudioManagerItem per source type), from their data file.
            UnityEngine.Object.Instantiate(Engine.LoadAsset(Path.Combine(Application.dataPath, "Prefabs", "AudioSources.prefab.json"), typeof(GameObject)));
        }

        private static void AddCanvas<TCanvas>(RenderMode renderMode, Camera camera) where TCanvas : MainCanvas
        {
            var go = new GameObject(typeof(TCanvas).Name) { layer = LayerMask.NameToLayer("UI") };
            go.AddComponent<RectTransform>();
            var canvas = go.AddComponent<Canvas>();
            canvas.renderMode = renderMode;
            canvas.worldCamera = camera;
            go.AddComponent<CanvasGroup>();
            go.AddComponent<CanvasScaler>();
            go.AddComponent<TCanvas>();
        }
    }
}
