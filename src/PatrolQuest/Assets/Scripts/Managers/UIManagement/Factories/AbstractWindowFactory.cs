/*
 * Loads, caches and instantiates the prefab for a single window type TWindow. LoadWindowPrefab
 * must complete before CreateWindow: it builds the path from the subclass's BasePrefabPath, stores
 * the loaded component, and logs and swallows any error. GetWindowType reads the scene list from
 * TWindow's WindowTypeAttribute. UnloadWindowPrefab drops the cached prefab, so Create logs and
 * returns null until the next load.
 */
using System;
using System.Linq;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.ResourceManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI.CharacterSelection;
using UnityDI;
using UnityEngine;
using UniRx;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Factories
{
    public abstract class AbstractWindowFactory<TWindow> : IWindowFactory
        where TWindow : Component, IControllerManager
    {
        [Dependency]
        public IResourceManager ResourceManager { private get; set; }

        private TWindow _windowPrefab;
        private WindowTypeAttribute _windowTypeAttribute;

        public IControllerManager CreateWindow(Transform windowsRoot)
        {
            return Create(windowsRoot);
        }

        public IObservable<Unit> LoadWindowPrefab()
        {
            // A failed load is logged and turned into plain completion, leaving _windowPrefab
            // null.
            return LoadPrefab().Do(windowPrefab => _windowPrefab = windowPrefab).AsUnitObservable().CatchIgnore((Exception exception) => Debug.LogException(exception));
        }

        public Scripts.Managers.SceneManagement.SceneTypes[] GetWindowType()
        {
            if (_windowTypeAttribute == null)
            {
                // Works for a direct subclass: for GameWindowFactory<LevelWinWindow>, BaseType is
                // AbstractWindowFactory<LevelWinWindow>, which gives LevelWinWindow. TWindow must
                // carry WindowTypeAttribute, because its WindowType is read directly, and the
                // attribute is cached after the first call.
                Type windowType = GetType().BaseType.GetGenericArguments().First();
                _windowTypeAttribute = MinigameTypeHelper.GetAttribute<WindowTypeAttribute>(windowType);
            }
            return _windowTypeAttribute.WindowType;
        }

        private TWindow Create(Transform windowsRoot)
        {
            if (_windowPrefab == null)
            {
                Debug.LogError("[AbstractWindowFactory::Create] " + this.GetType() + " window was not loaded.");
                return null;
            }
            TWindow window = UnityEngine.Object.Instantiate(_windowPrefab);
            // Unity's Instantiate appends "(Clone)" to the name; copying the prefab name keeps the
            // instance named after its type.
            window.name = _windowPrefab.name;
            window.Attacher.AttachTo(windowsRoot);

            return window;
        }

        protected abstract string BasePrefabPath();

        private IObservable<TWindow> LoadPrefab()
        {
            // e.g. "UI/Windows/{0}" with LevelWinWindow gives "UI/Windows/LevelWinWindow".
            string prefabPath = String.Format(BasePrefabPath(), typeof(TWindow).Name);
            return ResourceManager.LoadResourceAsync<TWindow>(prefabPath);
        }

        public void UnloadWindowPrefab()
        {
            _windowPrefab = null;
        }
    }
}
