/*
 * Creates a location controller for a location ID and delivers it through an observable.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.LocationManagement.Controllers;
using UniRx;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.LocationManagement.Factories
{
	public interface ILocationFactory
	{
		IObservable<ILocationController> CreateLocation( string locationID );
	}
}
