/*
 * Collects resource path strings. Most are format patterns with {0} and {1} placeholders for
 * callers to fill, while the entries under Minigames/Common and the tutorial path are fixed. The
 * last three task settings paths are built by concatenating constants, so each is itself a
 * compile-time constant.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers
{
	public static class ResourcePaths
	{
		/// <summary>
		/// Character paths take one argument, the character ID; for example, Masha gives
		/// Characters/Location/Masha.
		/// </summary>
		public const string LocationCharacterPrefabsPath = "Characters/Location/{0}";
		public const string MinigameCharacterPrefabsPath = "Characters/Minigame/{0}";
		public const string UICharacterPrefabsPath = "Characters/UI/{0}";
		/// <summary>
		/// Fairy UI prefabs sit in a Fairy subfolder under the UI characters folder.
		/// </summary>
		public const string UIMagicCharacterPrefabsPath = "Characters/UI/Fairy/{0}";
		public const string CharacterSkinsPath = "Characters/Skins/{0}";

		/// <summary>
		/// Takes the location ID as its only argument.
		/// </summary>
		public const string LocationPrefabsPath = "Locations/{0}";

		/// <summary>
		/// {0} fills the folder between Minigames and the fixed MinigameObjects folder.
		/// </summary>
		public const string MinigameObjectPrefabsPath = "Minigames/{0}/MinigameObjects";

		private const string MinigamePrefabsCommonPath = "Minigames/{0}/ObjectMinigames/{1}/";
		/// <summary>
		/// Per-minigame paths take two arguments: {0} is the folder under Minigames and {1} is the
		/// folder under ObjectMinigames; for example, A and B give
		/// Minigames/A/ObjectMinigames/B/MagnifierMinigame.
		/// </summary>
		public const string MagnifierMinigamePrefabPath = "Minigames/{0}/ObjectMinigames/{1}/MagnifierMinigame";
		/// <summary>
		/// Paths under Minigames/Common contain no placeholders and need no formatting.
		/// </summary>
		public const string MagnifierMinigameCommonPrefabPath = "Minigames/Common/MagnifierMinigame";
		public const string MagicGunMinigamePrefabPath = "Minigames/{0}/ObjectMinigames/{1}/MagicGunMinigame";
		public const string MagicGunEffectPrefabPath = "Minigames/Common/Electro_Hit";
		public const string MagicGunPrefabPath = "Minigames/Common/MagicGun";
		public const string MagicGunEffectLosePrefabPath = "Minigames/Common/Electro_Hit_lose";
		public const string DanceMinigamePrefabPath = "Minigames/{0}/ObjectMinigames/{1}/DanceMinigame";
		public const string DanceObjectPrefabPath = "Minigames/Common/DanceObjectMinigame";
		public const string DanceCurvyContainerPrefabPath = "Minigames/Common/DanceCurvyContainer";
		public const string DanceConfettiFXPrefabPath = "Minigames/Common/Confetti_FX";
		public const string BossBattleMinigamePrefabPath = "Minigames/{0}/ObjectMinigames/{1}/BossBattleMinigame";
		public const string FireControlMinigamePrefabPath = "Minigames/{0}/ObjectMinigames/{1}/FireControlMinigame";
		public const string FireControlTrailPrefabPath = "Minigames/Common/FireTrail";
		public const string FireFlashEffect = "Minigames/Common/FireFlash";
		public const string FireEffectPrefabPath = "Minigames/Common/Fire";
		public const string FlightMinigamePrefabPath = "Minigames/{0}/ObjectMinigames/{1}/FlightMinigame";
		public const string PuzzleMinigamePrefabPath = "Minigames/{0}/ObjectMinigames/{1}/PuzzleMinigame";
		public const string HitMinigamePrefabPath = "Minigames/{0}/ObjectMinigames/{1}/HitMinigame";
		public const string HitMinigameRepairEffectPrefab = "Minigames/Common/RepairEffectPrefab";
		public const string LightMinigamePrefabPath = "Minigames/{0}/ObjectMinigames/{1}/LightMinigame";
		public const string TalkMinigamePrefabPath = "Minigames/{0}/ObjectMinigames/{1}/TalkMinigame";
		public const string LeverMinigamePrefabPath = "Minigames/{0}/ObjectMinigames/{1}/LeverMinigame";
		public const string LeverMinigameBulletPrefabPath = "Minigames/Common/SlingshotBullet";
		public const string LeverMinigameSlingshotPrefabPath = "Minigames/Common/Slingshot";
		public const string WindMinigamePrefabPath = "Minigames/{0}/ObjectMinigames/{1}/WindMinigame";
		public const string WindMinigameCommonPrefabPath = "Minigames/Common/WindMinigame";
		public const string ThermalScanerMinigamePrefabPath = "Minigames/{0}/ObjectMinigames/{1}/ThermalScanerMinigame";
		public const string ThermalScanerMinigameCommonPrefabPath = "Minigames/Common/ThermalScanerMinigame";
		public const string IcePieceMinigamePrefabPath = "Minigames/{0}/ObjectMinigames/{1}/IcePieceMinigame";
		public const string IcePieceMinigameTeleportFxPrefabPath = "Minigames/Common/FX_TeleportIce";
		public const string TeleportMinigamePrefabPath = "Minigames/{0}/ObjectMinigames/{1}/TeleportMinigame";
		public const string VaryaTeleportFxPrefabPath = "Minigames/Common/Varya_TeleportItem";
		public const string ItemTeleportFxPrefabPath = "Minigames/Common/TeleportItem";
		public const string FreezingMinigamePrefabPath = "Minigames/{0}/ObjectMinigames/{1}/FreezingMinigame";
		public const string NatureControlMinigamePrefabPath = "Minigames/{0}/ObjectMinigames/{1}/NatureControlMinigame";
		/// <summary>
		/// The tutorial hand prefab sits in its own Tutorial folder rather than Common, and needs
		/// no arguments.
		/// </summary>
		public const string MinigamesTutorialPrefabPath = "Minigames/Tutorial/TutorialHandController";

		/// <summary>
		/// Window prefabs take one argument, the window name.
		/// </summary>
		public const string WindowPrefabsPath = "UI/Windows/{0}";
		/// <summary>
		/// Ends with a slash, so a file name can be appended directly; for example, Audio/ plus X
		/// gives Audio/X.
		/// </summary>
		public const string CommonAudioPath = "Audio/";

		/// <summary>
		/// A private project-relative folder, used only to build TaskSettingsCommonFullPath.
		/// </summary>
		private const string ConfigResourcesFolderPath = "Assets/Config/Resources/";
		private const string TaskSettingsCommonPath = "Settings/Tasks/";

		/// <summary>
		/// Joins to Assets/Config/Resources/Settings/Tasks/.
		/// </summary>
		public const string TaskSettingsCommonFullPath = ConfigResourcesFolderPath + TaskSettingsCommonPath;
		/// <summary>
		/// Relative to Assets/Config/Resources/ and without an extension; for example, {0}=3 gives
		/// Settings/Tasks/Task_3_Settings.
		/// </summary>
		public const string TaskSettingsAssetPath = TaskSettingsCommonPath + "Task_{0}_Settings";
		/// <summary>
		/// Appends .asset to the full folder; {0}=3 gives
		/// Assets/Config/Resources/Settings/Tasks/Task_3_Settings.asset, which names the same file
		/// as TaskSettingsAssetPath given the same argument.
		/// </summary>
		public const string TaskSettingsAssetFullPath = TaskSettingsCommonFullPath + "Task_{0}_Settings" + ".asset";
	}
}
