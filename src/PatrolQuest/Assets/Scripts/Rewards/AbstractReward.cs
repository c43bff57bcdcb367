/*
 * Base type whose subclasses apply a reward to the saved player data in Award.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Rewards
{
    public abstract class AbstractReward
    {
        public abstract void Award(PersistentData saveData);
    }
}
