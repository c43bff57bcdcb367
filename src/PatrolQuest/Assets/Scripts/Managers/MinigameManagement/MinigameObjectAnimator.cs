/*
 * Abstract base for minigame animators. Subclasses set an animation trigger for a given minigame
 * type and play a finish state. They can use an AudioManager supplied through the dependency
 * attribute.
 */
using System;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.AudioManagement;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement
{
    /// <summary>
    /// Object animator base object
    /// </summary>
    public abstract class MinigameObjectAnimator :
        ExtendedSceneObject
    {
        #region Properties

        /// <summary>
        /// Injected by the DI container; only subclasses can read it.
        /// </summary>
        [Dependency]
        public AudioManager AudioManager
        {
            protected get;
            set;
        }
        #endregion
        #region Methods

        public abstract void SetAnimationTrigger(MinigameTypes minigameType);
        public abstract void SetFinish();

        #endregion // Methods
    }
}
