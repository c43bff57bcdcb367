/*
 * One milestone icon on the collection progress bar, made of a passive and an active image. It
 * starts by showing the passive image. It can switch to the active image either instantly or
 * through a DOTween fade whose length comes from the global collection settings.
 */
using DG.Tweening;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.Common;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;
using DRARITEC.PatrolQuest.Assets.Draritec_Tools.UGUI_UnityExtensions.Scripts;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Collection
{
    public class CollectionWindowProgressBarItem : BindableComponent, IController
    {
        [ParentDependency(typeof(CollectionWindowProgressBar))]
        public IControllerManager CollectionWindowProgressBar
        {
            set { BindTo(this, value); }
        }

        [Dependency]
        public GlobalConfig GlobalConfig { private get; set; }

        [SerializeField]
        private int _ID;
        public int ID
        {
            get { return _ID; }
        }

        [SerializeField]
        private Image _activeIcon;

        [SerializeField]
        private Image _passiveIcon;

        public override void Awake()
        {
            base.Awake();
            // Starting state: the active image is hidden and the passive image is fully shown.
            _activeIcon.SetAlpha(0f);
            _passiveIcon.SetAlpha(1f);
        }

        public void RegisterHandler<TController>(System.Action<TController> handler, TController controller) where TController : IController
        { }

        public void SetActive()
        {
            CrossFadeAlpha(_passiveIcon, 0f);
            CrossFadeAlpha(_activeIcon, 1f);
        }

        /// <summary>
        /// Init uses this for milestones already reached, so opening the window shows them without
        /// replaying the fade.
        /// </summary>
        public void SetActiveImmediate()
        {
            _passiveIcon.SetAlpha(0f);
            _activeIcon.SetAlpha(1f);
        }

        private void CrossFadeAlpha(Graphic graphic, float targetAlpha)
        {
            // This exact alpha comparison skips starting a tween when the image already has the
            // target alpha, for example when SetActive is called twice.
            if(graphic.color.a == targetAlpha)
                return;
            graphic.DOFade(targetAlpha, GlobalConfig.CollectionSettings.ProgressBarIconCrossFadeDuration);
        }
    }
}
