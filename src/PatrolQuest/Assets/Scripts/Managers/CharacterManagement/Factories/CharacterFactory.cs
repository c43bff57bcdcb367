/*
 * Declares CharacterFactory and EnemyFactory as empty classes with no members.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement.Factories
{
    public class CharacterFactory
    {
    }

    public class EnemyFactory
    {
    }
}
