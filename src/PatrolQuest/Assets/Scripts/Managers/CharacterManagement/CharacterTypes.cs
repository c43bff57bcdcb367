/*
 * Lists the character kinds, including a Default entry and Fairy variants.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement
{
	public enum CharacterTypes
	{
		Alyonka,
		Masha,
		Sneshka,
		Varya,
		Default,
		AlyonkaFairy,
		MashaFairy,
		SneshkaFairy,
		VaryaFairy
	}
}
