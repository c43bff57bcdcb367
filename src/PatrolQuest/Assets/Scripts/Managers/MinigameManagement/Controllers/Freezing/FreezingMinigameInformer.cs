/*
 * Abstract base for freezing informers that exposes the world position of a serialised anchor
 * transform; the controller projects it to screen space to place the mask.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Freezing
{
    using UnityEngine;

    public abstract class FreezingMinigameInformer : AbstractMinigameInformer
    {
        #region Fields

        [SerializeField]
        private Transform _symbolPositionObject;

        #endregion

        #region Properties

        public Vector3 ObjectPosition
        {
            get { return this._symbolPositionObject.position; }
        }

        #endregion
    }
}
