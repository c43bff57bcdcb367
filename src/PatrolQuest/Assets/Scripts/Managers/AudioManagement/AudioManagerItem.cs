/*
 * Binds one AudioSource to an AudioSourceTypes value. When dependency injection sets the
 * AudioManager property, the setter registers this item, and OnDisable unregisters it so the
 * manager stops routing that type here.
 */
using UnityDI.SceneObjectBinding;
using UnityDI;
using UnityEngine;
using UnityEngine.Audio;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.AudioManagement
{
    [RequireComponent(typeof(AudioSource))]
    public class AudioManagerItem : SceneObject
    {
        private AudioSource _audioSource;
        private AudioManager _audioManager;
        [SerializeField]
        private AudioSourceTypes _audioSourceType = AudioSourceTypes.MenuSFX;

        [Dependency]
        public AudioManager AudioManager
        {
            private get
            {
                return _audioManager;
            }
            set
            {
                // Registration happens inside the setter, so each assignment registers again. The
                // manager's list gains a duplicate entry, while its type map is simply
                // overwritten.
                _audioManager = value;
                _audioManager.RegisterItem(this);
            }
        }

        public AudioSource AudioSource
        {
            get
            {
                return this.Get(ref _audioSource);
            }
        }

        public AudioSourceTypes AudioSourceType
        {
            get
            {
                return _audioSourceType;
            }
        }

        private void OnDisable()
        {
            if (AudioManager == null)
            {
                return;
            }
            AudioManager.UnregisterItem(this);
        }
    }
}
