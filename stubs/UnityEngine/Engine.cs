// Stand-in for Unity (UnityEngine): the host's side of the engine: frame loop, scenes, messages, object registry.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<(Object obj, float time)> pendingDestroys = new List<(Object, float)>();
        internal static readonly List<Func<bool>> pendingOps = new List<Func<bool>>();
        internal static readonly List<Task> inFlight = new List<Task>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static int loadingAssets;
        internal static int suspended;
        internal static string activeScene = "";
        private static string pendingScene;
        private static bool inFrame;

        public static float FrameTime { get; set; } = 1f / 30f;

        public static bool Quitting { get; internal set; }

        public static List<string> OpenedUrls { get; } = new List<string>();

        public static void Reset()
        {
            foreach (var go in gameObjects.Where(g => g.transform.parent == null).ToArray())
            {
                DestroyNow(go);
            }
            gameObjects.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            pendingOps.Clear();
            inFlight.Clear();
            pendingScene = null;
            activeScene = "";
            Resources.cache.Clear();
            Time.Reset();
            Input.Reset();
            GUI.Click = null;
            GUI.ClickSkip = 0;
            // The run that ends here quits as Unity's does, writing its PlayerPrefs to disk.
            if (PlayerPrefs.values != null)
            {
                PlayerPrefs.Save();
            }
            PlayerPrefs.values = null;
            Debug.logger.logHandler = Debug.defaultHandler;
            Application.isPlaying = true;
            Debug.isDebugBuild = false;
            Physics.Reset();
            Quitting = false;
            OpenedUrls.Clear();
        }

        public static void SetPaths(string dataPath, string persistentDataPath)
        {
            Application.dataPath = dataPath;
            Application.persistentDataPath = persistentDataPath;
            Resources.index = null;
            PlayerPrefs.values = null;
        }

        // The project's settings that a player build carries: its product name, bundle identifier and own layers.
        public static void SetProjectSettings(string productName, string bundleIdentifier, IDictionary<string, int> layers)
        {
            Application.productName = productName;
            Application.bundleIdentifier = bundleIdentifier;
            foreach (var layer in layers)
            {
                LayerMask.Layers[layer.Key] = layer.Value;
            }
        }

        // An asset from a data file outside the Resources folders (as the inspector would hand it); with no file, as Resources.Load.
        public static Object LoadAsset(string file, Type type)
        {
            var name = System.IO.Path.GetFileNameWithoutExtension(file);
            loadingAssets++;
            try
            {
                return System.IO.File.Exists(file) ? Resources.FromFiles(new List<string> { file }, type, name, name) : Resources.Placeholder(type, name);
            }
            finally
            {
                loadingAssets--;
            }
        }

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            return gameObjects.Where(g => !g.destroyed).ToArray();
        }

        // The components of a type on every active object.
        internal static T[] ActiveComponents<T>() => LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();

        private static MonoBehaviour[] LiveBehaviours()
        {
            return LiveObjects().SelectMany(g => g.components).OfType<MonoBehaviour>().ToArray();
        }

        public static void RunFrames(int n)
        {
            for (var i = 0; i < n; i++)
            {
                Step();
            }
        }

        public static void RunSeconds(float seconds)
        {
            RunUntil(() => false, seconds);
        }

        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            var end = Time.unscaledTime + maxSeconds - FrameTime / 2f;
            while (!condition())
            {
                if (Time.unscaledTime >= end)
                {
                    return false;
                }
                Step();
            }
            return true;
        }

        public static void Step()
        {
            inFrame = true;
            inFlight.RemoveAll(t => t.IsCompleted);
            if (inFlight.Count > 0)
            {
                Task.WaitAny(inFlight.ToArray(), TimeSpan.FromSeconds(FrameTime));
            }
            Time.Advance(FrameTime);
            foreach (var op in pendingOps.ToArray())
            {
                try
                {
                    if (op())
                    {
                        pendingOps.Remove(op);
                    }
                }
                catch (Exception e)
                {
                    pendingOps.Remove(op);
                    Debug.LogException(e);
                }
            }
            foreach (var mb in LiveBehaviours())
            {
                if (mb.enableSent && !mb.started)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            }
            // Sent once per Step here, whereas Unity calls FixedUpdate zero or more times per
            // frame, once for each fixed timestep of elapsed time.
            SendToStarted("FixedUpdate");
            Physics.SendContacts();
            Physics.SendMouseEvents();
            SendToStarted("Update");
            RunCoroutines(false);
            foreach (var animator in ActiveComponents<Animator>())
            {
                animator.Tick();
            }
            Canvas.LayOut();
            SendToStarted("LateUpdate");
            GUI.Drawn.Clear();
            SendToStarted("OnGUI");
            RunCoroutines(true);
            foreach (var d in pendingDestroys.ToArray())
            {
                if (d.time <= Time.time)
                {
                    pendingDestroys.Remove(d);
                    DestroyNow(d.obj);
                }
            }
            if (pendingScene != null)
            {
                var name = pendingScene;
                pendingScene = null;
                LoadSceneNow(name);
            }
            Input.EndFrame();
            inFrame = false;
        }

        private static void SendToStarted(string message)
        {
            foreach (var mb in LiveBehaviours())
            {
                if (mb.enableSent && mb.started && !mb.destroyed)
                {
                    Send(mb, message);
                }
            }
        }

        internal static bool Send(MonoBehaviour mb, string message, object arg = null)
        {
            if (suspended > 0 || mb.gameObject.isAsset)
            {
                return false;
            }
            var key = (mb.GetType(), message + (arg == null ? "" : "/1"));
            if (!messages.TryGetValue(key, out var method))
            {
                var args = arg == null ? Type.EmptyTypes : new[] { arg.GetType() };
                for (var t = mb.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
                }
                messages[key] = method;
            }
            if (method == null)
            {
                return false;
            }
            try
            {
                method.Invoke(mb, arg == null ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, mb);
            }
            return true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            coroutines.Add(co);
            co.Advance();
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in coroutines.Where(c => c.owner == (object)owner))
            {
                co.done = true;
            }
            coroutines.RemoveAll(c => c.done);
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (!co.done && co.WaitsForEndOfFrame == endOfFrame && co.Ready)
                {
                    co.Advance();
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void LoadScene(string name)
        {
            if (!scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            }
            else if (inFrame)
            {
                pendingScene = name;
            }
            else
            {
                LoadSceneNow(name);
            }
        }

        internal static AsyncOperation LoadSceneAsync(string name)
        {
            if (!scenes.ContainsKey(name))
            {
                LoadScene(name);
                return null;
            }
            var op = new AsyncOperation();
            // The whole scene loads inside this single operation on the next Step, so progress
            // jumps from 0 to 1, whereas Unity loads across frames with fractional progress.
            pendingOps.Add(() =>
            {
                LoadSceneNow(name);
                op.Complete();
                return true;
            });
            return op;
        }

        private static void LoadSceneNow(string name)
        {
            foreach (var go in LiveObjects().Where(g => g.transform.parent == null && !g.keepOnLoad))
            {
                DestroyNow(go);
            }
            activeScene = name;
            Time.levelLoadTime = Time.time;
            Build(scenes[name]);
        }

        internal static void Build(Action build)
        {
            var before = new HashSet<GameObject>(gameObjects);
            suspended++;
            try
            {
                build();
            }
            finally
            {
                suspended--;
            }
            foreach (var go in gameObjects.Where(g => !before.Contains(g) && (g.transform.parent == null || before.Contains(g.transform.parent.gameObject))).ToArray())
            {
                go.RefreshTree();
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj)
            {
                return;
            }
            if (obj is GameObject go)
            {
                go.transform.parent?.children.Remove(go.transform);
                DestroyTree(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                DestroyComponent(c);
            }
            foreach (var child in go.transform.children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
            go.destroyed = true;
            gameObjects.Remove(go);
        }

        private static void DestroyComponent(Component c)
        {
            if (c.destroyed)
            {
                return;
            }
            if (c is MonoBehaviour mb)
            {
                if (mb.enableSent)
                {
                    mb.enableSent = false;
                    Send(mb, "OnDisable");
                }
                StopCoroutines(mb);
                if (mb.awoken)
                {
                    Send(mb, "OnDestroy");
                }
            }
            c.destroyed = true;
        }
    }
}
