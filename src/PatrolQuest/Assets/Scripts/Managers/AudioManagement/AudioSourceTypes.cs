/*
 * Names audio channels for music, effects and voice across menu, minigame and slide, plus menu
 * event effects.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.AudioManagement
{
	public enum AudioSourceTypes
	{
		MenuMusic,
		MenuSFX,
		MenuVoice,
		MinigameMusic,
		MinigameSFX,
		MinigameVoice,
		SlideMusic,
		SlideSFX,
		SlideVoice,
		MenuEventSFX
	}
}
