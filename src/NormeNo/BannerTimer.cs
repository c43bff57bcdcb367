/*
 * Counts down the time left until the next banner may be shown, using the device clock. The
 * Timeout getter first subtracts the time that has passed since the last check. The setter
 * restarts the countdown from now. Reset sets the countdown to the configured interval, and
 * TimeToShowBanner is true once it reaches zero or goes below. On pause or destroy, SaveState
 * writes the remaining seconds and the last check time to PlayerPrefs. LoadState reads them back
 * and handles a clock that was moved backwards.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace NormeNo
{
    public class BannerTimer
    {
        private const string LastCheckTimeKey = "normeno.last_check_time";
        private const string TimeoutKey = "normeno.timeout";

        static readonly DateTime _origin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        readonly Config _config;
        TimeSpan _timeout = TimeSpan.Zero;
        DateTime _lastTimeoutCheck = _origin;

        private TimeSpan Timeout
        {
            get
            {
                UpdateTimeout();
                return _timeout;
            }
            set
            {
                _lastTimeoutCheck = DateTime.Now;
                _timeout = value;
            }
        }

        public BannerTimer(Config config)
        {
            _config = config;

            LoadState();
        }

        public bool TimeToShowBanner()
        {
            return Timeout <= TimeSpan.Zero;
        }

        public void Reset()
        {
            Timeout = _config.ShowBannerInterval;
        }

        public void OnDeactivate()
        {
            SaveState();
        }

        public void OnActivate()
        {
            // Keeps the state in memory once it holds a real check time. It reloads from
            // PlayerPrefs only while the check time is still the epoch default.
            if (_lastTimeoutCheck > _origin)
            {
                return;
            }

            LoadState();
        }

        void UpdateTimeout()
        {
            var currentTime = DateTime.Now;
            // If the clock has moved backwards, no time is taken off. Only the reference point
            // moves.
            if (currentTime > _lastTimeoutCheck)
            {
                _timeout -= (currentTime - _lastTimeoutCheck);
            }
            _lastTimeoutCheck = currentTime;
        }

        void SaveState()
        {
            UpdateTimeout();

            // Seconds are truncated, and a negative remaining time is stored as it is.
            PlayerPrefs.SetInt(TimeoutKey, (int)_timeout.TotalSeconds);
            PlayerPrefs.SetInt(LastCheckTimeKey, (int)(_lastTimeoutCheck - _origin).TotalSeconds);
            PlayerPrefs.Save();

            Debug.Log("State saved");
            Debug.Log("Last timeout check: " + _lastTimeoutCheck);
            Debug.Log("Timeout: " + _timeout.TotalSeconds);
        }

        void LoadState()
        {
            // On a first run both keys are 0, so the last check is the epoch. The next read of
            // Timeout then subtracts decades, and TimeToShowBanner is true at once. Local Now is
            // measured against the UTC epoch the same way on save and on load, so the stored value
            // round-trips.
            _lastTimeoutCheck = _origin.AddSeconds(PlayerPrefs.GetInt(LastCheckTimeKey, 0));
            _timeout = TimeSpan.FromSeconds(PlayerPrefs.GetInt(TimeoutKey, 0));

            // A saved check time in the future means the clock was set back. The gap is taken off
            // the remaining time, so a check 100 s ahead with 600 s left leaves 500 s.
            if (DateTime.Now < _lastTimeoutCheck)
            {
                _timeout -= _lastTimeoutCheck - DateTime.Now;
                _lastTimeoutCheck = DateTime.Now;
            }

            Debug.Log("State loaded");
            Debug.Log("Last timeout check: " + _lastTimeoutCheck);
            Debug.Log("Timeout: " + _timeout.TotalSeconds);
        }
    }
}
