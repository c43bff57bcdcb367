/*
 * Awards a reward against the given persistent save data.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Rewards
{
	public interface IReward
	{
		void Award( PersistentData saveData );
	}
}
