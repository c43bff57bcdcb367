/*
 * Window factory whose prefab path template places prefabs under UI/Windows, named by window type.
 */
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Factories
{
    public class GameWindowFactory<TWindow> : AbstractWindowFactory<TWindow>
        where TWindow : Component, IControllerManager
    {
        protected override string BasePrefabPath() { return "UI/Windows/{0}"; }
    }
}
