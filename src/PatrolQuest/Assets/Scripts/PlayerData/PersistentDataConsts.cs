/*
 * Holds the string keys for persisted player data; the class is internal to its assembly.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.PlayerData
{
	internal static class PersistentDataConsts
	{
		public const string Progress = "Progress";
		public const string IsFirstStart = "IsFirstStart";
		public const string IsMusicEnabled = "IsMusicEnabled";
		public const string IsSoundEnabled = "IsSoundEnabled";
		/// <summary>
		/// This is the only key that ends with an underscore, and its value, LastMusicTrack_,
		/// differs from its member name.
		/// </summary>
		public const string LastTrack = "LastMusicTrack_";
		public const string LastCollectedSound = "LastCollectedSound";
		public const string IsFinalVideoWatched = "IsFinalVideoWatched";
		public const string ApplicationStartedCount = "ApplicationStartedCount";
		public const string ApplicationStartedTime = "ApplicationStartedTime";
	}
}
