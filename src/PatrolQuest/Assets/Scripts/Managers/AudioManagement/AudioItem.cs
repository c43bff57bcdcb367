/*
 * Pairs an inspector-set audio clip with the source type that should play it. The AudioManager
 * loads these from Resources and looks them up by GameObject name.
 */
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.AudioManagement
{
    public class AudioItem : MonoBehaviour
    {
        [SerializeField]
        private AudioClip _clip;
        [SerializeField]
        private AudioSourceTypes _audioSourceType;

        public AudioClip Clip
        {
            get
            {
                return _clip;
            }
        }

        public AudioSourceTypes AudioSourceType
        {
            get
            {
                return _audioSourceType;
            }
        }
    }
}
