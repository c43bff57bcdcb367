/*
 * Speech bubble for the player character. Clicking it raises OnBubleDown with the bubble itself,
 * and its animator is driven by triggers for pop, disappear and talk states. BubleShow clones
 * CurrentIconPrefab under the TalkIconPosition child at its local origin, then raises OnBubleShow.
 * OnEndCheck raises OnEndCheckAction with the bubble.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Talk
{
    public class TalkCharacterBuble : MonoBehaviour
    {
        public event Action<TalkCharacterBuble> OnBubleDown;
        public event Action OnBubleShow;
        public event Action OnBubleHide;
        public event Action<TalkCharacterBuble> OnEndCheckAction;
        
        public void OnEndCheck() {
            if (OnEndCheckAction != null)
                OnEndCheckAction(this);
        }
        
        public GameObject CurrentIconPrefab;
        private GameObject _currentIcon;
        private Animator _bubleAnimator;
        private TalkIconPosition _iconPosition;
        
        #region Properties

        public void SetTalkSprite()
        {
            _bubleAnimator.SetTrigger("Talk");
        }

        public void SetTalkTrue(bool talkTrue)
        {
            // talkTrue chooses between the two result triggers.
            string t = talkTrue ? "Talk_true" : "Talk_false";
            _bubleAnimator.SetTrigger(t);
        }
        
        public TalkIconPosition IconPosition
        {
            get { return _iconPosition; }
        }
        #endregion
        
        #region MonoBehaviour Callbacks
        private void Awake()
        {
            _bubleAnimator = transform.GetComponent<Animator>();
            _iconPosition = transform.GetComponentInChildren<TalkIconPosition>();
        }
        #endregion

        #region Privade Methods
        private void CreateSmile(GameObject prefab)
        {
            // The copy gets the prefab's name and local scale while sitting under the prefab's
            // parent.
            GameObject icon = Instantiate<GameObject>(prefab);
            icon.SetActive(true);
            icon.transform.SetParent(prefab.transform.parent);
            icon.transform.localScale = prefab.transform.localScale;
            icon.name = prefab.name;

            // SetParent keeps world values by default, so the copy keeps its world size under the
            // icon slot; it is then centred there.
            icon.transform.SetParent(IconPosition.transform);
            icon.transform.localPosition = UnityEngine.Vector3.zero;

            // Only the newest copy is tracked, so PlayAnimationHide deactivates just this one.
            _currentIcon = icon;
        }
        
        void OnMouseDown()
        {
            if (OnBubleDown != null)
                OnBubleDown(this);           
        }

        #endregion     
        #region Public Methods

        public void PlayAnimationShow()
        {
            _bubleAnimator.SetTrigger("BublePop");
        }
        
        public void PlayAnimationHide()
        {
            _currentIcon.gameObject.SetActive(false);
            _bubleAnimator.SetTrigger("BubleDissapear");
        }
        
        void BubleShow()
        {
            CreateSmile(CurrentIconPrefab);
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
