/*
 * Base for nature-control informers. It gives the controller the symbol's world position for
 * aligning the mask, and exposes a win effect object that is hidden on every enable and shown by
 * subclasses when finishing; the effect's ParticleSystem is cached before base.Awake.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.NatureControl
{
    using UnityEngine;

    public abstract class NatureControlMinigameInformer : AbstractMinigameInformer
    {
        [SerializeField]
        private Transform SymbolPositionObject;

        [SerializeField]
        private GameObject _winFXObject;

        protected ParticleSystem _fxPS;

        public Vector3 ObjectPosition => this.SymbolPositionObject.position;

        public GameObject WinFXObject => this._winFXObject;

        public override void Awake()
        {
            this._fxPS = this._winFXObject.GetComponent<ParticleSystem>();

            base.Awake();
        }

        protected virtual void OnEnable()
        {
            this.WinFXObject.SetActive(false);
        }
    }
}
