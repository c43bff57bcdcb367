using System;

using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Configs.Settings
{
    /// <summary>
    /// Logo display timing and size. The defaults of 1 second for the fade and 0.7 of the screen
    /// apply to a new instance.
    /// </summary>
    [Serializable]
    public class LogoManagerSettings
    {
        /// <summary>
        /// Продолжительность фейда логотипа
        /// </summary>
        [Header("Длительность фейда")]
        [Tooltip("В секундах")]
        [SerializeField]
        private Single _fadeoutDuration = 1f;

        /// <summary>
        /// Соотношения размера логотипа к размеру экрана
        /// </summary>
        [Header("Соотношение размера логотипа к размеру экрана")]
        [Tooltip("От 0 до 1")]
        [SerializeField]
        private Single _scaleFactor = 0.7f;

        /// <summary>
        /// Продолжительность фейда логотипа
        /// </summary>
        public Single FadeoutDuration => _fadeoutDuration;
 
        /// <summary>
        /// Соотношения размера логотипа к размеру экрана
        /// </summary>
        public Single ScaleFactor => _scaleFactor;
    }
}
