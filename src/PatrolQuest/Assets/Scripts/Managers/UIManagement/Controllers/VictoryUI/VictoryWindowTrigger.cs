/*
 * Raises OnCharacterTriggerEnter whenever a collider carrying a CharacterSlots component enters
 * this object's trigger, and exposes the inspector-set SegmentsBeforeInit count read-only.
 */
using System;
using UnityDI.SceneObjectBinding;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using UnityDI;
using UnityEngine;
using UniRx;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.VictoryUI
{
    /// <summary>
    /// Класс триггера для запуска UI выбора квеста после завершения игры.
    /// </summary>
    public class VictoryWindowTrigger : SceneObject
    {
        [Dependency]
        public TasksManager TasksManager { private get; set; }

        [SerializeField]
        private int _segmentsBeforeInit;

        private Subject<Unit> _characterTriggerEnterSubject = new Subject<Unit>();

        public int SegmentsBeforeInit { get { return _segmentsBeforeInit; } }
        public IObservable<Unit> OnCharacterTriggerEnter { get { return _characterTriggerEnterSubject; } }

        /// <summary>
        /// Fires on every entry, including repeat entries by the same character; colliders without
        /// CharacterSlots are ignored.
        /// </summary>
        private void OnTriggerEnter(Collider other)
        {
            CharacterSlots slots = other.GetComponent<CharacterSlots>();
            if (slots)
            {
                _characterTriggerEnterSubject.OnNext(Unit.Default);
            }
        }

    }
}
