/*
 * Requests external storage permission as soon as this component wakes. The "_Start" scene is
 * loaded once the permission observable emits a value, so if it never emits, no scene is loaded.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.PermissionManagement;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DRARITEC.PatrolQuest.Assets
{
    public class Preloader : MonoBehaviour
    {
        void Awake()
        {
            IExternalStoragePermissionManager externalStoragePermissionManager = new ExternalStoragePermissionManager();

            externalStoragePermissionManager.AskForExternalStorage()
                                            .Subscribe(_ =>
                                             {
                                                 // Runs on each emitted value; the value itself is
                                                 // ignored.
                                                 SceneManager.LoadScene("_Start");
                                             });
        }
    }
}
