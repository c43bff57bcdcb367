/*
 * Base for location character controllers: receives an attacher and a skin by named injection and
 * leaves the movement calls to subclasses. CharacterManager uses Attacher to parent characters to
 * slots and GetGameObject to toggle them.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Common;
using JetBrains.Annotations;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement.Controllers
{
    public abstract class AbstractCharacterController : ExtendedSceneObject, IAttachable, ISkinnable,
                                                        ILocationCharacterController
    {
        [Dependency("SimpleAttacher"), UsedImplicitly]
        public IAttacher Attacher { get; set; }

        [Dependency("Skin"), UsedImplicitly]
        public Common.ISkin Skin { get; set; }

        /// <summary>
        /// Lets callers holding only the interface reach the underlying object.
        /// </summary>
        public GameObject GetGameObject()
        {
            return gameObject;
        }

        public abstract void MoveToMinigame(float dropValueTimeout, float maxSpeedFactor);

        public abstract void Move(float dropValueTimeout, float maxSpeedFactor);

        public abstract void Stop();
    }
}
