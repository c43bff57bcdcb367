/*
 * Tags an obstacle with one of four categories and caches the Collider on the same GameObject in
 * Awake. Show switches the parent object, so the whole group around the obstacle appears or
 * disappears together.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Flight
{
    using UnityEngine;

    public class FlightObstacleCollider : MonoBehaviour
    {
        public enum ObstacleType
        {
            Pillar,
            Bird,
            Paper,
            Pixies
        }

        #region Fields

        [SerializeField]
        private ObstacleType _type;
        private Collider _collider;

        #endregion

        #region Properties

        public ObstacleType Type
        {
            get { return this._type; }
        }

        public Collider Collider
        {
            get { return this._collider; }
        }

        #endregion

        #region Unity lifecycle

        /// <summary>
        /// The Collider property stays null until Awake runs, or if there is no Collider on this
        /// object.
        /// </summary>
        private void Awake()
        {
            this._collider = this.GetComponent<Collider>();
        }

        #endregion

        #region Public methods

        public void Show(bool show)
        {
            this.transform.parent.gameObject.SetActive(show);
        }

        #endregion
    }
}
