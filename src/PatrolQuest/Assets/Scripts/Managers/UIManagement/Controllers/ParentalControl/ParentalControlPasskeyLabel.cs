/*
 * Text label bound to ParentalControlWindow; RequireComponent keeps a Text on the same object,
 * which the Text property fetches. RegisterHandler ignores handlers, so the label never reacts to
 * input.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ParentalControl 
{
    [RequireComponent(typeof(Text))]
    public class ParentalControlPasskeyLabel : BindableComponent, IController
    {
        [ManagerDependency(typeof(ParentalControlWindow))]
        public IControllerManager ParentalControlWindow { set { BindTo(this, value); } }

        public Text Text { get { return this.Get(ref _text); } }
        private Text _text;

        public void RegisterHandler<TController>(System.Action<TController> handler, TController controller) where TController : IController
        {}
    }
}
