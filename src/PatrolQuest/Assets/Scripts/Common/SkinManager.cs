/*
 * Keeps skin materials for each playable character type, loaded from Resources. It tracks the
 * equipped material per type and a linked-list node the character selector browses with
 * wrap-around. Persisted SkinsData stores, per type, the names of owned skins with the equipped
 * one first. Load reads that list, and SaveCurrentSkin rewrites it. Injecting SaveData runs Load,
 * so the other methods rely on that injection having happened. Shop purchases return observables
 * that reload the data when the shop closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.CharacterSelection;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Shop;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using UniRx;
using UnityDI;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using SceneManager = DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement.SceneManager;


namespace DRARITEC.PatrolQuest.Assets.Scripts.Common
{
    public class SkinManager
    {
        private UIManager _uiManager;
        private PersistentData _saveData;
        
        /// <summary>
        /// The equipped material per character type, set only when the skin is owned or loaded from
        /// save data.
        /// </summary>
        private Dictionary<CharacterTypes, Material> _characterSkinCurrent;
        /// <summary>
        /// The node the selector currently shows. Its List is that type's full skin list, so Next
        /// and Previous move through all loaded skins.
        /// </summary>
        private Dictionary<CharacterTypes, LinkedListNode<Material>> _characterSelectorSkinData;
        private CharacterTypes _currentCharacter;        
        
        [Dependency]
        public PersistentData SaveData
        {
            private get { return _saveData; }
            // Assigning the field before Load matters, because Load reads SaveData through the
            // getter.
            set
            {
                _saveData = value;
                Load();
            }
        }

        [Dependency]
        public SceneManager SceneManager { private get; set; }

        [Dependency]
        public TasksManager TaskManager { private get; set; }
        
        [Dependency]
        public StatisticManager StatisticManager { private get; set; }               

        [Dependency]
        public UIManager UIManager
        {
            private get { return _uiManager; }
            set { _uiManager = value; }
        }

        /// <summary>
        /// Each call builds both dictionaries anew with freshly instantiated materials, dropping
        /// any previous selector position.
        /// </summary>
        private void Load()
        {
            _characterSkinCurrent = new Dictionary<CharacterTypes, Material>();
            _characterSelectorSkinData = new Dictionary<CharacterTypes, LinkedListNode<Material>>();

            var values = Enum.GetValues(typeof(CharacterTypes));
            foreach (var value in values)
            {
                CharacterTypes characterType = (CharacterTypes)(int)value;

                // Default and fairy types get no entries, so the public methods log or return
                // early for them.
                if (characterType == CharacterTypes.Default || characterType.IsFairyTypeCharacter())
                {
                    continue;
                }

                LinkedList<Material> characterSkins = new LinkedList<Material>(LoadAndInstantiateMaterials(characterType));

                if (SaveData.Progress.SkinsData.ContainsKey(characterType))
                {
                    // The first saved name is the equipped skin. An empty saved list falls back to
                    // the first loaded material.
                    var currentMaterialNode = SaveData.Progress.SkinsData[characterType].Count > 0
                        ? characterSkins.Find(characterSkins.FirstOrDefault(x => x.name == SaveData.Progress.SkinsData[characterType][0]))
                        : characterSkins.First;

                    _characterSelectorSkinData.Add(characterType, currentMaterialNode);
                    _characterSkinCurrent.Add(characterType, currentMaterialNode.Value);
                    continue;
                }
                
                // A type with no saved entry starts on its first loaded material, which is
                // recorded as owned and saved at once.
                LinkedListNode<Material> defaultMaterialNode = characterSkins.First;

                _characterSelectorSkinData.Add(characterType, defaultMaterialNode);
                _characterSkinCurrent.Add(characterType, defaultMaterialNode.Value);

                SaveData.Progress.SkinsData.Add(characterType, new List<string>{defaultMaterialNode.Value.name});
                SaveData.SaveProgress();
            }
        }

        private List<Material> LoadAndInstantiateMaterials(CharacterTypes characterType)
        {
            List<Material> materials = new List<Material>();
            
            // Materials come from the Resources folder named after the enum value under
            // Characters/Skins.
            var path = string.Format("Characters/Skins/{0}", characterType).ToString();
            var originMaterials = Resources.LoadAll<Material>(path);
            foreach (var originMaterial in originMaterials)
            {
                // Instantiating gives a separate copy per load. The name is reset because
                // Instantiate appends "(Clone)", and saved names are matched exactly against
                // material names.
                Material material = Object.Instantiate(originMaterial);
                material.name = originMaterial.name;
                materials.Add(material);
            }
            return materials;
        }

        public void SetCurrentSkin(ISkinnable characterController, bool onLocation = false)
        {
            // The type is parsed from the skin's name, ignoring case.
            var characterType = GetCharacterType(characterController.Skin.Name);
            if (characterType.IsFairyTypeCharacter())
            {
                Debug.Log("[SkinManager::SetCurrentSkin] is magic character type" + characterType);
                return;
            }
            
            if (!_characterSkinCurrent.ContainsKey(characterType))
            {
                Debug.LogError("[SkinManager::SetCurrentSkin] Materials were not loaded for character " + characterType);
                return;
            }

            Material material = _characterSkinCurrent[characterType];
            
            // Only calls made on a location also report the equipped skin to statistics.
            if (onLocation)
            {
                StatisticManager.SendDress(characterController.Skin.Name, material.name);
            }
            
            characterController.Skin.SetSkin(material);
            // Reapplying the equipped skin still rewrites the save, moving its name to the front.
            SaveCurrentSkin(characterType, material.name);           
        }
        
        public void SetSkin(ISkinnable characterController, string skinName)
        {
            var characterType = GetCharacterType(characterController.Skin.Name);
            if (characterType.IsFairyTypeCharacter())
            {
                Debug.Log("[SkinManager::SetCurrentSkin] is magic character type" + characterType);
                return;
            }
            
            if (!_characterSkinCurrent.ContainsKey(characterType))
            {
                Debug.LogError("[SkinManager::SetCurrentSkin] Materials were not loaded for character " + characterType);
                return;
            }

            // The match is by substring, so the first material whose name contains skinName wins.
            // Unlike the selector methods, this leaves _characterSkinCurrent and the selector node
            // unchanged.
            var material = _characterSelectorSkinData[characterType].List.FirstOrDefault(x => x.name.Contains(skinName));
            
            if (material == null)
            {
                return;
            }
            
            characterController.Skin.SetSkin(material);
            // SaveCurrentSkin puts the name first in the saved list, adding it if it was not
            // there, without any ownership check.
            SaveCurrentSkin(characterType, material.name);
        }

        public bool IsSetNextSkin(ISkinnable characterController)
        {
            var characterType = GetCharacterType(characterController.Skin.Name);

            if (!_characterSelectorSkinData.ContainsKey(characterType))
            {
                Debug.LogError("[SkinManager::SetNextSkin] Materials were not loaded for character " + characterType);
                return false;
            }

            // Advances one node and wraps from the last skin to the first.
            _characterSelectorSkinData[characterType] = _characterSelectorSkinData[characterType].Next ?? _characterSelectorSkinData[characterType].List.First;

            var materialName = _characterSelectorSkinData[characterType].Value.name;

            // A "clothes_03" skin is skipped with one extra step while the secret skin is locked.
            // For example, with skins A, B, C where C is that skin, moving on from B lands on A.
            if (materialName.Contains("clothes_03") && !SaveData.Progress.SecretSkinAvalible)
            {
                _characterSelectorSkinData[characterType] = _characterSelectorSkinData[characterType].Next ?? _characterSelectorSkinData[characterType].List.First;
            }
            
            characterController.Skin.SetSkin(_characterSelectorSkinData[characterType].Value);
            // The new skin is applied for preview either way. The result reports ownership, and an
            // owned skin also becomes equipped and is saved.
            return IsSkinAvailable(characterType, _characterSelectorSkinData[characterType].Value);
        }

        public bool IsSetPreviousSkin(ISkinnable characterController)
        {
            CharacterTypes characterType = GetCharacterType(characterController.Skin.Name);

            if (!_characterSelectorSkinData.ContainsKey(characterType))
            {
                Debug.LogError("[SkinManager::SetPreviousSkin] Materials were not loaded for character " + characterType);
                return false;
            }

            // Mirror of IsSetNextSkin: steps back and wraps from the first skin to the last.
            _characterSelectorSkinData[characterType] = _characterSelectorSkinData[characterType].Previous ?? _characterSelectorSkinData[characterType].List.Last;

            var materialName = _characterSelectorSkinData[characterType].Value.name;

            if (materialName.Contains("clothes_03") && !SaveData.Progress.SecretSkinAvalible)
            {
                _characterSelectorSkinData[characterType] = _characterSelectorSkinData[characterType].Previous ?? _characterSelectorSkinData[characterType].List.Last;
            }
            characterController.Skin.SetSkin(_characterSelectorSkinData[characterType].Value);
            return IsSkinAvailable(characterType, _characterSelectorSkinData[characterType].Value);
        }
        
        public void SetAvailableSkin(ISkinnable characterController, bool isRandom = false)
        {
            CharacterTypes characterType = GetCharacterType(characterController.Skin.Name);

            if (!_characterSelectorSkinData.ContainsKey(characterType))
            {
                Debug.LogError("[SkinManager::SetAvailableSkin] Materials were not loaded for character " + characterType);
                return;
            }

            // Reloading resets the selector to the saved equipped skin, discarding any unowned
            // skin being previewed.
            _characterSelectorSkinData.Clear();
            Load();

            if (isRandom)
            {
                // A float in [0, count) is truncated to an index into the owned names. For
                // example, with three owned skins, 2.7 becomes index 2.
                int matInd = (int)UnityEngine.Random.Range(0f, SaveData.Progress.SkinsData[characterType].Count);
                var material =
                    _characterSelectorSkinData[characterType].List.FirstOrDefault(x =>
                        x.name == SaveData.Progress.SkinsData[characterType].ElementAt(matInd));

                _characterSkinCurrent[characterType] = material;
                _characterSelectorSkinData[characterType] = _characterSelectorSkinData[characterType].List.Find(material);
                characterController.Skin.SetSkin(_characterSkinCurrent[characterType]);
            }
            else
            {
                // Writes the equipped material into the selector node's Value, then applies it.
                _characterSelectorSkinData[characterType].Value = _characterSkinCurrent[characterType];
                characterController.Skin.SetSkin(_characterSkinCurrent[characterType]);
            }
        }
        
        public IObservable<Unit> BuyCurrentCharacter(ShopWindowType type)
        {
            var shopWindow = UIManager.GetWindow<ShopWindow>();
            
            shopWindow.DontShowBanner();
            shopWindow.UpdateWindowType(type, "Charselect_lock");
            // Following UniRx semantics, Load runs when the returned stream completes for a
            // subscriber, so purchases written to save data then show up.
            return shopWindow.ShopClosedObservable.DoOnCompleted(() =>
            {
                Load();
            });
        }
        
        public string GetCurrentSkinName(CharacterCarouselSlot slot)
        {
            // Default has no dictionary entry, so an empty name is returned instead of looking one
            // up.
            if (slot.CharacterType == CharacterTypes.Default)
            {
                return string.Empty;
            }
            
            return _characterSelectorSkinData[slot.CharacterType].Value.name;
        }
        
        public IObservable<Unit> BuySkinPack(ShopWindowType type)
        {
            var shopWindow = UIManager.GetWindow<ShopWindow>();
            
            shopWindow.DontShowBanner();
            shopWindow.UpdateWindowType(type, "Charselect_costume");
            return shopWindow.ShopClosedObservable.DoOnCompleted(() =>
            {
                Load();
            });
        }
        
        public bool IsCurrentSkinAvailable(CharacterTypes characterType)
        {
            _currentCharacter = characterType;
            
            // Types without entries return false. Otherwise the selector's material is checked,
            // and if it is owned it also becomes equipped and is saved.
            return _characterSkinCurrent.ContainsKey(characterType) && IsSkinAvailable(characterType, _characterSelectorSkinData[characterType].Value);
        }

        private bool IsSkinAvailable(CharacterTypes characterType, Material material)
        {
            // Ownership means the material's name is in the saved list for that type.
            if (!SaveData.Progress.SkinsData[characterType].Contains(material.name))
            {
                return false;
            }

            _characterSkinCurrent[characterType] = material;
            SaveCurrentSkin(characterType, material.name);
            return true;
        }
        
        private void SaveCurrentSkin(CharacterTypes characterType, string materialName)
        {
            // Removing every copy before inserting keeps a single entry at the front. For example,
            // [a, b, c] with c becomes [c, a, b].
            SaveData.Progress.SkinsData[characterType].RemoveAll(x => x == materialName);
            SaveData.Progress.SkinsData[characterType].Insert(0, materialName);
            SaveData.SaveProgress();
        }

        private CharacterTypes GetCharacterType(string name)
        {
            // Enum.Parse throws when no enum name matches, ignoring case.
            return (CharacterTypes)Enum.Parse(typeof(CharacterTypes), name, true);
        }
    }
}
