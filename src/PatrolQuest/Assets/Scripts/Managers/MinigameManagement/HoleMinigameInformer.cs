/*
 * Switches a hole's puzzle hint on and off. Awake caches the child HollePuzzlePosition markers,
 * the object's own collider and a child DashTrigger, and hides the dash; Start then deactivates
 * the informer. Deactivation disables the collider, shows hiddenPuzzleElements and hides
 * showingPuzzleElements, and activation does the opposite.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement
{
    using Controllers.Puzzle;
    using UnityEngine;

    public class HoleMinigameInformer : MonoBehaviour
    {
        // Fields
        [SerializeField]
        private GameObject[] hiddenPuzzleElements;

        [SerializeField]
        private GameObject[] showingPuzzleElements;

        /// <summary>
        /// Filled in Awake; null before it runs.
        /// </summary>
        private HollePuzzlePosition[] puzzleTriggerPositions = null;

        private Collider _collider;
        private DashTrigger _dash;
        // Properties
        public HollePuzzlePosition[] PuzzleTriggerPositions
        {
            get
            {
                return puzzleTriggerPositions;
            }
        }

        // Methods
        private void Awake()
        {
            puzzleTriggerPositions = transform.GetComponentsInChildren<HollePuzzlePosition>();
            _collider = transform.GetComponent<Collider>();
            _dash = transform.GetComponentInChildren<DashTrigger>();
            ShowDash(false);
        }

        public void ShowDash(bool show)
        {
            // Relies on Awake having found a DashTrigger among the children.
            _dash.gameObject.SetActive(show);
        }

        private void Start()
        {
            DeactivateInformer();
        }

        public void DeactivateInformer()
        {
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

        private void ShowElements(bool show, GameObject[] elements)
        {
            if (elements.Length > 0)
            {
                foreach (var element in elements)
                {
                    // An element with a SpriteRenderer is toggled through its renderer, so its
                    // other components stay active; an element without one is activated or
                    // deactivated as a whole.
                    var sp = element.GetComponent<SpriteRenderer>();

                    if (sp != null)
                    {
                        sp.enabled = show;
                    }
                    else
                    {
                        element.gameObject.SetActive(show);
                    }
                }
            }
        }
    }
}
