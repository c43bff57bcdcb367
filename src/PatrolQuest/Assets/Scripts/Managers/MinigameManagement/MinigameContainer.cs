/*
 * Scene object that marks where a minigame sits on a road segment. It registers itself with the
 * minigame manager on Start and exposes the placeholder transform that LevelProgressBarManager
 * measures distances to.
 */
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement
{
    public class MinigameContainer : SceneObject
    {
        [Dependency]
        public MinigameManager MinigameManager { private get; set; }

        public Transform MinigamePlaceholder => this._minigamePlaceholder;

        public SpriteRenderer SpriteRenderer
        {
            get
            {
                // Unity's null check also treats a destroyed renderer as missing, so the renderer
                // is fetched again.
                if (!this._spriteRenderer)
                {
                    this._spriteRenderer = this.GetComponent<SpriteRenderer>();
                }

                return this._spriteRenderer;
            }
        }

        [SerializeField]
        private Transform _minigamePlaceholder;

        private SpriteRenderer _spriteRenderer;

        private void Start()
        {
            // MinigameManager must be injected before Start runs.
            this.MinigameManager.RegisterMinigameContainer(this);
        }

        private void OnDrawGizmos()
        {
            Gizmos.color = Color.red;
            // A red wire sphere of radius 3 shows the placeholder in the scene view.
            Gizmos.DrawWireSphere(this.MinigamePlaceholder.position, 3f);
        }
    }
}
