/*
 * Plays a full-screen movie through MediaPlayerCtrl and reports its end through a callback.
 * PlayMovie loads the file and registers handlers. The ready handler starts playback at the saved
 * sound setting. The end, error and optional click handlers all call OnEndMovie, which runs the
 * callback once and removes every handler. Any open MarketWindow is hidden while the movie plays
 * and shown again by UnloadVideo. For the localized intro video on a non-first start,
 * StatisticManager.StartMovie is called in PlayMovie and StopMovie when the video is ready.
 */
using System;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Market;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using UnityDI;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers
{
	public class MediaPlayerWrapper : MonoBehaviour
	{
		[SerializeField]
		private MediaPlayerCtrl mediaPlayerCtrl;

		[SerializeField]
		private GameObject backgroundPlane;

		[Dependency]
		public PersistentData PersistentData { private get; set; }

		[Dependency]
		public StatisticManager StatisticManager { private get; set; }

		[Dependency]
		public GlobalConfig GlobalConfig { private get; set; }

		private MediaPlayerFullScreenCtrl fullscreen;
		private Action OnCompleteAction;
		private string _movieName;
		private MarketWindow _hiddenMarketWindow;

		/// <summary>
		/// Set by UnloadVideo when the unloaded movie is the intro.
		/// </summary>
		public bool EndIntro;

		public void Awake()
		{
			fullscreen = GetComponent<MediaPlayerFullScreenCtrl>();
		}

		public void PlayMovie(string movieName, Action onComplete, bool canSkip = true, bool isBackground = true)
		{
            string introVideoName = UnityUi.Localization.Localization.Get("INTRO_VIDEO_NAME");
            if (movieName == introVideoName && !PersistentData.IsFirstStart)
            {
                this.StatisticManager.StartMovie();
            }

            _movieName = movieName;
            // isBackground decides whether the backdrop plane is shown behind the video.
            backgroundPlane.gameObject.SetActive(isBackground);
            gameObject.SetActive(true);
			mediaPlayerCtrl.Load(movieName);

			RegistredEvents(onComplete, canSkip);

			MarketWindow marketWindow = FindObjectOfType<MarketWindow>();
			if (marketWindow != null)
			{
				// Remembered so UnloadVideo re-enables the same window even though
				// FindObjectOfType skips inactive objects.
				_hiddenMarketWindow = marketWindow;
				marketWindow.gameObject.SetActive(false);
			}
		}

		private void RegistredEvents(Action onComplete, bool canSkip)
		{
			OnCompleteAction = onComplete;
			mediaPlayerCtrl.OnReady += PrepareVideo;
			mediaPlayerCtrl.OnVideoError += OnError;
			mediaPlayerCtrl.OnEnd += OnEndMovie;
			// Without canSkip no click handler is added, so a tap cannot end the movie.
			if (canSkip)
				mediaPlayerCtrl.OnClick += OnOnClickMovie;
		}

		private void RemoveEvents()
		{
			OnCompleteAction = null;
			mediaPlayerCtrl.OnReady -= PrepareVideo;
			mediaPlayerCtrl.OnVideoError -= OnError;
			mediaPlayerCtrl.OnEnd -= OnEndMovie;
			mediaPlayerCtrl.OnClick -= OnOnClickMovie;
		}

		private void PrepareVideo()
		{
			Debug.Log("Prepare logo started");
            string introVideoName = UnityUi.Localization.Localization.Get("INTRO_VIDEO_NAME");
            if (_movieName == introVideoName && !PersistentData.IsFirstStart)
            {
                this.StatisticManager.StopMovie();
            }

            // Unsubscribed at once so a later ready event does not restart playback.
            mediaPlayerCtrl.OnReady -= PrepareVideo;
			mediaPlayerCtrl.Play();
			fullscreen.Resize();
			// Volume is all or nothing, following the sound setting.
			mediaPlayerCtrl.SetVolume(PersistentData.IsSoundEnabled ? 1 : 0);
		}

		private void OnError(MediaPlayerCtrl.MEDIAPLAYER_ERROR errorCode, MediaPlayerCtrl.MEDIAPLAYER_ERROR errorCodeExtra)
		{
			Debug.LogError("OnError " + errorCode);
			mediaPlayerCtrl.OnVideoError -= OnError;
			// An error ends the movie like a normal finish, so the callback still runs.
			OnEndMovie();
		}

		public void Pause(bool set)
		{
			if (set)
			{
				mediaPlayerCtrl.Pause();
				// Removing the click handler while paused keeps a tap from ending the movie.
				mediaPlayerCtrl.OnClick -= OnOnClickMovie;
			}
			else
			{
				mediaPlayerCtrl.Play();
				mediaPlayerCtrl.OnClick += OnOnClickMovie;
			}
		}

		private void OnOnClickMovie()
		{
			Debug.Log("OnClick movie " + mediaPlayerCtrl.m_strFileName);
			mediaPlayerCtrl.OnClick -= OnOnClickMovie;
			OnEndMovie();
		}

		private void OnEndMovie()
		{
			Debug.Log("OnEnd movie " + mediaPlayerCtrl.m_strFileName);
			mediaPlayerCtrl.OnEnd -= OnEndMovie;

			if (OnCompleteAction != null)
			{
				// Cleared after the call, so a second end, error or click does not run the
				// callback again.
				OnCompleteAction();
				OnCompleteAction = null;
			}

			// The click handler is removed here along with the other handlers.
			RemoveEvents();
		}

		/// <summary>
		/// RemoveEvents runs after the callback, so handlers registered during the callback are
		/// removed too.
		/// </summary>
		public void UnloadVideo()
		{
            if (_movieName == UnityUi.Localization.Localization.Get("INTRO_VIDEO_NAME"))
            {
                EndIntro = true;
            }

            Debug.Log("Unloading video...");
			RemoveEvents();
			gameObject.SetActive(false);
			mediaPlayerCtrl.Stop();
			mediaPlayerCtrl.UnLoad();

			// Falls back to searching the scene when no window was hidden by PlayMovie.
			MarketWindow marketWindow = _hiddenMarketWindow != null ? _hiddenMarketWindow : FindObjectOfType<MarketWindow>();
			_hiddenMarketWindow = null;
			if (marketWindow != null)
			{
				marketWindow.gameObject.SetActive(true);
			}
		}
	}
}
