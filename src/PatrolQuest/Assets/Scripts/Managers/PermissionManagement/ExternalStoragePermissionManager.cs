/*
 * Forwards the storage-permission request to the implementation fixed in the constructor, the
 * Android manager, so callers depend only on the interface.
 */
using UniRx;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.PermissionManagement
{
    public class ExternalStoragePermissionManager : IExternalStoragePermissionManager
    {
        private IExternalStoragePermissionManager _manager;
        
        public ExternalStoragePermissionManager()
        {
            _manager = new AndroidExternalStoragePermissionManager();
        }

        public IObservable<Unit> AskForExternalStorage()
        {
            return _manager.AskForExternalStorage();
        }
    }
}
