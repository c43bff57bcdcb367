/*
 * Freezing informer for a boss scene. The finish shows an ice cube, hides the old effects and sets
 * the boss animator's "Freezing" trigger, then activates the final scene object after _timeToEnd
 * seconds.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Freezing
{
    using System;
    using System.Collections.Generic;

    using UniRx;

    using UnityEngine;

    public class FreezingKanzlerMinigameInformer : FreezingMinigameInformer
    {
        #region Fields

        [SerializeField]
        private GameObject _iceCubeObject;

        [SerializeField]
        private Animator _bossAnimator;

        [SerializeField]
        private List<GameObject> _oldFx = new List<GameObject>();

        [SerializeField]
        private float _timeToEnd = 2.0f;

        [SerializeField]
        private GameObject finalScene;

        #endregion

        #region Unity methods

        /// <summary>
        /// Runs on every enable, so the cube starts hidden each time the object is shown.
        /// </summary>
        public void OnEnable()
        {
            if (this._iceCubeObject != null)
            {
                this._iceCubeObject.SetActive(false);
            }
        }

        #endregion

        #region Methods

        public override void PlayFinishAnimation()
        {
            this._iceCubeObject.SetActive(true);
            this._oldFx.ForEach(x => x.gameObject.SetActive(false));
            this._bossAnimator.SetTrigger("Freezing");
            // With the default 2.0, the final scene appears two seconds after this call. AddTo
            // ties the timer to the boss animator's GameObject, so destroying that object first
            // cancels the reveal.
            Observable.Timer(TimeSpan.FromSeconds(this._timeToEnd))
                .Subscribe(_ => this.finalScene.gameObject.SetActive(true))
                .AddTo(this._bossAnimator.gameObject);
        }

        #endregion
    }
}
