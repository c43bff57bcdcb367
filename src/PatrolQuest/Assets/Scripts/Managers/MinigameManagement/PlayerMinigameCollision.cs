/*
 * Watches its trigger collider and, whenever an object with CharacterSlots enters, pushes a Unit
 * through Trigger. Other code subscribes to Trigger and can turn detection off through
 * SetColliderActive.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using UniRx;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement
{
    /// <summary>
    /// Detect, if player crossed the portal
    /// </summary>
    public class PlayerMinigameCollision :
        MonoBehaviour
    {
        #region Fields

        private Subject<Unit> _triggerSubject = new Subject<Unit>();

        #endregion // Fields

        #region Properties

        public IObservable<Unit> Trigger
        {
            get
            {
                return _triggerSubject;
            }
        }

        #endregion // Properties

        #region Methods

        /// <summary>
        /// Needs a Collider on the same GameObject.
        /// </summary>
        public void SetColliderActive(bool isActive)
        {
            GetComponent<Collider>().enabled = isActive;
        }
        #endregion

        #region UnityMethods

        private void OnTriggerEnter(Collider other)
        {
            // Colliders without CharacterSlots are ignored, so only the player's character fires
            // the trigger.
            if (other.GetComponent<CharacterSlots>() == null)
            {
                return;
            }

            Debug.Log("[PlayerMinigameCollision::OnTriggerEnter] Trigger entered");
            _triggerSubject.OnNext(Unit.Default);
        }
        #endregion
    }
}
