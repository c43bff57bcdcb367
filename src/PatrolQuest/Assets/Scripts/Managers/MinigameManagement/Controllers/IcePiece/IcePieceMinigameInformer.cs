/*
 * Target zone for the ice piece. It has a trigger collider on a gravity-free Rigidbody, a dash
 * hint child, an end point child and an optional animator. `Start` leaves it inactive: collider
 * off, dash hidden, the "hidden" elements' sprites shown and the "showing" elements' sprites
 * hidden. `ActivateInformer` reverses the collider and both sprite sets.
 */
using UnityEngine;
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.IcePiece
{
    [RequireComponent(typeof(Rigidbody))]
    [RequireComponent(typeof(Collider))]
    public class IcePieceMinigameInformer : MonoBehaviour
    {
        [SerializeField] private GameObject[] hiddenPuzzleElements;
        [SerializeField] private GameObject[] showingPuzzleElements;
        private IceDashTrigger _dashTrigger;
        private Animator _animator;
        private Collider _collider;
        private IcePieceDragEndTrigger _endTrigger;

        public Transform EndTrigger => _endTrigger.transform;

        private void Awake()
        {
            // Both components are guaranteed by `RequireComponent`. With gravity off the body
            // stays in place, and this Rigidbody also lets the piece's collider receive trigger
            // events here.
            var rb = GetComponent<Rigidbody>();

            rb.useGravity = false;

            _collider = GetComponent<Collider>();
            _collider.isTrigger = true;


            _dashTrigger = transform.GetComponentInChildren<IceDashTrigger>();
            _endTrigger = transform.GetComponentInChildren<IcePieceDragEndTrigger>();
            _animator = transform.GetComponentInChildren<Animator>();

        }

        private void Start()
        {
            DeactivateInformer();
        }

        /// <summary>
        /// Does nothing if no animator exists on this object or its children.
        /// </summary>
        public void SetAnimatorTrigger()
        {
            if (_animator != null)
            {
                _animator.SetTrigger("Activate");
            }
        }

        public void ShowDash(bool show)
        {
            _dashTrigger.gameObject.SetActive(show);
        }

        public void DeactivateInformer()
        {
            ShowDash(false);
            _collider.enabled = false;
            ShowElements(true, hiddenPuzzleElements);
            ShowElements(false, showingPuzzleElements);
        }

        public void ActivateInformer()
        {
            _collider.enabled = true;
            ShowElements(false, hiddenPuzzleElements);
            ShowElements(true, showingPuzzleElements);
        }

        /// <summary>
        /// Only the `SpriteRenderer` on each element itself is toggled. Elements without one are
        /// skipped, and the game objects stay active.
        /// </summary>
        private void ShowElements(bool show, GameObject[] elements)
        {
            if (elements.Length > 0)
            {
                foreach (var element in elements)
                {
                    var sprite = element.GetComponent<SpriteRenderer>();
                    if (sprite != null)
                    {
                        sprite.enabled = show;
                    }
                }
            }
        }
    }
}
