/*
 * Holds the chase arrow image and swaps its sprite on request; when the injector sets the
 * ChaseUIController dependency, the setter binds this component to that manager through BindTo.
 */
using UnityDI;

using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI
{
    public class ChaseArrowController: BindableComponent, IController
    {
        #region Inspector fileds        
        [SerializeField] private Image _arrowImage;
        #endregion

        #region ChaseUIController dependency
        /// <summary>
        /// Write-only property: the injected value is never stored, only handed to BindTo.
        /// </summary>
        [ManagerDependency(typeof(HUD.Chase.ChaseUIController))]
        public IControllerManager ChaseUIController { set { this.BindTo(this, value); } }
        #endregion
        #region Public methods
        public void RegisterHandler<TController>(System.Action<TController> handler, TController controller) where TController : IController
        {
            
        }

        public void SetIcon(Sprite iconSprite)
        {
            // _arrowImage must be assigned in the Inspector; a null sprite leaves the image
            // without a sprite.
            _arrowImage.sprite = iconSprite;
        }
        #endregion
    }
}
