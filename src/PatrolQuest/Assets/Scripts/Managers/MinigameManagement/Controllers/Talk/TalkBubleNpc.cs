/*
 * Shows an NPC speech bubble with a randomly chosen child icon. Icons are drawn without repeats
 * until all have been used, and then the pool is refilled. PlayAnimationShow and PlayAnimationHide
 * fire the bubble animator's triggers. BubleShow picks and shows an icon and then raises
 * OnBubleShow, while BubleHide only raises OnBubleHide.
 */
using System;
using DRARITEC.Generic.Extensions;
using DRARITEC.PatrolQuest.Assets.Scripts.Common;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Talk
{
    public class TalkBubleNpc : MonoBehaviour
    {
        private TalkIcon[] _talkIcons;
        private TalkIcon _currentIcon;
        private Animator _bubleAnimator;

        private System.Collections.Generic.List<TalkIcon> _iconPool;

        public event Action OnBubleShow;
        public event Action OnBubleHide;

        #region Properties
        public TalkIcon CurrentIcon
        {
            get { return _currentIcon; }
        }
        #endregion
        
        #region MonoBehaviour CallBacks
        private void Awake()
        {
            _bubleAnimator = transform.GetComponent<Animator>();

            _talkIcons = transform.GetComponentsInChildren<TalkIcon>();
            foreach (TalkIcon icon in _talkIcons)
            {
                // All icons start hidden; only the one that RefreshIcon picks is shown.
                icon.gameObject.SetActive(false);
            }

            _iconPool = new System.Collections.Generic.List<TalkIcon>(_talkIcons);
        }
        #endregion

        #region Public Methods
        private void RefreshIcon()
        {
            if (_currentIcon != null)
            {
                _currentIcon.gameObject.SetActive(false);
            }

            // Refills once empty. With three icons, three shows use each icon once; after the
            // refill, the next pick may repeat the last one.
            if (_iconPool.Count == 0)
            {
                _iconPool = new System.Collections.Generic.List<TalkIcon>(_talkIcons);
            }

            _currentIcon = _iconPool.RandomElement();
            _iconPool.Remove(_currentIcon);
            
            _currentIcon.gameObject.SetActive(true);

        }

        public void PlayAnimationShow()
        {
            _bubleAnimator.SetTrigger("BublePop");
        }

        public void PlayAnimationHide()
        {
            // Needs an earlier RefreshIcon, since _currentIcon stays null until the first
            // BubleShow.
            _currentIcon.gameObject.SetActive(false);
            _bubleAnimator.SetTrigger("BubleDissapear");
        }
        
        void BubleShow()
        {
            RefreshIcon();
            if (OnBubleShow != null)
            {
                OnBubleShow();
            }
        }

        void BubleHide()
        {
            if (OnBubleHide != null)
            {
                OnBubleHide();
            }
        }
        
        #endregion

    }
}
