/*
 * Main-menu window factory using the same UI/Windows template, so its prefabs are also found by
 * type name.
 */
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Factories
{
    public class MainMenuWindowFactory<TWindow> : AbstractWindowFactory<TWindow>
        where TWindow : Component, IControllerManager
    {
        protected override string BasePrefabPath() { return "UI/Windows/{0}"; }
    }
}
