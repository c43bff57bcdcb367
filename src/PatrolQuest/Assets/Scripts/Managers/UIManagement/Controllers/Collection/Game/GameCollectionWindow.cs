/*
 * Game-scene window that shows one collected item and then closes itself. Item views register
 * through ItemInitializer, which stores each view by ID and pushes the ID into a replay subject.
 * ShowItem returns a cold observable that waits for the requested ID, plays the item's sound,
 * waits CloseTimeout seconds and then closes the window. Because the subject replays, ShowItem
 * works whether it is subscribed before or after the item registered.
 */
using System;
using System.Collections.Generic;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs.Settings;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.AudioManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CollectionManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;
using UniRx;
using UnityDI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Collection.Game
{
    [WindowType(SceneTypes.Game)]
    [CanvasType(typeof(MainOverlayCanvas), true, 0)]
    public class GameCollectionWindow : AbstractControllerManager
    {
        [Dependency]
        public GlobalConfig GlobalConfig
        {
            // Copies the durations out of the config once, at injection. CloseTimeout is the one
            // ShowItem reads.
            set
            {
                FadeDuration = value.CollectionSettings.GameCollectionItemFadeDuration;
                FadeTimeout = value.CollectionSettings.GameCollectionItemFadeTimeout;
                PunchDuration = value.CollectionSettings.GameCollectionItemPunchDuration;
                CloseTimeout = value.CollectionSettings.GameCollectionWindowCloseTimeout;
            }
        }

        [Dependency]
        public CollectionManager CollectionManager { private get; set; }

        private float FadeDuration { get; set; }
        private float FadeTimeout { get; set; }
        private float PunchDuration { get; set; }
        private float CloseTimeout { get; set; }

        private UnityEngine.Vector3 MaxScale = new UnityEngine.Vector3(1.5f, 1.5f, 1f);

        private readonly Dictionary<string, GameCollectionWindowItem> _items = new Dictionary<string, GameCollectionWindowItem>();

        private ReplaySubject<string> _onItemInitialized = new ReplaySubject<string>();

        private void OnDestroy()
        {
            _onItemInitialized.Dispose();
        }

        /// <summary>
        /// Nothing runs until this is subscribed. A subscriber gets three Unit notifications: when
        /// the item ID appears, after the sound step, and when the timer fires. The window closes
        /// only when the whole chain completes, so an error or an early unsubscribe leaves it open.
        /// </summary>
        public IObservable<Unit> ShowItem(string itemID)
        {
            return _onItemInitialized
                .First(initializedItemID => initializedItemID == itemID)
                .AsUnitObservable()
                .Concat(
                    Observable.Create<Unit>(
                        observer =>
                            {
                                // Indexing is safe here: ItemInitializer fills _items before it
                                // publishes the ID, and Concat subscribes this step only after
                                // First has matched.
                                var item = _items[itemID];
                                if(!string.IsNullOrEmpty(item.SoundID))
                                {
                                    // These two sound IDs are not played directly but handed to
                                    // CollectionManager.PlaySound. Any other non-empty ID goes
                                    // straight to AudioManager.
                                    if (item.SoundID ==  "SD0241" || item.SoundID == "SD0242"  )
                                    {
                                        UnityEngine.Debug.Log(item.SoundID);
                                        CollectionManager.PlaySound = item.SoundID;
                                    }else
                                        AudioManager.PlaySound(item.SoundID);
                                }
                                observer.OnNext(Unit.Default);
                                observer.OnCompleted();
                                return Disposable.Empty;
                            }))
                .Concat(Observable.Timer(TimeSpan.FromSeconds(CloseTimeout)).AsUnitObservable())
                .DoOnCompleted(() => UIManager.CloseWindow<GameCollectionWindow>(this));
        }

        [Initializer]
        void ItemInitializer(GameCollectionWindowItem item)
        {
            // Order matters: the dictionary entry must exist before OnNext, because ShowItem's
            // pipeline reads _items as soon as the ID is seen. A duplicate ID overwrites the
            // earlier item.
            _items[item.ID] = item;
            _onItemInitialized.OnNext(item.ID);
        }
    }
}
