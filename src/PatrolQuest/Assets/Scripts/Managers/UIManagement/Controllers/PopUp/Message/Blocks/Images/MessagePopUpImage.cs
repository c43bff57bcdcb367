/*
 * Abstract base for the popup images. It requires an Image component and binds to the parent
 * ImageBlock; its empty RegisterHandler registers nothing, so the subtypes serve as type keys.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Message.Blocks.Images
{
    [RequireComponent(typeof(Image))]
    public abstract class MessagePopUpImage : BindableComponent, IController
    {
        [ParentDependency(typeof(ImageBlock))]
        public IControllerManager ImageBlock { set { BindTo(this, value); } }

        public void RegisterHandler<TController>(Action<TController> handler, TController controller) where TController : IController
        {
        }
    }
}
