/*
 * Collects the MapPointer children of a map block, keeps them hidden until EnablePointers shows
 * those whose task object is active, and records which pointer tag was activated. A pointer
 * activation sets ActivatedPointerTag and emits PointerActivationFinishedObservable. Handlers
 * registered through RegisterHandler are called on that signal. FadeOut triggers fade animations
 * on all pointers and uses the first active pointer's fade completion as one shared signal.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

using DRARITEC.PatrolQuest.Assets.Scripts.Managers.LocationManagement;

using UnityDI;

using UniRx;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Map {
    public class MapPointControllerManager : AbstractControllerManager {
        #region Public Fields

        [ManagerDependency(typeof(MapWindow))]
        public IControllerManager MapWindow {
            set {
                BindTo<MapPointControllerManager>(this, value);
            }
        }

        #endregion

        #region Serialized Fields

        /// <summary>
        /// Serialized track type exposed through TrackType.
        /// </summary>
        [SerializeField]
        private LocationTypes _trackType;

        #endregion

        #region Private Fields

        private readonly List<MapPointer> _pointers = new List<MapPointer>();

        /// <summary>
        /// Not readonly, because RegisterHandler replaces it.
        /// </summary>
        private Subject<Unit> _fadedoutSubject = new Subject<Unit>();
        private readonly Subject<Unit> _pointerActivationFinishedSubject = new Subject<Unit>();

        #endregion

        #region Public Properties

        public LocationTypes TrackType {
            get {
                return _trackType;
            }
        }

        public TaskTag ActivatedPointerTag { get; private set; }

        public IObservable<Unit> FadedoutObservable {
            get {
                return _fadedoutSubject;
            }
        }

        public IObservable<Unit> PointerActivationFinishedObservable {
            get {
                return _pointerActivationFinishedSubject;
            }
        }

        #endregion

        #region AbstractControllerManager overrides

        public override void RegisterHandler<TController>(Action<TController> handler, TController controller) {
            // A new fade-out subject lets a later FadeOut signal again after an earlier one
            // completed. Subscribers must read FadedoutObservable after this call to get the new
            // subject.
            _fadedoutSubject = new Subject<Unit>();
            PointerActivationFinishedObservable.Do(_ => handler.Invoke(controller)).Subscribe().AddTo(this);
        }

        #endregion

        #region Initializers

        [Initializer]
        private void InitializeMapPointer(MapPointer pointerController) {
            // Pointers start hidden; only EnablePointers shows them.
            pointerController.gameObject.SetActive(false);

            _pointers.Add(pointerController);
        }

        #endregion

        #region Handlers

        [Handler]
        private void MapPointerHandler(MapPointer pointerController) {
            // The tag is stored before the signal, so handlers running on
            // PointerActivationFinishedObservable can read it.
            ActivatedPointerTag = pointerController.ButtonTag;
            _pointerActivationFinishedSubject.OnNext(Unit.Default);
        }

        #endregion

        #region Public Methods

        public void EnablePointers(List<MapTask> buttons) {
            foreach (var button in buttons) {
                var currentButton = button;
                // Requires an equal tag and an active task object; an inactive task shows no
                // pointer.
                var pointer = _pointers.Find(x => x.ButtonTag == currentButton.TaskTag && currentButton.gameObject.activeSelf);
                if (pointer == null) {
                    continue;
                }

                pointer.gameObject.SetActive(true);
            }
        }

        public void ActivateReminder(TaskTag tag) {
            _pointers.ForEach(x => {
                if (x.ButtonTag == tag && x.gameObject.activeSelf) {
                    x.EnableReminder();
                }
            });
        }

        public void DisablePointers() {
            _pointers.ForEach(x => x.gameObject.SetActive(false));
        }

        public void FadeOut() {
            // Only the first active pointer's fade completion is awaited. With no active pointer
            // the fade-out signal fires and completes at once.
            var activePointer = _pointers.FirstOrDefault(x => x.GameObject.activeSelf);

            if(activePointer == null) {
                _fadedoutSubject.OnNext(Unit.Default);
                _fadedoutSubject.OnCompleted();
                return;
            }

            activePointer.FadeoutFinishedObservable.DoOnCompleted(() => {
                _fadedoutSubject.OnNext(Unit.Default);
                _fadedoutSubject.OnCompleted();
            }).Subscribe();

            // Triggers the fade on every pointer, not just the one being awaited.
            _pointers.ForEach(x => x.FadeOut());
        }

        #endregion
    }
}
