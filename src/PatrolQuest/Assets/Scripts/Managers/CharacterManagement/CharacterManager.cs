/*
 * Tracks which characters are chosen for the location and for the minigame, builds the location
 * characters into a slot layout, and moves them and the character camera. Selection calls only
 * flip flags in two dictionaries; CreateCharacters later instantiates the slot holder, asks the
 * location factory for each selected character, attaches each one to a slot and registers it by
 * type. The move and activation methods then act on every registered controller. CreateCamera must
 * run before any camera method, and CreateCharacters before anything that reads the slots or their
 * collider. Minigame characters come from a separate factory and are not tracked here.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement.Controllers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement.Factories;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using JetBrains.Annotations;
using UnityDI;
using UnityEngine;
using UniRx;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement
{
    public class CharacterManager : MonoBehaviour
    {
        /// <summary>
        /// Prefab cloned by CreateCamera.
        /// </summary>
        [SerializeField]
        private Camera _characterCameraPrefab = null;

        /// <summary>
        /// Prefab cloned on each CreateCharacters call; the clone must carry a BoxCollider and a
        /// CharacterSlots component, which are read right after instantiation.
        /// </summary>
        [SerializeField]
        private GameObject _charactersSlotsHolder = null;

        /// <summary>
        /// Injected by name; supplies the controllers that CreateCharacter attaches to slots.
        /// </summary>
        [Dependency("LocationCharacterFactory"), UsedImplicitly]
        public ICharacterFactory<ILocationCharacterController> LocationCharacterFactory { private get; set; }

        [Dependency("MinigameCharacterFactory"), UsedImplicitly]
        public IMinigameCharacterFactory MinigameCharacterFactory { private get; set; }

        [Dependency, UsedImplicitly]
        public TasksManager TaskManager { private get; set; }

        /// <summary>
        /// Set by CreateCharacters (with _characterSlots) and stays null before the first call, so
        /// the properties and methods that read it need that call first.
        /// </summary>
        private BoxCollider _slotHolderCollider;
        private CharacterSlots _characterSlots;
        /// <summary>
        /// Set by CreateCamera; camera members read it without a null check.
        /// </summary>
        private Camera _characterCamera;

        public Camera CharacterCamera
        {
            get { return _characterCamera; }
        }

        public Vector3 CharactersFrontPosition
        {
            get { return _characterSlots.FirstSlotFrontPosition; }
        }

        /// <summary>
        /// Combines the camera's x with the first slot's y and z, e.g. camera at x=5 and first slot
        /// at (1, 0, 2) gives (5, 0, 2).
        /// </summary>
        public Vector3 CharactersChaseEndPosition
        {
            get
            {
                return new Vector3(_characterCamera.transform.position.x, _characterSlots.FirstSlotFrontPosition.y,
                    _characterSlots.FirstSlotFrontPosition.z);
            }
        }

        /// <summary>
        /// Read from the center of the cloned slot holder's BoxCollider.
        /// </summary>
        public float CharactersOffsetX
        {
            get { return _slotHolderCollider.center.x; }
        }

        /// <summary>
        /// Selection flags for the location; only default (non-fairy) types are keys, so callers
        /// pass through FairyToDefault before writing here.
        /// </summary>
        private readonly Dictionary<CharacterTypes, bool> _locationSelectedCharacters =
            new Dictionary<CharacterTypes, bool>()
            {
                { CharacterTypes.Alyonka, false },
                { CharacterTypes.Masha, false },
                { CharacterTypes.Sneshka, false },
                { CharacterTypes.Varya, false }
            };

        /// <summary>
        /// Selection flags for the minigame; fairy variants are separate keys and are stored
        /// exactly as passed.
        /// </summary>
        private readonly Dictionary<CharacterTypes, bool> _minigameSelectedCharacters =
            new Dictionary<CharacterTypes, bool>()
            {
                { CharacterTypes.Alyonka, false },
                { CharacterTypes.Masha, false },
                { CharacterTypes.Sneshka, false },
                { CharacterTypes.Varya, false },
                { CharacterTypes.AlyonkaFairy, false },
                { CharacterTypes.MashaFairy, false },
                { CharacterTypes.SneshkaFairy, false },
                { CharacterTypes.VaryaFairy, false }
            };

        /// <summary>
        /// Filled asynchronously as the location factory emits controllers, so right after
        /// CreateCharacters returns it may still lack some selected types.
        /// </summary>
        private Dictionary<CharacterTypes, ILocationCharacterController> _locationCharacterControllers =
            new Dictionary<CharacterTypes, ILocationCharacterController>();


        /// <summary>
        /// Fairy types are folded to their default type first, e.g. MashaFairy sets the Masha flag.
        /// </summary>
        public void SelectCharacterForLocation(CharacterTypes characterType, bool isSelected)
        {
            characterType = CharacterTypeTools.FairyToDefault(characterType);

            if (!SetCharacterSelection(_locationSelectedCharacters, characterType, isSelected))
            {
                Debug.LogErrorFormat("Character with type {0} does not exist in: {1} dictionary", characterType,
                    "_selectedCharacters");
            }
        }

        /// <summary>
        /// Silently ignored unless the character's default type is already selected for the
        /// location; the flag itself is then set on the type as passed, fairy or not.
        /// </summary>
        public void SelectCharacterForMinigame(CharacterTypes characterType, bool isSelected)
        {
            CharacterTypes characterDefaultType = CharacterTypeTools.FairyToDefault(characterType);

            // Builds a fresh list from the location flags on every call.
            if (!GetLocationSelectedCharacters().Contains(characterDefaultType))
            {
                return;
            }

            if (!SetCharacterSelection(_minigameSelectedCharacters, characterType, isSelected))
            {
                Debug.LogErrorFormat("Character with type {0} does not exist in: {1} dictionary", characterType,
                    "_minigameSelectedCharacters");
            }
        }

        /// <summary>
        /// Keeps all keys and only sets every flag to false.
        /// </summary>
        public void ClearLocationSelectedCharacters()
        {
            ResetSelection(_locationSelectedCharacters);
        }

        public void ClearMinigameSelectedCharacters()
        {
            ResetSelection(_minigameSelectedCharacters);
        }

        public void CreateCamera()
        {
            // Each call clones a new camera and replaces the stored reference.
            _characterCamera = Instantiate(_characterCameraPrefab);
        }

        /// <summary>
        /// For offsetX &gt;= 0 returns a cold observable: nothing moves until it is subscribed,
        /// then each frame eases the camera x toward offsetX, emits once and completes when close.
        /// For a negative offsetX the camera jumps at once and the method returns null.
        /// </summary>
        public IObservable<Unit> ChangeCharacterCameraOffset(float offsetX = 0)
        {
            if (offsetX >= 0.0f)
            {
                return Observable.Create<Unit>(
                               obs =>
                               {
                                   var disposable = Observable.EveryUpdate()
                                                              .Subscribe(
                                                                   _ =>
                                                                   {
                                                                       Vector3 currentPosition =
                                                                           _characterCamera.transform.position;
                                                                       // Lerp factor 4 * deltaTime, e.g. about 0.067 at 60
                                                                       // fps, so each frame covers a fixed share of the
                                                                       // remaining gap rather than a fixed distance.
                                                                       _characterCamera.transform.position =
                                                                           Vector3.Lerp(currentPosition,
                                                                               new Vector3(offsetX, currentPosition.y,
                                                                                   currentPosition.z),
                                                                               4.0f * Time.deltaTime);

                                                                       // Compared against the position from before this
                                                                       // frame's step; finishing needs a gap of at most
                                                                       // 0.1, after which x is snapped to the exact target.
                                                                       if (Mathf.Abs(currentPosition.x - offsetX) > 0.1f)
                                                                       {
                                                                           return;
                                                                       }

                                                                       _characterCamera.transform.position =
                                                                           new Vector3(offsetX, currentPosition.y,
                                                                               currentPosition.z);
                                                                       obs.OnNext(Unit.Default);
                                                                       obs.OnCompleted();
                                                                   });

                                   // Disposing the subscription stops the per-frame updates even
                                   // if the target was never reached.
                                   return Disposable.Create(() => disposable.Dispose());
                               })
            ;
            }
            else
            {
                // Negative offsets skip the easing and set x directly, keeping y and z.
                Vector3 currentPosition = _characterCamera.transform.position;
                _characterCamera.transform.position = new Vector3(offsetX, currentPosition.y, currentPosition.z);
            }

            // Only reached from the negative branch, so callers of that case get null instead of
            // an observable.
            return null;
        }

        public void CreateCharacters()
        {
            // Drops controllers from a previous build; the objects themselves are not touched
            // here.
            _locationCharacterControllers.Clear();

            GameObject characterSlotsHolder = Instantiate(_charactersSlotsHolder);
            _slotHolderCollider = characterSlotsHolder.GetComponent<BoxCollider>();
            _characterSlots = characterSlotsHolder.GetComponent<CharacterSlots>();

            // Counts only selected characters, so the n-th selected type met in the loop takes
            // slot n and gaps in the selection leave no empty slots; the slot list needs at least
            // as many entries as selected characters.
            int valuesTrueCount = 0;
            foreach (CharacterTypes characterType in _locationSelectedCharacters.Keys)
            {
                if (_locationSelectedCharacters[characterType])
                {
                    CreateCharacter(characterType, _characterSlots.Slots[valuesTrueCount].transform);
                    valuesTrueCount++;
                }
            }

            // Repositions the slot layout for the number of characters placed, which is also the
            // index range used by CharacterSlots.
            _characterSlots.ConfigureAspectPosition(valuesTrueCount);
        }

        public void CreateCharacter(CharacterTypes characterID, Transform characterSlotTransform)
        {
            // The factory result arrives asynchronously; a null controller is skipped, a non-null
            // one is parented to the slot and stored under its type, replacing any earlier entry.
            // AddTo ties the subscription to this component's lifetime.
            LocationCharacterFactory.CreateCharacter(characterID.ToString())
                                    .Subscribe(CharacterController =>
                                    {
                                        if (CharacterController == null)
                                        {
                                            return;
                                        }

                                        CharacterController.Attacher.AttachTo(characterSlotTransform);
                                        _locationCharacterControllers[characterID] = CharacterController;
                                    })
                                    .AddTo(this);
        }

        /// <summary>
        /// Forwards to every registered controller; characters whose controllers have not arrived
        /// yet are not moved.
        /// </summary>
        public void MoveCharacters(float movementDuration, float maxSpeedFactor)
        {
            foreach (ILocationCharacterController characterController in _locationCharacterControllers.Values)
            {
                characterController.Move(movementDuration, maxSpeedFactor);
            }
        }

        public void MoveCharactersToMinigame(float movementDuration, float maxSpeedFactor)
        {
            foreach (ILocationCharacterController characterController in _locationCharacterControllers.Values)
            {
                characterController.MoveToMinigame(movementDuration, maxSpeedFactor);
            }
        }

        /// <summary>
        /// Tweens the slot holder's x to offset over 0.8 s with OutQuad easing once subscribed; it
        /// completes without emitting a value, and disposing does not stop the tween.
        /// </summary>
        public IObservable<Unit> MoveCharactersToChaseEndPosition(float offset)
        {
            return Observable.Create<Unit>(
                obs =>
                {
                    _characterSlots.transform
                                   .DOMoveX(offset, 0.8f)
                                   .OnComplete(obs.OnCompleted)
                                   .SetEase(Ease.OutQuad);
                    return Disposable.Empty;
                });
        }

        /// <summary>
        /// Passes the type's enum name as the ID; the result is not registered in the location
        /// controller map.
        /// </summary>
        public IObservable<TController> CreateCharacterOfType<TController>(CharacterTypes characterID)
            where TController : Component, IMinigameCharacterController
        {
            return MinigameCharacterFactory.CreateCharacter<TController>(characterID.ToString());
        }

        public List<CharacterTypes> GetLocationSelectedCharacters()
        {
            return _locationSelectedCharacters.Keys
                                              .Where(key => _locationSelectedCharacters[key])
                                              .ToList();
        }

        public List<CharacterTypes> GetMinigameSelectedCharacters()
        {
            return _minigameSelectedCharacters.Keys
                                              .Where(key => _minigameSelectedCharacters[key])
                                              .ToList();
        }

        /// <summary>
        /// Fairy types are mapped to their default type, since location controllers are only stored
        /// under default types; a type with no registered controller makes the dictionary indexer
        /// throw KeyNotFoundException.
        /// </summary>
        public ILocationCharacterController GetLocationCharacterController(CharacterTypes characterType)
        {
            if (CharacterTypeTools.IsFairyTypeCharacter(characterType))
            {
                characterType = CharacterTypeTools.FairyToDefault(characterType);
            }

            return _locationCharacterControllers[characterType];
        }

        /// <summary>
        /// Enables or disables the slot holder collider together with every registered character
        /// object.
        /// </summary>
        public void SetCharactersActive(bool isActive)
        {
            _slotHolderCollider.enabled = isActive;

            foreach (ILocationCharacterController locationCharacterController in _locationCharacterControllers.Values)
            {
                locationCharacterController.GetGameObject().SetActive(isActive);
            }
        }

        /// <summary>
        /// Returns false without writing when the key is absent, which is how callers detect a type
        /// that has no flag in that dictionary.
        /// </summary>
        private bool SetCharacterSelection(Dictionary<CharacterTypes, bool> selectedCharacters,
                                           CharacterTypes characterType, bool isSelected)
        {
            if (!selectedCharacters.ContainsKey(characterType))
            {
                return false;
            }

            selectedCharacters[characterType] = isSelected;
            return true;
        }

        private void ResetSelection(Dictionary<CharacterTypes, bool> selectedCharacters)
        {
            // Keys are copied first so the loop does not write to the dictionary while enumerating
            // it.
            CharacterTypes[] buffer = selectedCharacters.Keys.ToArray();

            for (int i = 0, length = buffer.Length; i < length; i++)
            {
                selectedCharacters[buffer[i]] = false;
            }
        }
    }
}
