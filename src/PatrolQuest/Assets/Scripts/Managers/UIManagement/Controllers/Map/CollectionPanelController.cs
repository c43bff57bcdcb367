/*
 * Shows the collected crystals on the map's collection panel and animates every crystal not yet
 * shown there into place. Item controllers go into a replay subject, so items registered before
 * OnInitialized subscribes are still processed. For each collected but unshown item, OnInitialized
 * marks the item shown, places it at the start position enlarged and transparent, and appends
 * fade, move and scale steps to one shared DOTween sequence. Interactivity stays blocked until
 * that sequence completes. OnItemShown and ItemsAnimationFinishedObservable then fire and
 * complete. If nothing animates, OnComponentsInitialized raises the finished signal instead.
 */
using System;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using DRARITEC.PatrolQuest.Assets.Scripts.Common;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs.Settings;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CollectionManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Collection;

using UnityDI;

using UniRx;

using DG.Tweening;
using DRARITEC.PatrolQuest.Assets.Draritec_Tools.UGUI_UnityExtensions.Scripts;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Map {
    public class CollectionPanelController : AbstractControllerManager {
        #region Public Fields

        [ManagerDependency(typeof(MapWindow))]
        public IControllerManager MapWindow {
            set {
                BindTo<CollectionPanelController>(this, value);
            }
        }

        [Dependency]
        public CollectionManager CollectionManager { private get; set; }

        #endregion

        #region Private Fields

        /// <summary>
        /// Anchored position where newly shown items begin their move.
        /// </summary>
        [SerializeField]
        private RectTransform _newItemStartPositionTransform;

        private const float ItemFadeDuration = 2f;
        private const float ItemMovementDuration = 2.5f;
        private const float ItemScaleFactor = 2.5f;

        /// <summary>
        /// A replay subject gives every registered item to subscribers that arrive later.
        /// </summary>
        private ReplaySubject<CollectionPanelItem> _items = new ReplaySubject<CollectionPanelItem>();
        /// <summary>
        /// Replays the shown ID and the completion, so a late subscriber still sees that the reveal
        /// has ended.
        /// </summary>
        private ReplaySubject<string> _onItemShownSubject = new ReplaySubject<string>();
        private Subject<Unit> _itemsAnimationFinished = new Subject<Unit>();

        /// <summary>
        /// Set when any item starts animating; OnComponentsInitialized checks it so the finished
        /// signal is not raised twice.
        /// </summary>
        private bool _isAnimationActivated;

        #endregion

        #region Public Properties

        public IObservable<string> OnItemShown {
            get {
                return _onItemShownSubject;
            }
        }

        public IObservable<Unit> ItemsAnimationFinishedObservable {
            get {
                return _itemsAnimationFinished;
            }
        }

        #endregion

        #region AbstractControllerManager overrides

        protected override void OnInitialized() {
            base.OnInitialized();

            var collectedCrystals = CollectionManager.GetCollectedCrystals();

            // With no unshown crystals the stream completes at once, so subscribers are not left
            // waiting.
            if(!collectedCrystals.Any(item => item.UnshownOnCollectionWindow)) {
                _onItemShownSubject.OnCompleted();
            }

            // One sequence shared by all items, so several new items animate one after another.
            var resultSequence = DOTween.Sequence();

            _items.Subscribe(panelItem =>
            {
                var collectionItem = collectedCrystals.FirstOrDefault(item => item.ID == panelItem.ID);

                var isCollected = (collectionItem != null);

                panelItem.gameObject.SetActive(isCollected);

                // Uncollected items are hidden; items collected and already shown stay visible
                // without animating.
                if(!isCollected || !collectionItem.UnshownOnCollectionWindow) {
                    return;
                }

                _isAnimationActivated = true;

                // Unblocked with the same key in the sequence's completion callback.
                UIManager.BlockInteractivity(true, "super_hash");

                // Marked before the animation plays, so the next opening of the panel does not
                // replay it.
                CollectionManager.MarkAsShown(collectionItem);

                var image = panelItem.GetComponent<Image>();

                var initialAlpha = image.color.a;

                image.SetAlpha(0f);

                var imageTransform = image.transform.GetComponent<RectTransform>();

                var resultAnchoredPosition = imageTransform.anchoredPosition;

                var parentAnchoredPosition = image.transform.parent.localPosition;

                // Subtracts the parent's local position to express the start point in the item's
                // parent space: a start of (100, 0) with the parent at (40, 10) gives (60, -10).
                imageTransform.anchoredPosition = _newItemStartPositionTransform.anchoredPosition - new Vector2(parentAnchoredPosition.x,
                                                                                                                parentAnchoredPosition.y);
                var resultScale = image.transform.localScale;
                // The item starts at 2.5 times its final scale, for example 1 becomes 2.5, and
                // shrinks back during the move.
                image.transform.localScale = ItemScaleFactor * resultScale;

                // Per item: a 2 s fade-in that plays a sound at its end, a 1.5 s hold that fades
                // to the same alpha, then a 2.5 s move joined with a 2.5 s scale.
                resultSequence = resultSequence.Append(image.DOFade(initialAlpha, ItemFadeDuration).OnComplete(PlaySound))
                                               .Append(image.DOFade(initialAlpha, 1.5f))
                                               .Append(imageTransform.DOAnchorPos(resultAnchoredPosition, ItemMovementDuration))
                                               .Join(image.transform.DOScale(resultScale, ItemMovementDuration));

                // DOTween's OnComplete replaces any earlier callback, so the callback set for the
                // last animated item runs and reports that item's ID.
                resultSequence.OnComplete(() => {
                    UIManager.BlockInteractivity(false, "super_hash");
                    _onItemShownSubject.OnNext(collectionItem.ID);
                    _onItemShownSubject.OnCompleted();

                    _itemsAnimationFinished.OnNext(Unit.Default);
                    _itemsAnimationFinished.OnCompleted();
                 });

                resultSequence.SetDelay(1f).Play();

            }).AddTo(this);
        }

        /// <summary>
        /// Raises the finished signal directly when no item animated, so listeners proceed without
        /// waiting.
        /// </summary>
        public override void OnComponentsInitialized() {
            if(_isAnimationActivated) {
                return;
            }

            _itemsAnimationFinished.OnNext(Unit.Default);
            _itemsAnimationFinished.OnCompleted();
        }

        #endregion

        #region Private Helpers

        /// <summary>
        /// Plays the collection manager's sound only when its ID is non-empty.
        /// </summary>
        private void PlaySound() {
            if (!String.IsNullOrEmpty(CollectionManager.PlaySound))
            {
                AudioManager.PlaySound(CollectionManager.PlaySound);
            }
        }

        #endregion

        #region Initializers

        [Initializer]
        private void ItemInitializer(CollectionPanelItem item) {
            _items.OnNext(item);
        }

        #endregion
    }
}
