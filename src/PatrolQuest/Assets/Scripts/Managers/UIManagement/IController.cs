/*
 * Declares a UI controller that exposes its GameObject and registers handlers typed to a
 * controller.
 */
using System;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement
{
    public interface IController
    {
        GameObject GameObject { get; }

        void RegisterHandler<TController>(Action<TController> handler, TController controller) where TController : IController;
    }
}
