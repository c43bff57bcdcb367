/*
 * Runs the common lifecycle of a minigame, with subclasses supplying character creation and
 * preparation. StartMinigame sets up the location, tutorial window, character slot and minigame
 * UI. It then runs CreateCharacter, PrepareMinigame and the tutorial window's Init in order. When
 * all three complete, it zooms the camera, hides the location character, starts the help and
 * progress timers, and emits on the replayed state stream. OnFinishReady plays the finish
 * animation and phrase, then after a delay FinishMinigame closes the game. Help visibility is
 * driven from Update by _lastResetTime and _isHelpInited, which subclasses change through
 * ResetHelp and StopHelp.
 */
using DG.Tweening;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.AudioManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement.Controllers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.LocationManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.LocationManagement.Controllers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.ResourceManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Tutorial;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityDI;
using DependencyAttribute = UnityDI.DependencyAttribute;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using UniRx;


namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers
{
	public abstract class AbstractMinigameController : SceneObject, IMinigameController
	{
		[Dependency]
		public LocationManager LocationManager
		{
			private get;
			set;
		}

		[Dependency]
		public UIManager UIManager
		{
			protected get;
			set;
		}

		[Dependency]
		public IResourceManager ResourceManager
		{
			protected get;
			set;
		}

		[Dependency]
		public MinigameManager MinigameManager
		{
			protected get;
			set;
		}

		[Dependency]
		public CharacterManager CharacterManager
		{
			protected get;
			set;
		}

		[Dependency]
		public TasksManager TasksManager
		{
			protected get;
			set;
		}

		[Dependency]
		public GlobalConfig GlobalConfig
		{
			protected get;
			set;
		}

		[Dependency]
		public PersistentData SaveData
		{
			protected get;
			set;
		}

		[Dependency]
		public AudioManager AudioManager
		{
			protected get;
			set;
		}

		[Dependency]
		public StatisticManager StatisticManager
		{
			protected get;
			set;
		}

		/// <summary>
		/// Seconds OnFinishReady waits after the finish animation and phrase before calling
		/// FinishMinigame.
		/// </summary>
		[SerializeField]
		private float _finishDelayTime = 1f;

		/// <summary>
		/// When set, MinigameAnimateCameraFov does nothing, but the reset in FinishMinigame and
		/// MinigameAnimateCameraFovTween still change the field of view.
		/// </summary>
		[SerializeField]
		private bool _isIgnoringFovAnimation;

		/// <summary>
		/// Candidate screen ratios; ConfigureAspectPositions takes the CharacterPositionX of the
		/// entry closest to the current screen.
		/// </summary>
		[SerializeField]
		private List<CharacterSlotAspectSettings> _aspectSettings = new List<CharacterSlotAspectSettings>
		{
			new CharacterSlotAspectSettings
			{
				AspectRatio = new Vector2(16f, 9f)
			},
			new CharacterSlotAspectSettings
			{
				AspectRatio = new Vector2(16f, 10f)
			},
			new CharacterSlotAspectSettings
			{
				AspectRatio = new Vector2(533f, 276f)
			},
			new CharacterSlotAspectSettings
			{
				AspectRatio = new Vector2(4f, 3f)
			},
			new CharacterSlotAspectSettings
			{
				AspectRatio = new Vector2(3f, 2f)
			}
		};

		[SerializeField]
		protected Transform _characterSlot;

		protected TutorialWindow TutorialWindow;

		private MinigameUIController _minigameUIController;

		/// <summary>
		/// Set when the progress timer runs to its end, and passed to
		/// TasksManager.CompleteMinigame.
		/// </summary>
		private bool _isSlowlyMinigame;

		private MinigameTypeAttribute _minigameTypeAttribute;

		private IDisposable _disposables;

		private const float HelpTimeDelay = 0.5f;

		private PersistentData _data;

		/// <summary>
		/// Replays its latest value, so a subscriber arriving after OnNext still receives the
		/// controller.
		/// </summary>
		protected ReplaySubject<IMinigameController> _minigameState = new ReplaySubject<IMinigameController>(1);

		private bool _tutorialMessagePlayed;

		private bool _isHelpInited;

		/// <summary>
		/// Time.time of the last ResetHelp; 0 means no help is waiting to reappear.
		/// </summary>
		private float _lastResetTime;

		[SerializeField]
		protected RuntimeAnimatorController _characterRuntimeAnimatorController;

		/// <summary>
		/// The minigame's character: CharacterManager creates it from Characters/Minigame/&lt;name&gt;.
		/// </summary>
		protected string _characterPrefabPath => GetCharacterType().ToString();

		/// <summary>
		/// Creates the character with the controller T added and its skin set, and hands it to
		/// onLoaded; a failed creation hands on null.
		/// </summary>
		protected void LoadPrefabAsync<T>(string characterID, Action<T> onLoaded) where T : Component, IMinigameCharacterController
		{
			// Enum.Parse throws for an id that is not a CharacterTypes name before anything is
			// subscribed; the subscription is disposed together with this component.
			CharacterManager.CreateCharacterOfType<T>((CharacterTypes)Enum.Parse(typeof(CharacterTypes), characterID))
				.Subscribe(onLoaded, exception =>
				{
					Debug.LogException(exception);
					onLoaded(null);
				})
				.AddTo(this);
		}

		public IObservable<IMinigameController> MinigameState
		{
			get
			{
				return this._minigameState;
			}
		}

		public string MinigameMixerState
		{
			get
			{
				// Dance, ThermalScaner and the enum's default value use the "MinigameMusic" mixer
				// state; every other type uses "Minigame".
				return (this.MinigameType == MinigameTypes.Dance || this.MinigameType == MinigameTypes.ThermalScaner || this.MinigameType == default(MinigameTypes)) ? "MinigameMusic" : "Minigame";
			}
		}

		public float FinishDelayTime
		{
			get
			{
				return this._finishDelayTime;
			}
			set
			{
				this._finishDelayTime = value;
			}
		}

		public MinigameTypes MinigameType
		{
			get
			{
				// The attribute is read once from the concrete subclass type and then cached.
				if (this._minigameTypeAttribute == null)
				{
					this._minigameTypeAttribute = MinigameTypeHelper.GetAttribute<MinigameTypeAttribute>(base.GetType());
				}
				return this._minigameTypeAttribute.MinigameType;
			}
		}

		private string TutorialVoiceMessageID
		{
			get
			{
				return this.GlobalConfig.TutorialSoundSettings[this.MinigameType];
			}
		}

		private string VictoryVoiceMessageID
		{
			get
			{
				return this.GlobalConfig.SoundSettings[this.MinigameType];
			}
		}

		public SpriteRenderer MinigameContainerRenderer { get; set; }

		public AbstractMinigameObject MinigameObject { get; set; }

		protected abstract IObservable<string> CreateCharacter(MinigameTypes minigameType);

		protected abstract IObservable<string> PrepareMinigame();

		private string GetStartPhraseSoundId()
		{
			// An exact type match, so subclasses of BossMinigameObject take the tutorial phrase
			// instead.
			if (this.MinigameObject.GetType() == typeof(BossMinigameObject))
			{
				var soundSettingsItem = GlobalConfig.SoundSettings[MinigameType, MinigameObject.name];
				// With no sound entry for this boss name, the id falls back to the object's name
				// followed by " boss audio " (with a trailing space).
				return soundSettingsItem == null ? $"{MinigameObject.name} boss audio " : soundSettingsItem.StartPhraseID;
			}

			return TutorialVoiceMessageID;
		}

		private void PlayFinishPhrase()
		{
			if (this.MinigameObject.GetType() == typeof(BossMinigameObject))
			{
				var soundSettingsItem = GlobalConfig.SoundSettings[MinigameType, MinigameObject.name];
				AudioManager.PlaySound(soundSettingsItem == null ? $"{MinigameObject.name} boss audio " : soundSettingsItem.EndPhraseID);
			}
			else
			{
				this.AudioManager.PlaySound(VictoryVoiceMessageID);
			}
		}

		public virtual void ClearResources()
		{
			this.MinigameObject = null;
			// Destroy removes the whole game object, which also disposes subscriptions added to
			// it, such as the pending finish timer.
			UnityEngine.Object.Destroy(base.gameObject);
		}

		public IObservable<IMinigameController> StartMinigame()
		{
			// InitMinigame must run first because it sets TutorialWindow, which the sequence below
			// uses.
			this.InitMinigame();
			this.StatisticManager.SendGame(this.MinigameType);
			this.ConfigureAspectPositions();
			this._minigameUIController = this.UIManager.ShowWindow<MinigameUIController>();
			// The start phrase plays only on the first window-close signal after this call.
			this.UIManager.CloseCharacterSelectionWindow.First<Unit>().Subscribe(delegate(Unit _)
			{
				this.AudioManager.PlaySound(this.GetStartPhraseSoundId());
			}).AddTo(base.gameObject);
			// If any step errors, the error is logged and passed on, and the completion block
			// below does not run.
			return Observable.ContinueWith<string, IMinigameController>(Observable.DoOnCompleted<string>(Observable.DoOnError<string>(Observable.Do<string>(Observable.Concat<string>(this.CreateCharacter(this.MinigameType), new IObservable<string>[]
			{
				this.PrepareMinigame(),
				this.TutorialWindow.Init()
			}), delegate(string minigamePreparationMessage)
			{
				Debug.Log(minigamePreparationMessage);
			}), delegate(Exception exception)
			{
				Debug.LogException(exception);
			}), delegate
			{
				this.MinigameAnimateCameraFov(this.GlobalConfig.MinigameCameraFovValue, this.GlobalConfig.CharacterCameraFovTime);
				this.CharacterManager.GetLocationCharacterController(this.GetCharacterType()).GetGameObject().SetActive(false);
				// Both timers are kept in _disposables so FinishMinigame can stop them together.
				this._disposables = Observable.Merge<Unit>(new IObservable<Unit>[]
				{
					Observable.Create<Unit>(delegate(IObserver<Unit> observer)
					{
						return Observable.DoOnCompleted<long>(Observable.Timer(TimeSpan.FromSeconds(this.GlobalConfig.FirstHelpStartDelay)), delegate
						{
							// A ResetHelp already made by the subclass leaves _lastResetTime above
							// 1, so the first automatic help is skipped and Update takes over.
							if (this._lastResetTime > 1f)
							{
								return;
							}
							this._isHelpInited = true;
							this.TutorialWindow.ToggleHelp(true);
							this.ApplyHelp();
						}).Subscribe();
					}),
					this.StartMinigameProgressTimer(this.GlobalConfig.MinigameSlowlyTime)
				}).Subscribe().AddTo(this);
				// Emitted before ContinueWith subscribes to _minigameState; the replay buffer of
				// one hands this value to the caller.
				this._minigameState.OnNext(this);
			}), this._minigameState);
		}

		public void MinigameAnimateCameraFov(float endValue, float tweenTime)
		{
			if (this._isIgnoringFovAnimation)
			{
				return;
			}
			// Only the first group of types tweens the camera; the second group and any other type
			// leave it unchanged.
			switch (this.MinigameType)
			{
			case MinigameTypes.MagicGun:
			case MinigameTypes.Dance:
			case MinigameTypes.Hit:
			case MinigameTypes.Light:
			case MinigameTypes.Talk:
			case MinigameTypes.IcePiece:
			case MinigameTypes.FireControl:
			case MinigameTypes.Wind:
			case MinigameTypes.Freezing:
				DOTween.To(() => this.CharacterManager.CharacterCamera.fieldOfView, delegate(float value)
				{
					this.CharacterManager.CharacterCamera.fieldOfView = value;
				}, endValue, tweenTime);
				break;
			case MinigameTypes.Magnifier:
			case MinigameTypes.Flight:
			case MinigameTypes.Puzzle:
			case MinigameTypes.Lever:
			case MinigameTypes.ThermalScaner:
			case MinigameTypes.Teleport:
			case MinigameTypes.NatureControl:
				break;
			default:
				return;
			}
		}

		/// <summary>
		/// Runs for every minigame type and ignores _isIgnoringFovAnimation; the tween is returned
		/// so the caller can chain or kill it.
		/// </summary>
		public DG.Tweening.Tween MinigameAnimateCameraFovTween(float endValue, float tweenTime)
		{
			var progress = CharacterManager.CharacterCamera.fieldOfView;
			return DOTween.To(() => progress, 
				value => { CharacterManager.CharacterCamera.fieldOfView = value; }, 
				endValue, tweenTime);
		}

		private void ConfigureAspectPositions()
		{
			int closestIndex = -1;
			decimal closestDifference = new decimal(0);
			// Screen ratio rounded to two decimals, e.g. 1920x1080 gives 1.78.
			decimal screenRatio = decimal.Round((decimal)Screen.width / Screen.height, 2);
			for (int i = 0; i < this._aspectSettings.Count; i++)
			{
				decimal difference = Math.Abs(screenRatio - this._aspectSettings[i].AspectFactor);
				// A strictly smaller difference replaces the current best, so on a tie the earlier
				// entry wins; an exact match ends the search.
				if (closestIndex == -1 || !(difference >= closestDifference))
				{
					closestIndex = i;
					closestDifference = difference;
					if (closestDifference == new decimal(0))
					{
						break;
					}
				}
			}
			// An empty settings list leaves the slot where it is.
			if (closestIndex == -1)
			{
				return;
			}
			// Only the x position changes; y and z are kept.
			this._characterSlot.localPosition = new Vector3(this._aspectSettings[closestIndex].CharacterPositionX, this._characterSlot.localPosition.y, this._characterSlot.localPosition.z);
		}

		public void InitMinigame()
		{
			// The cast assumes the location controller is a LocationController.
			LocationController locationController = (LocationController)this.LocationManager.LocationController;
			locationController.SetNearActive(false);
			this.TutorialWindow = this.UIManager.GetWindow<TutorialWindow>();
		}

		public void OnFinishReady()
		{
			this.StopHelp();
			this.MinigameObject.PlayFinishAnimation();
			this.PlayFinishPhrase();
			Observable.Timer(TimeSpan.FromSeconds(this._finishDelayTime)).Subscribe(delegate(long _)
			{
				this.FinishMinigame();
			}).AddTo(base.gameObject);
		}

		public void FinishMinigame()
		{
			this.StopHelp();
			// _isSlowlyMinigame is true only if the progress timer reached MinigameSlowlyTime
			// before this call.
			this.TasksManager.CompleteMinigame(this._isSlowlyMinigame);
			// _disposables is set only when StartMinigame's preparation completes, so this call
			// relies on that having happened.
			this._disposables.Dispose();
			DOTween.To(() => this.CharacterManager.CharacterCamera.fieldOfView, delegate(float value)
			{
				this.CharacterManager.CharacterCamera.fieldOfView = value;
			}, this.GlobalConfig.CharacterCameraFovValue, this.GlobalConfig.CharacterCameraFovTime);
			this.UIManager.CloseWindow<MinigameUIController>();
			// Subscribers receive the controller once more and then completion, which marks the
			// minigame as over.
			this._minigameState.OnNext(this);
			this._minigameState.OnCompleted();
			Debug.LogFormat("[AbstractMinigameController::FinishMinigame] Minigame <<{0}>> finished", base.name);
		}

		public virtual void Update()
		{
			// Help reappears only while help is active and a reset time is recorded.
			if (!this._isHelpInited || this._lastResetTime <= 0f)
			{
				return;
			}
			// Example: ResetHelp at t=5 with a HelpTimeout of 3 shows the help on the first frame
			// at or after t=8.
			float elapsed = Time.time - this._lastResetTime;
			if (elapsed < this.HelpTimeout)
			{
				return;
			}
			// Clearing the reset time makes the help appear once per reset instead of every frame.
			this._lastResetTime = 0f;
			this.TutorialWindow.ToggleHelp(true);
			this.ApplyHelp();
		}

		public CharacterTypes GetCharacterType()
		{
			return CharactersToMinigames.GetCharacterType(this.MinigameType);
		}

		private IObservable<Unit> StartMinigameProgressTimer(float maxDuration)
		{
			// Each value updates the UI progress bar; completion marks the game as slow, and
			// subscription clears that mark and reports the start.
			return from a in this.UpdateProgress(maxDuration).Do(delegate(float progress)
			{
				this._minigameUIController.SetMinigameProgress(progress);
			}).DoOnCompleted(delegate
			{
				this.StatisticManager.SendGameTime(this.MinigameType, true);
				this._isSlowlyMinigame = true;
			}).DoOnSubscribe(delegate
			{
				this.StatisticManager.SendGameTime(this.MinigameType, false);
				this._isSlowlyMinigame = false;
			})
			select Unit.Default;
		}

		public IObservable<float> UpdateProgress(float duration)
		{
			// Each call has its own counter, so separate progress streams do not share elapsed
			// time.
			float timeElapsed = 0f;
			// Emits 0 first, then a clamped fraction each frame. After duration seconds the
			// timer's inner stream replaces the per-frame stream through Switch, which emits
			// exactly 1 and completes. Example: for duration 60, the frame at 30 s emits about
			// 0.5.
			return Observable.Concat<float>(new IObservable<float>[]
			{
				Observable.Return<float>(0f),
				Observable.Switch<float>(Observable.Concat<IObservable<float>>(new IObservable<IObservable<float>>[]
				{
					Observable.Return<IObservable<float>>(Observable.EveryUpdate().SelectMany<long, float>(delegate(long _)
					{
						timeElapsed += Time.deltaTime;
						return Observable.Return<float>(Mathf.Clamp01(timeElapsed / duration));
					})),
					Observable.Select<long, IObservable<float>>(Observable.Timer(TimeSpan.FromSeconds(duration)), (long _) => Observable.Return<float>(1f))
				}))
			});
		}

		private float HelpTimeout
		{
			get
			{
				return this.GlobalConfig.MinigameHelpSettings[this.MinigameType].MinigameHelpDelay;
			}
		}

		/// <summary>
		/// Subclasses override this to show their hint whenever help becomes visible.
		/// </summary>
		protected virtual void ApplyHelp()
		{
			UnityEngine.Debug.Log("[AbstractMinigameController] ApplyHelp");
		}

		protected void ResetDanceHelpTweener()
		{
			this.TutorialWindow.HideDanceCursor();
		}

		/// <summary>
		/// Hides the help and restarts the countdown; Update shows it again after HelpTimeout
		/// seconds.
		/// </summary>
		protected void ResetHelp()
		{
			this._isHelpInited = true;
			this._lastResetTime = Time.time;
			this.TutorialWindow.ToggleHelp(false);
		}

		/// <summary>
		/// Stops Update from showing help until ResetHelp is called again.
		/// </summary>
		protected void StopHelp()
		{
			this._isHelpInited = false;
			this.TutorialWindow.ToggleHelp(false);
		}
	}
}
