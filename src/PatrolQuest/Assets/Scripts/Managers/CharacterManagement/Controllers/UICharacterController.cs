/*
 * Controls a character shown in UI: it receives an attacher and skin by injection, lazily caches
 * its Animator, and can switch to a victory animator controller, reveal a mandala image, hide
 * itself or destroy itself.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Common;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.VictoryUI;
using JetBrains.Annotations;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement.Controllers
{
    public class UICharacterController : ExtendedSceneObject, IAttachable, ISkinnable, IUICharacterController
    {
        [Dependency("SimpleAttacher"), UsedImplicitly]
        public IAttacher Attacher { get; set; }

        [Dependency("Skin"), UsedImplicitly]
        public ISkin Skin { get; set; }

        private Animator _animator;

        /// <summary>
        /// Looked up once on first use and reused afterwards.
        /// </summary>
        public Animator Animator
        {
            get
            {
                if (_animator == null)
                    _animator = GetComponent<Animator>();

                return _animator;
            }
        }

        public void Destroy()
        {
            GameObject.Destroy(gameObject);
        }

        /// <summary>
        /// Does nothing unless a VictoryWindowCharacterController with a non-null
        /// VictoryWindowController is on this object; then that controller replaces the Animator's
        /// runtime controller.
        /// </summary>
        public void SetVictoryAnimator()
        {
            var victoryWindowCharacterController = transform.GetComponent<VictoryWindowCharacterController>();
            if (victoryWindowCharacterController == null)
            {
                return;
            }

            if (victoryWindowCharacterController.VictoryWindowController == null)
            {
                return;
            }

            var animator = transform.GetComponent<Animator>();
            if (animator != null)
            {
                animator.runtimeAnimatorController = victoryWindowCharacterController.VictoryWindowController;
            }
        }

        public void ShowMandala()
        {
            // Searches this object and its children, inactive ones included, and activates the
            // first Image found.
            Image mandalaImage = GetComponentInChildren<Image>(true);

            if (mandalaImage)
                mandalaImage.gameObject.SetActive(true);
        }

        public void ToggleCharacterVisibility(bool isVisible)
        {
            gameObject.SetActive(isVisible);
        }
    }
}
