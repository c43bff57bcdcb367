/*
 * Requests external storage access and signals through a Unit observable.
 */
using UniRx;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.PermissionManagement
{
	public interface IExternalStoragePermissionManager
	{
		IObservable<Unit> AskForExternalStorage();
	}
}
