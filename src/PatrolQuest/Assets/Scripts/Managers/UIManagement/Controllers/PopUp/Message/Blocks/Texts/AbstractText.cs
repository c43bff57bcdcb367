/*
 * Base for popup text controllers. RequireComponent keeps a Text on the same object for the Text
 * property, and RegisterHandler is empty, so these controllers register no handlers.
 */
using System;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.MainMenu;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Message.Blocks.Texts
{
    [RequireComponent(typeof(Text))]
    public abstract class AbstractText : BindableComponent, IController
    {
        private Text _text;
        
        public Text Text { get { return this.Get(ref _text); } }
        
        public void RegisterHandler<TController>(Action<TController> handler, TController controller) where TController : IController
        {
        }
    }
}
