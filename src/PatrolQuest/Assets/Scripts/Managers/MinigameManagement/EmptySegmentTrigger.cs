/*
 * Marks an empty segment. On Start it registers itself with the injected MinigameManager, and each
 * time a collider carrying CharacterSlots enters the trigger it emits OnCharacterTriggerEnter. The
 * subject is disposed together with the object.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using UniRx;
using UnityDI;
using UnityDI.SceneObjectBinding;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement
{
    public class EmptySegmentTrigger : SceneObject
    {
        [Dependency] public MinigameManager MinigameManager { private get; set; }

        Subject<Unit> _characterTriggerEnterSubject = new Subject<Unit>();
        public IObservable<Unit> OnCharacterTriggerEnter => _characterTriggerEnterSubject;

        void Start() {
            MinigameManager.RegisterEmptySegmentTrigger(this);
        }

        void OnDestroy() {
            _characterTriggerEnterSubject.Dispose();
        }
        
        void OnTriggerEnter(UnityEngine.Collider other) {
            // Colliders without CharacterSlots are ignored.
            var character = other.GetComponent<CharacterSlots>();
            if (character != null) {
                _characterTriggerEnterSubject.OnNext(Unit.Default);
            }
        }
    }
}
