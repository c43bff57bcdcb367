/*
 * Holds an ordered list of sound ids along with the wall-clock start time and length of the
 * current one. AudioManager polls it each frame and calls GetNextSoundId and then
 * SetCurrentSoundLength to advance it.
 */
using System;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.AudioManagement
{
    public class AudioQueue
    {
        private readonly string[] _sounds;
        private TimeSpan _startTime;
        private int _index = 0;
        private float _soundLength = 0;

        public AudioQueue(string[] sounds)
        {
            _sounds = sounds;
        }

        public bool IsSoundPlaying()
        {
            // Checks the next id, not the current one. If there is no next id or it is null, this
            // returns false and the manager advances immediately.
            if(_index >= _sounds.Length || _sounds[_index] == null)
            {
                return false;
            }

            TimeSpan currentTime = TimeSpan.FromTicks(DateTime.Now.Ticks);

            TimeSpan passedTime = currentTime - _startTime;

            return passedTime.TotalSeconds < _soundLength;
        }

        public bool IsLastSound()
        {
            return _index == _sounds.Length;
        }

        public void SetCurrentSoundLength(float soundLength)
        {
            _soundLength = soundLength;
        }

        public string GetNextSoundId()
        {
            var sound = _sounds.Length > _index ? _sounds[_index] : null;

            _index++;

            _startTime = TimeSpan.FromTicks(DateTime.Now.Ticks);

            return sound;
        }
    }
}
