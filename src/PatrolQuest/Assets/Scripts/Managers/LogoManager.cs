/*
 * Draws a splash logo with IMGUI: a full-screen background plus a centred logo, each tinted by its
 * own colour. ShowLogo activates the object and starts a timer subject that GetLogoTimer exposes;
 * call ShowLogo first or the getter returns null. HideLogo fades the logo alpha to zero, then the
 * background alpha. Afterwards it deactivates and destroys the object, which Awake kept alive
 * across scene loads.
 */
using System;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using UnityDI;
using UnityEngine;
using UniRx;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers
{
	public class LogoManager : MonoBehaviour
	{
		[SerializeField]
		private Texture2D _logoTexture;

		private Texture2D _logoBackgroundTexture;
		private Subject<Unit> _logoTimerSubject;
		private Color _logoTextureColor = Color.white;
		private Color _backgroundTextureColor = Color.white;

		[Dependency]
		public GlobalConfig GlobalConfig { private get; set; }

		private float FadeoutDuration
		{
			get
			{
				return GlobalConfig.LogoManagerSettings.FadeoutDuration;
			}
		}

		private float ScaleFactor
		{
			get
			{
				return GlobalConfig.LogoManagerSettings.ScaleFactor;
			}
		}

		public void Awake()
		{
			_logoBackgroundTexture = Texture2D.whiteTexture;
			DontDestroyOnLoad(gameObject);
		}

		public void ShowLogo(float hideTimeout)
		{
			gameObject.SetActive(true);
			_logoTimerSubject = new Subject<Unit>();
			// The Timer completes after one tick, so late subscribers to the plain Subject get
			// only completion.
			Observable.Timer(TimeSpan.FromSeconds(hideTimeout)).AsUnitObservable().Subscribe(_logoTimerSubject);
		}

		public IObservable<Unit> GetLogoTimer()
		{
			return _logoTimerSubject;
		}

		public void HideLogo()
		{
			// Concat subscribes to the second fade only after the first completes, so the fades
			// run back to back.
			Observable.Concat(FadeOutAlpha(FadeoutDuration).Do(alphaValue => { _logoTextureColor.a = alphaValue; }),
					FadeOutAlpha(FadeoutDuration).Do(alphaValue => { _backgroundTextureColor.a = alphaValue; }))
				.DoOnCompleted(() =>
				{
					gameObject.SetActive(false);
					Destroy(gameObject);
				}).Subscribe().AddTo(this);
		}

		private IObservable<float> FadeOutAlpha(float duration)
		{
			return Observable.Create<float>(observer =>
			{
				// Emits remaining/duration each frame, clamped to 0..1. The timer guarantees a
				// final 0 and completion, even if frame deltas have not yet used up the time.
				float time = duration;
				Observable.Timer(TimeSpan.FromSeconds(duration)).DoOnCompleted(() =>
				{
					observer.OnNext(0);
					observer.OnCompleted();
				}).Subscribe().AddTo(this);
				var periodicUpdate = Observable.EveryUpdate().Subscribe(_ =>
				{
					time -= Time.deltaTime;
					observer.OnNext(Mathf.Clamp01(time / duration));
				}).AddTo(this);

				return Disposable.Create(() =>
				{
					periodicUpdate.Dispose();
				});
			});
		}

		public void OnGUI()
		{
			if (Event.current.type.Equals(EventType.Repaint))
			{
				float aspectRatioTex = (float)_logoTexture.width / (float)_logoTexture.height;
				float aspectRatioScreen = (float)Screen.width / (float)Screen.height;
				int newHeight = 0;
				int newWidth = 0;

				float value = 1;
				// Shrinks only when the texture's width is more than ScaleFactor of the screen
				// width.
				if ((float)_logoTexture.width / (float)Screen.width > this.ScaleFactor)
				{
					value = ScaleFactor;
				}
				// Example: a 1000x500 texture (aspect 2) on a 1920x1080 screen (aspect 1.78) with
				// ScaleFactor 0.5. Since 1000/1920 ≈ 0.52 > 0.5, value = 0.5. The screen aspect is
				// narrower, so width = floor(0.5*1000) = 500 and height = 250, drawn at (710,
				// 415).
				if (aspectRatioScreen > aspectRatioTex)
				{
					newHeight = Mathf.FloorToInt(value * Mathf.Min(_logoTexture.height, Screen.height));
					newWidth = Mathf.RoundToInt(newHeight * aspectRatioTex);
				}
				else
				{
					newWidth = Mathf.FloorToInt(value * Mathf.Min(_logoTexture.width, Screen.width));
					newHeight = Mathf.RoundToInt(newWidth / aspectRatioTex);
				}
				Color oldValue = GUI.color;
				GUI.color = _backgroundTextureColor;
				GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), _logoBackgroundTexture);
				GUI.color = _logoTextureColor;
				GUI.DrawTexture(new Rect((Screen.width - newWidth) / 2f, (Screen.height - newHeight) / 2f, newWidth, newHeight), _logoTexture);
				// Restoring GUI.color keeps other OnGUI drawing untinted.
				GUI.color = oldValue;
			}
		}
	}
}
