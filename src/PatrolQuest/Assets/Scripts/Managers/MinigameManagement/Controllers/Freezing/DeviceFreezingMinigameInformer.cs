/*
 * Freezing informer whose finish chokes fire effects and reveals an ice cube. Awake hides the
 * cube. Init loads the fire effects through the injected resource manager and shows them before
 * the base initialisation. Dispose hides the cube and clears the effect instances before the base
 * disposal.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Freezing
{
    using DRARITEC.Generic.Monads;
    using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.FireControl;
    using DRARITEC.PatrolQuest.Assets.Scripts.Managers.ResourceManagement;

    using global::UnityDI;

    using UnityEngine;

    public class DeviceFreezingMinigameInformer : FreezingMinigameInformer
    {
        #region Fields

        [SerializeField]
        private Animator _iceCubeAnimator;

        [SerializeField]
        private FireControlColliders _fireControlColliders;

        #endregion

        #region Properties

        /// <summary>
        /// Injected by UnityDI and needed by Init, so injection must happen before Init is called.
        /// </summary>
        [Dependency]
        public IResourceManager ResourceManager { protected get; set; }

        #endregion

        #region Unity lifecycle

        public override void Awake()
        {
            base.Awake();
            this._iceCubeAnimator.gameObject.SetActive(false);
        }

        #endregion

        #region Public methods

        public override void Init()
        {
            this._fireControlColliders.LoadEffectContainer(this.ResourceManager, "Minigames/Common/Fire");
            // Every loaded effect is switched on before the base Init runs.
            this._fireControlColliders.Effects.Values.ForEach(x => x.SetActive(true));
            base.Init();
        }

        public override void PlayFinishAnimation()
        {
            this._fireControlColliders.ChokeFireFX();
            this._iceCubeAnimator.gameObject.SetActive(true);
        }

        public override void Dispose()
        {
            // Unity's overloaded null check also catches an Animator already destroyed during
            // teardown.
            if (this._iceCubeAnimator != null)
            {
                this._iceCubeAnimator.gameObject.SetActive(false);
            }

            this._fireControlColliders.ClearInstanceEffects();

            base.Dispose();
        }

        #endregion
    }
}
