/*
 * Lists the task kinds, with Default as the last entry.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.PlayerData
{
	public enum TaskType
	{
		BossBattle,
		Chase,
		Collection,
		Place,
		Default
	}
}
