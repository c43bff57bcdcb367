// Stand-in for Prime31 Etcetera (Android): a native alert, logged and answered with its positive button on the next frame.
using System;
using UnityEngine;

namespace Prime31
{
    public static class EtceteraAndroid
    {
        public static void showAlert(string title, string message, string positiveButton)
        {
            Debug.Log("[EtceteraAndroid] Alert \"" + title + "\": " + message + " [" + positiveButton + "]");
            new GameObject("EtceteraAndroidManager").AddComponent<EtceteraAndroidManager>().button = positiveButton;
        }
    }

    public class EtceteraAndroidManager : MonoBehaviour
    {
        public static event Action<string> alertButtonClickedEvent;
        public static event Action alertCancelledEvent;

        internal string button;

        private void Update()
        {
            Destroy(gameObject);
            alertButtonClickedEvent?.Invoke(button);
        }
    }
}
