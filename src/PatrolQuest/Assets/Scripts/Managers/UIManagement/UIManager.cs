/*
 * Central registry for canvases and windows. Factories arrive by injection, keyed by window type
 * and stored together with each window's canvas attribute. LoadWindowsByScene preloads the prefabs
 * whose WindowTypeAttribute lists a given scene, and UnloadWindowsByScene releases them.
 * ShowWindow creates a window under its canvas, attaches child controls, records it in _windows
 * and in the topmost-first stack, and publishes it through a one-shot replay subject and
 * OnWindowShown; CloseWindow undoes those entries. BlockInteractivity toggles every canvas group
 * under a hash guard, and Update polls the purchase controller to raise the parental control
 * window in the main menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.IAPs;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.AudioManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI.CharacterSelection;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.MainMenu;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ParentalControl;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Factories;
using UnityDI;
using UnityEngine;
using UniRx;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement
{
    public class UIManager : MonoBehaviour
    {
        [Dependency]
        public IAPController IAPController { private get; set; }

        [Dependency]
        public MediaPlayerWrapper MediaPlayerWrapper { private get; set; }

        [Dependency]
        public GlobalConfig Config { private get; set; }

        [Dependency]
        public AudioManager AudioManager { private get; set; }

        [Dependency]
        public SceneManager SceneManager { private get; set; }

        /// <summary>
        /// Holds the first non-empty hash that blocked input; only that hash can unblock again.
        /// </summary>
        private string _hash = string.Empty;

        /// <summary>
        /// Keyed by the window type taken from each factory's generic argument; a later factory for
        /// the same type replaces the earlier one.
        /// </summary>
        private Dictionary<Type, IWindowFactory> _factories = new Dictionary<Type, IWindowFactory>();
        /// <summary>
        /// At most one open instance per window type.
        /// </summary>
        private Dictionary<Type, GameObject> _windows = new Dictionary<Type, GameObject>();
        /// <summary>
        /// One ReplaySubject of size one per shown window type, so subscribers that arrive late
        /// still receive the instance.
        /// </summary>
        private Dictionary<Type, ReplaySubject<IControllerManager>> _observableWindows = new Dictionary<Type, ReplaySubject<IControllerManager>>();
        private Dictionary<Type, MainCanvas> _canvases = new Dictionary<Type, MainCanvas>();
        /// <summary>
        /// Holds only windows whose type carries CanvasTypeAttribute; GetWindowsRoot and
        /// AddControls both read it.
        /// </summary>
        private Dictionary<Type, CanvasTypeAttribute> _windowsToCanvasaes = new Dictionary<Type, CanvasTypeAttribute>();

        /// <summary>
        /// The most recently registered window type sits at First.
        /// </summary>
        private LinkedList<Type> _windowsStack = new LinkedList<Type>();

        [Dependency]
        public IEnumerable<IWindowFactory> WindowFactories
        {
            set
            {
                foreach (var windowFactory in value)
                {
                    // Reads the generic arguments of the factory's own class, so the factory class
                    // itself must be generic over the window: GameWindowFactory<LevelWinWindow>
                    // maps to LevelWinWindow.
                    Type windowType = windowFactory.GetType().GetGenericArguments().First();
                    _factories[windowType] = windowFactory;

                    CanvasTypeAttribute canvasType = MinigameTypeHelper.GetAttribute<CanvasTypeAttribute>(windowType);
                    if (canvasType != null)
                    {
                        _windowsToCanvasaes[windowType] = canvasType;
                    }
                }
            }
        }

        private Subject<Type> _onWindowShownSubject = new Subject<Type>();
        public IObservable<Type> OnWindowShown { get { return _onWindowShownSubject; } }

        private Subject<Type> _onWindowClosedSubject = new Subject<Type>();
        public IObservable<Type> OnWindowClosed { get { return _onWindowClosedSubject; } }

        private Subject<Unit> _closeCharacterSelectionWindow = new Subject<Unit>();
        public IObservable<Unit> CloseCharacterSelectionWindow { get { return _closeCharacterSelectionWindow; } }

        void Update()
        {
            // Polled every frame, and acted on only in the main menu; clearing the flag afterwards
            // keeps each request from opening more than one window.
            if (IAPController != null && IAPController.ParentControl && SceneManager.CurrentSceneType == SceneTypes.MainMenu)
            {
                NeedParentalControl();
                IAPController.ParentControl = false;
            }
        }

        /// <summary>
        /// Pauses the intro video if it is still playing, then shows the parental control window.
        /// When a result arrives, the video resumes, the window is deactivated, and the pending
        /// purchase transaction is continued on true or cancelled on false.
        /// </summary>
        private void NeedParentalControl()
        {
            if (!MediaPlayerWrapper.EndIntro)
            {
                MediaPlayerWrapper.Pause(true);
            }
            ParentalControlWindow parentalcontrolWindow = ShowWindow<ParentalControlWindow>();
            parentalcontrolWindow.Init();
            parentalcontrolWindow.ParentalControlResultObservable.Subscribe
            (
                result =>
                {
                    if (!MediaPlayerWrapper.EndIntro)
                    {
                        MediaPlayerWrapper.Pause(false);   
                    }
                    parentalcontrolWindow.Deactivate();

                    if (result)
                    {
                        IAP.IAPManager.Instance.ContinueTransaction();
                    }
                    else
                    {
                        IAP.IAPManager.Instance.CancelTransaction();
                    }
                }
            );
        }

        public void RegisterCanvas<TCanvas>(TCanvas mainCanvas) where TCanvas : MainCanvas
        {
            // Keyed by the generic type, not the runtime type, which matches how
            // MainCanvas.Register passes this.
            Type canvasType = typeof (TCanvas);
            _canvases[canvasType] = mainCanvas;
        }

        public MainCanvas GetCanvas<TCanvas>()
        {
            return GetCanvas(typeof (TCanvas));
        }

        /// <summary>
        /// Returns null when no canvas of that type has registered.
        /// </summary>
        public MainCanvas GetCanvas(Type canvasType)
        {
            MainCanvas canvas = null;
            if (_canvases.ContainsKey(canvasType))
            {
                canvas = _canvases[canvasType];
            }
            return canvas;
        }

        /// <summary>
        /// A null or destroyed window is ignored. Otherwise any entry of the same type is replaced
        /// and the type is pushed onto the stack again.
        /// </summary>
        public void RegisterWindow<TWindow>(TWindow window) where TWindow : Component, IControllerManager
        {
            Type windowType = typeof(TWindow);
            if (window)
            {
                _windows[windowType] = window.gameObject;
                PushWindow<TWindow>();
            }
        }

        /// <summary>
        /// Means registered in _windows, not that the GameObject is active.
        /// </summary>
        public bool IsWindowActive<TWindow>() where TWindow : Component, IControllerManager
        {
            Type windowType = typeof(TWindow);
            return _windows.ContainsKey(windowType);
        }

        /// <summary>
        /// Returns the open instance if there is one; otherwise it creates one through ShowWindow.
        /// </summary>
        public TWindow GetWindow<TWindow>() where TWindow : Component, IControllerManager
        {
            Type windowType = typeof(TWindow);
            GameObject window = null;
            if (_windows.TryGetValue(windowType, out window))
            {
                return window.GetComponent<TWindow>();
            }
            return ShowWindow<TWindow>();
        }

        /// <summary>
        /// A subject exists only between ShowWindow and CloseWindow for that type; any other time,
        /// subscribers get an error.
        /// </summary>
        public IObservable<IControllerManager> GetObservableWindow(Type windowType)
        {
            ReplaySubject<IControllerManager> window = null;
            if (_observableWindows.TryGetValue(windowType, out window))
            {
                return window;
            }
            return Observable.Throw<IControllerManager>(new Exception(String.Format("Window type: {0} was not registered as observable", windowType.Name)));
        }

        /// <summary>
        /// The order matters. The subject is created first, controls are attached before the window
        /// is registered, and dependants are notified before OnComponentsInitialized and the shown
        /// event. A factory must exist for TWindow, or the dictionary lookup throws.
        /// </summary>
        public TWindow ShowWindow<TWindow>()
            where TWindow : Component, IControllerManager
        {
            Type windowType = typeof(TWindow);
            RegisterObservableWindow<TWindow>();
            Transform windowsRoot = GetWindowsRoot<TWindow>();
            var window = (TWindow) _factories[windowType].CreateWindow(windowsRoot);
            AddControls(window);
            RegisterWindow(window);
            NotifyObservableWindowDependants(window);
            window.OnComponentsInitialized();
            _onWindowShownSubject.OnNext(windowType);
            return window;
        }

        /// <summary>
        /// Removes the type from the stack, destroys the object and raises OnWindowClosed only if
        /// it is open. The character-selection signal fires for that type even if nothing was open,
        /// and the replay subject is disposed.
        /// </summary>
        public void CloseWindow(Type type)
        {
            if (_windows.ContainsKey(type))
            {
                RemoveFromWindowsStack(type);
                Destroy(_windows[type]);
                _windows.Remove(type);
                _onWindowClosedSubject.OnNext(type);
            }

            if (type == typeof(GameCharacterSelectionWindow))
            {
                _closeCharacterSelectionWindow.OnNext(Unit.Default);
            }

            if (_observableWindows.ContainsKey(type))
            {
                _observableWindows[type].Dispose();
                _observableWindows.Remove(type);
            }
        }

        public void CloseWindow<TWindow>()
            where TWindow : Component, IControllerManager
        {
            Type windowType = typeof(TWindow);
            CloseWindow(windowType);
        }

        public void CloseWindow<TWindow>(TWindow window)
            where TWindow : Component, IControllerManager
        {
            CloseWindow<TWindow>();
        }

        /// <summary>
        /// Worked example: block with "A" sets _hash to "A". Block with "B" keeps "A". Unblock with
        /// "B" or with "" returns early and input stays blocked. Unblock with "A" clears _hash and
        /// restores input. A block without a hash leaves _hash unchanged.
        /// </summary>
        public void BlockInteractivity(bool isBlocking, string hash = "")
        {
            Debug.Log("[UIManager::BlockInteractivity] " + (isBlocking ? "Blocking" : "Unblocking") + (string.IsNullOrEmpty(hash) ? string.Empty : " with hash: " + hash));

            if (_hash != hash && !isBlocking)
            {
                return;
            }

            if (!string.IsNullOrEmpty(hash))
            {
                _hash = isBlocking ? (string.IsNullOrEmpty(_hash) ? hash : _hash) 
                                   : (string.IsNullOrEmpty(_hash) ? string.Empty : (_hash == hash ? string.Empty : _hash));
            }

            Debug.Log("[UIManager::BlockInteractivity] " + (isBlocking ? "Blocked" : "Unblocked"));

            foreach (var canvas in _canvases.Values)
            {
                // Destroyed canvases, and canvases without a CanvasGroup, are skipped.
                if (!canvas)
                {
                    continue;
                }

                var canvasGroup = canvas.CanvasGroup;

                if (!canvasGroup)
                {
                    continue;
                }

                canvasGroup.interactable = !isBlocking;
            }
        }

        public IObservable<Unit> LoadWindowsByScene(SceneTypes scene)
        {
            // Work runs at subscription time. Matching factories' loads are concatenated so they
            // run one after another, and because each load swallows its own error, one failing
            // prefab does not stop the rest. The window stack is cleared on subscribe.
            return Observable.Create<Unit>(
                observer =>
                {
                    IObservable<Unit> concatGroup = Observable.Empty<Unit>();

                    foreach (var windowType in _factories.Keys)
                    {
                        IWindowFactory factory = _factories[windowType];
                        Scripts.Managers.SceneManagement.SceneTypes[] availableTypes = factory.GetWindowType();
                        Array.ForEach(availableTypes, sceneType =>
                            {
                                if (sceneType == scene)
                                {
                                    concatGroup = concatGroup.Concat(factory.LoadWindowPrefab());
                                }
                            }
                        );
                    }
                    concatGroup.Subscribe(observer);
                    return Disposable.Empty;
                }
            ).DoOnSubscribe(ClearWindowsStack);
        }

        public IObservable<Unit> UnloadWindowsByScene(SceneTypes scene)
        {
            // The first part drops each matching factory's prefab and forgets its _windows entry
            // without destroying the object. It then completes, and only after that does the
            // deferred UnloadUnusedAssets start, once the prefab references are gone.
            return Observable.Concat(
                Observable.Create<Unit>(
                    observer =>
                    {
                        foreach (var windowType in _factories.Keys)
                        {
                            IWindowFactory factory = _factories[windowType];
                            Scripts.Managers.SceneManagement.SceneTypes[] availableTypes = factory.GetWindowType();
                            Array.ForEach
                            (
                                availableTypes, sceneType =>
                                    {
                                        if (sceneType == scene)
                                        {
                                            factory.UnloadWindowPrefab();
                                            if (_windows.ContainsKey(windowType))
                                            {
                                                _windows.Remove(windowType);
                                            }
                                        }
                                    }
                            );
                        }
                        observer.OnCompleted();
                        return Disposable.Empty;
                    }
                ),
                Observable.Defer(() => Resources.UnloadUnusedAssets().AsAsyncOperationObservable().AsUnitObservable())
            );
        }

        /// <summary>
        /// Each show replaces the previous subject for that type.
        /// </summary>
        private void RegisterObservableWindow<TWindow>() where TWindow : Component, IControllerManager
        {
            Type windowType = typeof(TWindow);
            _observableWindows[windowType] = new ReplaySubject<IControllerManager>(1);
        }

        private void NotifyObservableWindowDependants<TWindow>(TWindow window) where TWindow : Component, IControllerManager
        {
            Type windowType = typeof(TWindow);
            // Completing after a single value means each subject delivers exactly one window.
            var subject = _observableWindows[windowType];
            subject.OnNext(window);
            subject.OnCompleted();
        }

        /// <summary>
        /// Returns null for windows without CanvasTypeAttribute. Otherwise the canvas named by the
        /// attribute must already be registered, since its transform is read directly.
        /// </summary>
        private Transform GetWindowsRoot<TWindow>() where TWindow : Component, IControllerManager
        {
            Type windowType = typeof (TWindow);
            Transform windowsRoot = null;
            if (_windowsToCanvasaes.ContainsKey(windowType))
            {
                CanvasTypeAttribute attr = _windowsToCanvasaes[windowType];
                MainCanvas canvas = GetCanvas(attr.CanvasType);

                windowsRoot = canvas.transform;
            }
            return windowsRoot;
        }

        /// <summary>
        /// Runs only when the window's CanvasTypeAttribute has AttachControls set. Each public
        /// instance property marked with ManagerControlsAttribute whose type has a factory gets a
        /// control created under the window. The control is assigned to that property, given the
        /// window as Parent, and moved first or last among its siblings; properties whose type has
        /// no factory are left untouched.
        /// </summary>
        private void AddControls<TManager>(TManager manager) where TManager : Component, IControllerManager
        {
            Type managerType = typeof(TManager);
            if (manager && _windowsToCanvasaes.ContainsKey(managerType))
            {
                CanvasTypeAttribute attr = _windowsToCanvasaes[managerType];
                if (attr.AttachControls)
                {
                    var propertiesWithManagerControlAttribute = managerType.GetProperties(
                        BindingFlags.Instance | BindingFlags.Public).Where(propertyInfo =>
                            Attribute.IsDefined(propertyInfo, typeof(ManagerControlsAttribute)));

                    foreach (var propertyInfo in propertiesWithManagerControlAttribute)
                    {
                        Type propertyType = propertyInfo.PropertyType;
                        ManagerControlsAttribute controlsAttribute = MinigameTypeHelper.GetAttribute<ManagerControlsAttribute>(propertyInfo);
                        if (_factories.ContainsKey(propertyType))
                        {
                            IControllerManager controlManager = _factories[propertyType].CreateWindow(manager.transform);
                            propertyInfo.SetValue(manager, controlManager, null);
                            controlManager.Parent = manager;
                            Transform controlTransform = ((Component)controlManager).transform;
                            switch (controlsAttribute.ControlsPosition)
                            {
                                case ManagerControlsPosition.FirstSibling:
                                    controlTransform.SetAsFirstSibling();
                                    break;

                                case ManagerControlsPosition.LastSibling:
                                    controlTransform.SetAsLastSibling();
                                    break;
                            }
                        }
                    }
                }
            }
        }

        private void PushWindow<TWindow>()
        {
            _windowsStack.AddFirst(typeof(TWindow));
        }

        /// <summary>
        /// Compares the runtime type of the given window with the most recently pushed type; an
        /// empty stack gives false.
        /// </summary>
        public bool IsTopmostWindow(IControllerManager window)
        {
            if (_windowsStack.Count <= 0)
            {
                return false;
            }
            Type topWindow = _windowsStack.First.Value;
            return topWindow == window.GetType();
        }

        private void RemoveFromWindowsStack(Type windowType)
        {
            if (_windowsStack.Count > 0)
            {
                // LinkedList.Remove drops only the first occurrence, so a type pushed twice stays
                // in the stack once.
                _windowsStack.Remove(windowType);
            }
        }

        private void ClearWindowsStack()
        {
            _windowsStack.Clear();
        }
    }
}
