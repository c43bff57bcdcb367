using System.Linq;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts
{
    public static class MonoBehaviourExtentions
    {
        #region Public Static Methods

        /// <summary>
        /// Get component from variable or try to get from the game object.
        /// </summary>
        public static T Get<T>(this MonoBehaviour monoBehaviour, ref T component) where T : UnityEngine.Component
        {
            // The cached reference is reused unless it is null or its object has been destroyed,
            // in which case it is looked up again and the field is updated through ref. The result
            // may still be null.
            if(!component || !component.gameObject)
                component = monoBehaviour.GetComponent<T>();

            return component;
        }

        /// <summary>
        /// Get component from variable or try to get from its children.
        /// </summary>
        public static T GetInChildren<T>(this MonoBehaviour monoBehaviour, ref T component) where T : UnityEngine.Component
        {
            if(!component || !component.gameObject)
                component = monoBehaviour.GetComponentInChildren<T>();

            return component;
        }

        #endregion // Public Static Methods
    }
}
