/*
 * Names the three scenes: Start, MainMenu and Game.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement
{
	public enum SceneTypes
	{
		Start,
		MainMenu,
		Game,
	}
}
