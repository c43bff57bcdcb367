/*
 * Fallback for platforms that need no prompt: the observable emits one Unit and completes at once.
 */
using UniRx;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.PermissionManagement
{
    public class CommonExternalStoragePermissionManager : IExternalStoragePermissionManager
    {
        public IObservable<Unit> AskForExternalStorage()
        {
            return Observable.ReturnUnit();
        }
    }
}
