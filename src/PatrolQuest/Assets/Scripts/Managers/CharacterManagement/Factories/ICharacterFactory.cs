/*
 * Creates a controller for a character ID and delivers it through an observable.
 */
using UniRx;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement.Factories
{
	public interface ICharacterFactory<TController>
	{
		IObservable<TController> CreateCharacter( string characterID );
	}
}
