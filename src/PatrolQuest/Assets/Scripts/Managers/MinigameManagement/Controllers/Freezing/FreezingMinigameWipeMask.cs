/*
 * Finds the RawImage on its own GameObject in Start, and SetMask assigns a texture to the
 * "_MaskTex" property of that image's material.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Freezing
{
    using UnityEngine;
    using UnityEngine.UI;

    public class FreezingMinigameWipeMask : MonoBehaviour
    {
        #region Fields

        private RawImage _garaphic;
        #endregion
        
        #region Unity lifecycle

        private void Start()
        {
            this._garaphic = this.transform.GetComponent<RawImage>();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Depends on Start having run, since the RawImage is only looked up there.
        /// </summary>
        public void SetMask(Texture alphaMask)
        {
            this._garaphic.material.SetTexture("_MaskTex", alphaMask);
        }
        #endregion
    }
}
