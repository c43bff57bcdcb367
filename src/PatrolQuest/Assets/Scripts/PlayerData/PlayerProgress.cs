/*
 * Player progress record that PersistentData turns into XML with XmlSerializer and back, so every
 * public field is stored. Field initializers give the values of a fresh player and of any field
 * absent from earlier saved XML.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Collection;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.LocationManagement;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DRARITEC.PatrolQuest.Assets.Scripts.PlayerData
{
    public class PlayerProgress
    {
        public bool FirstLaunch = true; // Player first app launch
        public bool SecretSkinAvalible = false; // Secret skins are avaliable

        public bool IsFullyRanked = false;
        public bool IsRatingRequestReady = false;
        /// <summary>
        /// Each id appears at most once, because PersistentData.SetTaskComplete skips duplicates.
        /// </summary>
        public List<int> TaskIdComplete = new List<int>(); // List of completed taks
        public List<MinigameTypes> MinigamesPlayed = new List<MinigameTypes>(); // List of minigames
        public List<MinigameTypes> MinigameTutorialsPlayed = new List<MinigameTypes>(); // List of minigame tutorials played

        /// <summary>
        /// Uses SerializableDictionary because XmlSerializer can't handle types implementing
        /// IDictionary. ResetProgress keeps this field, AvailableCharacters and Purchases.
        /// </summary>
        public SerializableDictionary<CharacterTypes, List<string>> SkinsData = new SerializableDictionary<CharacterTypes, List<string>>();

        /// <summary>
        /// PersistentData seeds this from GlobalConfig.StartCharacters when it is empty after
        /// loading.
        /// </summary>
        public List<CharacterTypes> AvailableCharacters = new List<CharacterTypes>(); // List of available characters
        public List<string> Purchases = new List<string>();

        public List<CollectionItem> CollectedItems = new List<CollectionItem>();
        public List<CollectionItem> CollectedCrystals = new List<CollectionItem>();

        public LocationTypes CurrentTrackType = LocationTypes.Menu;
        public List<string> TrackIntroductionsPlayed = new List<string>();
    }
}
