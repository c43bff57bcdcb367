// Stand-in for Unity (UnityEngine audio): sources and clips keep what is set and sound nothing; a clip "plays" for its length.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        private bool _playing;
        private float _playEnd;
        private float _oneShotEnd;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying => (_playing && (loop || Time.unscaledTime < _playEnd)) || Time.unscaledTime < _oneShotEnd;

        public void Play()
        {
            if (clip == null)
            {
                return;
            }
            _playing = true;
            _playEnd = Time.unscaledTime + clip.length;
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            if (oneShot != null)
            {
                _oneShotEnd = Mathf.Max(_oneShotEnd, Time.unscaledTime + oneShot.length);
            }
        }

        public void Stop()
        {
            _playing = false;
            _oneShotEnd = 0f;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, AudioMixerSnapshot> _snapshots = new Dictionary<string, AudioMixerSnapshot>();

        public AudioMixerSnapshot activeSnapshot { get; internal set; }

        /// <summary>
        /// An unknown name creates and keeps a new snapshot here, whereas Unity returns null for a
        /// snapshot the mixer doesn't have.
        /// </summary>
        public AudioMixerSnapshot FindSnapshot(string name)
        {
            if (!_snapshots.TryGetValue(name, out var snapshot))
            {
                _snapshots[name] = snapshot = new AudioMixerSnapshot { name = name, audioMixer = this };
            }
            return snapshot;
        }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; internal set; }

        /// <summary>
        /// Switches at once and ignores timeToReach, whereas Unity blends to the snapshot over that
        /// many seconds.
        /// </summary>
        public void TransitionTo(float timeToReach) => audioMixer.activeSnapshot = this;
    }
}
