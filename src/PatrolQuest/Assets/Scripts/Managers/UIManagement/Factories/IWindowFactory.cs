/*
 * Declares a window factory that reports its scene types, loads and unloads a window prefab
 * (loading through an observable), and creates a window under a root transform, returning its
 * controller manager.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers;
using UniRx;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Factories
{
    public interface IWindowFactory
    {
        SceneTypes[] GetWindowType();
        IControllerManager CreateWindow(Transform windowsRoot);

        IObservable<Unit> LoadWindowPrefab();
        void UnloadWindowPrefab();
    }
}
