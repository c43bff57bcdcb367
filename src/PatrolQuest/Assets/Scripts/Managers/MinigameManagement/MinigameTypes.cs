/*
 * Lists the minigame kinds; Default comes last with value 16, one past the sixteen named
 * minigames.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement
{
	public enum MinigameTypes
	{
		Magnifier,
		MagicGun,
		Dance,
		Flight,
		Hit,
		Puzzle,
		Light,
		Talk,
		Lever,
		ThermalScaner,
		IcePiece,
		FireControl,
		Teleport,
		Wind,
		Freezing,
		NatureControl,
		Default
	}
}
