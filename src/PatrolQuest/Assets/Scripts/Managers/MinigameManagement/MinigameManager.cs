/*
 * Runs a level's minigames as one chained reactive sequence, which is built and subscribed when a
 * segment trigger is registered. Each round waits for the character to cross a set number of
 * segments and places a minigame object in the first registered container. It then waits for the
 * progress bar to reach the object, pauses for a character choice, and starts a minigame from the
 * factory bound to the chosen type. Victory windows follow, then cameras and characters are
 * restored. Difficulty rounds, boss stages and a victory or chase ending are concatenated, and
 * when the whole chain completes, the four event subjects are completed and the level win window
 * is shown. Steps share the current minigame object and controller, the reward table with its
 * collection HUD, and a deferred boss cleanup action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRARITEC.PatrolQuest.Assets.Scripts.Common;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.AudioManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CollectionManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.GameManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.LocationManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.LocationManagement.Controllers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Factories;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Collection.Game;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI.CharacterSelection;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI.HUD.Chase;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.VictoryUI;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.WinLabel;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using DRARITEC.PatrolQuest.Utility.DeveloperConsole;
using UniRx;
using UnityDI;
using UnityEngine;
using Random = System.Random;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement
{
	public class MinigameManager : MonoBehaviour
	{
		[Dependency]
		public AudioManager AudioManager { private get; set; }

		[Dependency]
		public GlobalConfig GlobalConfig { private get; set; }
		[Dependency]
		public MinigameObjectFactory MinigameObjectFactory { private get; set; }
		[Dependency]
		public TasksManager TasksManager { private get; set; }

		[Dependency]
		public LocationManager LocationManager { private get; set; }

		[Dependency]
		public CharacterManager CharacterManager { private get; set; }

		[Dependency]
		public GameManager GameManager { private get; set; }

		[Dependency]
		public PersistentData SaveData { private get; set; }
		
		[Dependency]
		public LevelProgressBarManager LevelProgressBarManager { private get; set; }
		
		[Dependency]
		public CollectionManager CollectionManager { private get; set; }

		/// <summary>
		/// GetSuitableContainer reads this list when a sequence is built, not when it runs, so
		/// containers must be registered before RegisterEmptySegmentTrigger builds the cycle.
		/// </summary>
		private readonly List<MinigameContainer> _minigameContainers = new List<MinigameContainer>();

		/// <summary>
		/// Maps each minigame type to the factory that builds it. The Factories setter fills it and
		/// CreateMinigame reads it.
		/// </summary>
		private readonly Dictionary<MinigameTypes, IMinigameFactory> _factoryTypeBindings =
			new Dictionary<MinigameTypes, IMinigameFactory>();

		private UIManager _uiManager;
		/// <summary>
		/// Source of the character's segment-entry events that pace the rounds. While it is null,
		/// TriggerMinigameObjectCreation returns an error stream.
		/// </summary>
		private EmptySegmentTrigger _trigger;

		public IMinigameController CurrentMinigameController { get; private set; }

		public MinigameTypes CurrentMinigameType { get; private set; }

		private AbstractMinigameObject _currentMinigameObject;

		[Dependency]
		public UIManager UIManager
		{
			private get { return _uiManager; }
			// The victory windows controller is created only here, so it exists only after
			// UIManager has been injected.
			set
			{
				_uiManager = value;
				_victoryWindowController = new MinigameVictoryWindowsController(value);
			}
		}

		private MinigameVictoryWindowsController _victoryWindowController;

		[Dependency]
		public IEnumerable<IMinigameFactory> Factories
		{
			// A later factory that reports the same minigame type overwrites an earlier one,
			// leaving one factory per type.
			set
			{
				foreach (IMinigameFactory minigameFactory in value)
				{
					SetFactoryTypeBinding(minigameFactory);
				}
			}
		}

		/// <summary>
		/// Maps a completed-minigame count to the item id awarded after that minigame. It is null
		/// or empty when the task has no random rewards.
		/// </summary>
		private Dictionary<int, string> _rewards;
		/// <summary>
		/// Number of rewards not yet revealed. ShowTargetCollectionWindow decrements it.
		/// </summary>
		private int _rewardsLeft;
		/// <summary>
		/// Assigned only when the reward table is non-empty.
		/// </summary>
		private CollectionUIController _collectionHUD;

		#region Properties

		public AbstractMinigameObject CurrentMinigameObject
		{
			get { return _currentMinigameObject; }
		}

		#region Observable

		/// <summary>
		/// Fires each time a regular or boss minigame object is created and initialised.
		/// </summary>
		private Subject<Unit> _minigamePlacedSubject = new Subject<Unit>();

		public IObservable<Unit> MinigamePlacedObservable
		{
			get { return _minigamePlacedSubject; }
		}

		/// <summary>
		/// Fires when the progress bar reaches a placed object, when the character enters the
		/// victory trigger, or when the chase win sequence completes.
		/// </summary>
		private Subject<Unit> _minigameTriggeredSubject = new Subject<Unit>();

		public IObservable<Unit> MinigameTriggeredObservable
		{
			get { return _minigameTriggeredSubject; }
		}

		/// <summary>
		/// Fires on the first minigame state value after StartMinigame.
		/// </summary>
		private Subject<Unit> _minigameStartedSubject = new Subject<Unit>();

		public IObservable<Unit> MinigameStartedStartedObservable
		{
			get { return _minigameStartedSubject; }
		}

		/// <summary>
		/// Fires after a regular minigame's victory windows finish and the cameras are restored,
		/// before the minigame object is reset.
		/// </summary>
		private Subject<Unit> _minigameFinishedSubject = new Subject<Unit>();

		public IObservable<Unit> MinigameFinishedObservable
		{
			get { return _minigameFinishedSubject; }
		}

		#endregion
		
		#endregion Properties

		private void SetFactoryTypeBinding(IMinigameFactory minigameFactory)
		{
			_factoryTypeBindings[minigameFactory.GetMinigameType()] = minigameFactory;
		}

		public void RegisterMinigameContainer(MinigameContainer minigameContainer)
		{
			_minigameContainers.Add(minigameContainer);
		}

		public void RegisterEmptySegmentTrigger(EmptySegmentTrigger trigger)
		{
			// A null trigger leaves the cycle unstarted, because nothing could pace the rounds.
			if(trigger == null)
			{
				Debug.LogError("[MinigameManager::RegisterEmptySegmentTrigger] Trigger is NULL. Aborting.");
				return;
			}

			_trigger = trigger;
			
			// Each successful registration builds and subscribes a new cycle, which AddTo ties to
			// this component's lifetime.
			CreateMinigameCycle();
		}

		private void CreateMinigameCycle()
		{
			// Editor mode plays a single minigame without segment travel, then the victory ending.
			if(GameManager.IsEditorGameMode)
			{
				EditorMinigameCreationSequence()
					.DoOnCompleted(() =>
					{
						// Completing the subjects tells subscribers that no more minigame events
						// will come this level.
						_minigamePlacedSubject.OnCompleted();
						_minigameStartedSubject.OnCompleted();
						_minigameFinishedSubject.OnCompleted();
						_minigameTriggeredSubject.OnCompleted();
						LevelWinWindow window = UIManager.ShowWindow<LevelWinWindow>();
						// ShowVictory runs only after the win window's effects stream completes.
						window.OnWindowEffectsFinished.DoOnCompleted(TasksManager.ShowVictory).Subscribe();
					})
					.Subscribe()
					.AddTo(this);
			}
			else
			{
				_rewards = TasksManager.GetRandomRewards();
				if(_rewards != null && _rewards.Count > 0)
				{
					var task = TasksManager.SelectedTask;
					_collectionHUD = UIManager.ShowWindow<CollectionUIController>();	
					// Icons are ordered by reward key, so the HUD lists items in the order
					// minigames award them. For keys 2 and 0, the item for key 0 comes first.
					var rewards = _rewards.Keys.OrderBy(key => key).Select(key => _rewards[key]).ToList();
					_collectionHUD.SetIcons(rewards);
					
					// Falls back to the task icon when no target icon is set.
					var sprite = task.TargetIcon != null ? task.TargetIcon : task.TaskIcon;
					_collectionHUD.SetTargetCharacterIcon(sprite);
					
					_rewardsLeft = _rewards.Count;
				}

				if(TasksManager.SelectedTask.Type == TaskType.Collection)
				{
					// Item markers are placed at the reward keys, on a bar sized to the first
					// difficulty's game count plus one.
					LevelProgressBarManager.InitItemPositions(_rewards.Keys.ToList(), TasksManager.GetDifficultyGamesCount(0) + 1);
					// Keys and Values are enumerated from the same dictionary, so each icon lines
					// up with the position of its key passed above.
					var rewardIcons = _rewards.Values.Select(rewardID => _collectionHUD.Icons[rewardID]).ToList();
					LevelProgressBarManager.SetItemIcons(rewardIcons);
				}
				// CurrentMinigameType reads Default until StartMinigame sets the first real type.
				CurrentMinigameType = MinigameTypes.Default;

				MinigameCreationLoop()
					.DoOnCompleted(() =>
				{
					_minigamePlacedSubject.OnCompleted();
					_minigameStartedSubject.OnCompleted();
					_minigameFinishedSubject.OnCompleted();
					_minigameTriggeredSubject.OnCompleted();
					LevelWinWindow window = UIManager.ShowWindow<LevelWinWindow>();
					window.OnWindowEffectsFinished
						.DoOnCompleted(() =>
						{
							TasksManager.ShowVictory();

							// The boss cleanup deferred by FinishBossMinigameStage runs here after
							// the win window, then is cleared so it cannot run twice.
							if(_onBossMinigamesFinished != null)
							{
								_onBossMinigamesFinished();
								_onBossMinigamesFinished = null;
							}
						})
						.Subscribe();
				})
					.Subscribe()
					.AddTo(this);
			}
		}

		/// <summary>
		/// Stages run in order: difficulty 0 rounds, then difficulty 1 and 2 rounds, the boss, and
		/// a victory or chase ending, each later stage gated by its predicate. Round counts are
		/// read when the chain is built, while the predicates are passed as functions to
		/// ToConditionalSequence.
		/// </summary>
		private IObservable<IMinigameController> MinigameCreationLoop()
		{
			return MinigameCreationSequence()
				.ToConcatSequence(TasksManager.GetDifficultyGamesCount(0))
				.Concat(MinigameCreationSequence()
				            .ToConcatSequence(TasksManager.GetDifficultyGamesCount(1))
				            .ToConditionalSequence(() => TasksManager.IsDifficultyLevel(1)),
				        MinigameCreationSequence()
				            .ToConcatSequence(TasksManager.GetDifficultyGamesCount(2))
				            .ToConditionalSequence(() => TasksManager.IsDifficultyLevel(2)),
				        BossMinigameCreationSequence().ToConditionalSequence(() => TasksManager.IsBossTask),
				        VictoryObjectCreationSequence().ToConditionalSequence(() => !TasksManager.IsBossTask && TasksManager.SelectedTask.Type != TaskType.Chase),
				        ChaseObjectCreationSequence().ToConditionalSequence(() => TasksManager.SelectedTask.Type == TaskType.Chase));
		}

		/// <summary>
		/// One regular round: travel, place, reach, choose, play, finish. The mixer switches to the
		/// minigame's preset when it starts and back to the Slide preset before the finish windows.
		/// </summary>
		private IObservable<IMinigameController> MinigameCreationSequence()
		{
			return TriggerMinigameObjectCreation(GlobalConfig.SegmentsBetweenMinigames)
				.ContinueWith(GetSuitableContainer())
				.ContinueWith(minigameContainer => CreateRandomMinigameObject(minigameContainer))
				.ContinueWith(minigameObjectPair => TriggerMinigameObject(minigameObjectPair))
				.ContinueWith(minigameObjectPair => SelectMinigame(minigameObjectPair, minigameObjectPair.MinigameObject.AvailableMinigames))
				.ContinueWith(minigameController =>
				{
					AudioManager.ChangeAudioPreset(minigameController.MinigameMixerState);
					return StartMinigame(minigameController);
				})
				.ContinueWith(a =>
				{
					AudioManager.ChangeAudioPreset("Slide");
					return FinishMinigame(a);
				});
		}

		/// <summary>
		/// Boss round with the same travel and reach steps, then every boss stage in turn. The
		/// Slide preset is restored only after the last stage completes.
		/// </summary>
		private IObservable<IMinigameController> BossMinigameCreationSequence()
		{
			return TriggerMinigameObjectCreation(GlobalConfig.SegmentsBetweenMinigames)
				.ContinueWith(GetSuitableContainer())
				.ContinueWith(minigameContainer => CreateBossMinigameObject(minigameContainer))
				.ContinueWith(minigameObjectPair => TriggerMinigameObject(minigameObjectPair))
				.ContinueWith(minigameObjectPair => InitiateBossMinigameSequences(minigameObjectPair).DoOnCompleted(() => AudioManager.ChangeAudioPreset("Slide")));
		}

		private IObservable<IMinigameController> VictoryObjectCreationSequence()
		{
			
			// Ending for tasks that are neither boss nor chase: one segment of travel, a victory
			// trigger object, the character's entry, a delay of TimeToVictoryWindows seconds, then
			// the level victory windows. The final null emission gives it the same element type as
			// the other stages.
			return TriggerMinigameObjectCreation(1)
				.ContinueWith(GetSuitableContainer())
				.ContinueWith(minigameContainer => CreateVictoryWindowObject(minigameContainer))
				.ContinueWith(trigger => TriggerVictoryWindow(trigger))
				.ContinueWith(_ => Observable.Timer(TimeSpan.FromSeconds(GlobalConfig.TimeToVictoryWindows)))
				.ContinueWith(_ =>
				{
					if (_collectionHUD != null)
					{
						_collectionHUD.Hide();
					}
					return _victoryWindowController.ShowLevelVictory();
				})
				.ContinueWith(_ => Observable.Return<IMinigameController>(null));

		}
		private IObservable<IMinigameController> ChaseObjectCreationSequence()
		{
			var chaseConfig = TasksManager.SelectedTask.ChaseObject;
			// Travels the victory object's SegmentsBeforeInit, or zero segments with no chase
			// config. The config is read when the chain is built.
			return TriggerMinigameObjectCreation(chaseConfig == null ? 0 : chaseConfig.VictoryObject.SegmentsBeforeInit)
				.ContinueWith(GetSuitableContainer())
				.ContinueWith(minigameContainer => CreateVictoryWindowObject(minigameContainer))
				.ContinueWith(trigger => TriggerVictoryChaseWindow(trigger))
				.ContinueWith(_ => Observable.Timer(TimeSpan.FromSeconds(GlobalConfig.TimeToVictoryWindows)))
				.ContinueWith(_ => _victoryWindowController.ShowLevelVictory())
				.ContinueWith(_ => Observable.Return<IMinigameController>(null));

		}

		/// <summary>
		/// Skips segment travel and the progress bar trigger, plays one minigame from the first
		/// container, then runs the normal victory ending.
		/// </summary>
		private IObservable<IMinigameController> EditorMinigameCreationSequence()
		{
			return GetSuitableContainer()
				.ContinueWith(minigameContainer => CreateRandomMinigameObject(minigameContainer))
				.ContinueWith(minigameObjectPair => SelectMinigame(minigameObjectPair, minigameObjectPair.MinigameObject.AvailableMinigames))
				.ContinueWith(minigameController => StartMinigame(minigameController))
				.ContinueWith(a => FinishMinigame(a))
				.ContinueWith(_ => VictoryObjectCreationSequence());
		}

		private IObservable<Unit> TriggerMinigameObjectCreation(int segmentToTravel)
		{
            if (_trigger == null)
            {
                return Observable.Throw<Unit>(new Exception("[MinigameManager::TriggerMinigameObjectCreation] Could not subscribe to trigger!"));
            }
			// Completes after the character has entered segmentToTravel segments, emitting once
			// through LastOrDefault. With 0, it completes at once with a default value.
			return _trigger.OnCharacterTriggerEnter
				.Take(segmentToTravel)
				.LastOrDefault()
				.AsUnitObservable()
				.DoOnSubscribe(()=>
					{
						// The marker value is one plus the game counts of every active difficulty
						// level; with counts 3 and 2 on active levels 0 and 1, it is 6. A marker
						// is added each time a travel step is subscribed, and StartMinigame
						// removes one.
						int converter = 1;
						for (int i = 0; i <= TasksManager.MaxDifficultyLevel; i++)
						{
							if (TasksManager.IsDifficultyLevel(i))
							{
								converter += TasksManager.GetDifficultyGamesCount(i);
							}
						}
						LevelProgressBarManager.AddMarker(Vector3.zero, converter);
					});
		}

		private IObservable<MinigameContainer> GetSuitableContainer()
		{
			// Picks the first registered container at the moment this method is called, not when
			// the returned stream is subscribed.
			MinigameContainer container = _minigameContainers.FirstOrDefault();
			return Observable.Return(container);
		}

		private IObservable<VictoryWindowTrigger> CreateVictoryWindowObject(MinigameContainer minigameContainer)
		{
			VictoryWindowTrigger trigger = MinigameObjectFactory.CreateVictoryObject(minigameContainer.MinigamePlaceholder);

			// A missing victory object fails the rest of the chain.
			if(trigger == null)
			{
				return Observable.Throw<VictoryWindowTrigger>(new Exception("[MinigameManager::CreateVictoryWindowObject] Could not create victory object!"));
			}
			
			return Observable.Return(trigger);
		}

		private IObservable<MinigameObjectPair<MinigameObject>> CreateRandomMinigameObject(MinigameContainer minigameContainer)
		{
			MinigameObject minigameObject = MinigameObjectFactory.CreateMinigameObject(minigameContainer.MinigamePlaceholder);

			if(minigameObject == null)
			{
                return Observable.Throw<MinigameObjectPair<MinigameObject>>(new Exception("[MinigameManager::CreateRandomMinigameObject] Could not create random object!"));
			}

			// Init runs before the placed event, so subscribers see an initialised object.
			minigameObject.Init();
			_minigamePlacedSubject.OnNext(Unit.Default);
			return Observable.Return(new MinigameObjectPair<MinigameObject>(minigameContainer, minigameObject));
		}

		private IObservable<MinigameObjectPair<BossMinigameObject>> CreateBossMinigameObject(MinigameContainer minigameContainer)
		{
			BossMinigameObject minigameObject = MinigameObjectFactory.CreateBossMinigameObject(minigameContainer.MinigamePlaceholder);

			if(minigameObject == null)
			{
				return Observable.Throw<MinigameObjectPair<BossMinigameObject>>(new Exception("[MinigameManager::CreateBossMinigameObject] Could not create boss minigame object!"));
			}

			minigameObject.Init();
			_minigamePlacedSubject.OnNext(Unit.Default);
			return Observable.Return(new MinigameObjectPair<BossMinigameObject>(minigameContainer, minigameObject));
		}
		
		private IObservable<MinigameObjectPair<T>> TriggerMinigameObject<T>(MinigameObjectPair<T> minigameObjectPair)
			where T : AbstractMinigameObject
		{
			// Waits for the progress bar to report its target reached. The target offset is set on
			// subscribe from the object's collision child.
			return LevelProgressBarManager
				.OnTargetReached
				.Do(_ => { _minigameTriggeredSubject.OnNext(Unit.Default); })
				.DoOnSubscribe(() =>
				{
					float characterX = Math.Abs(minigameObjectPair.MinigameObject.GetComponentInChildren<PlayerMinigameCollision>().transform.localPosition.x);
					// For a child at local x -2, a characters offset of 1.5 and an additional
					// offset of 0.5, the target offset is 4. Math.Abs makes the child's side
					// irrelevant.
					float targetOffset = characterX + CharacterManager.CharactersOffsetX + GlobalConfig.MinigameTriggerAdditionalOffset;
					LevelProgressBarManager.SetTargetOffsetX(targetOffset);
				})
				.ContinueWith(_ => GameManager.ScrollToMinigame())
				.ContinueWith<Unit, MinigameObjectPair<T>>(Observable.Return(minigameObjectPair));
		}

		private IObservable<Unit> TriggerVictoryWindow(VictoryWindowTrigger trigger)
		{
			// On the character's first entry into the victory trigger, the level is frozen for the
			// ending.
			return trigger.OnCharacterTriggerEnter
				.FirstOrDefault()
				.Do(_ =>
				{
					_minigameTriggeredSubject.OnNext(Unit.Default);

					// Picks one of two victory sounds by whether the completed task count is even
					// or odd.
					var audioName = SaveData.Progress.TaskIdComplete.Count % 2 == 0 ? "S0068" : "S0069";
					AudioManager.PlaySound(audioName);
					
					GameManager.Pause();
					
					GameManager.StopCharacterMovement();
					// The cast requires the location controller to be a LocationController.
					LocationController locationController = (LocationController)LocationManager.LocationController;
					locationController.SlideCameraUp(5f);
					locationController.SetNearActive(false);
					
					if (_collectionHUD != null)
					{
						_collectionHUD.ShowTargetCharacterIcon(0.1f, 2f);
						_collectionHUD.Show();
					}
					
					DeveloperAutoClicker.Instance.SetActive(false);
				})
				.ContinueWith(Observable.Return(Unit.Default));
		}
		
		private IObservable<Unit> TriggerVictoryChaseWindow(VictoryWindowTrigger trigger)
		{
			// The chase UI starts its finish sequence as soon as this step is reached. The
			// triggered event fires when its win sequence completes, and the ending continues on
			// the first chase-finished signal.
			var window = UIManager.GetWindow<ChaseUIController>();
			window.StartFinishSequence(trigger);
			window.StartWinSequenceObservable.DoOnCompleted(() =>
				{
					_minigameTriggeredSubject.OnNext(Unit.Default);
				}).Subscribe();
			
			return window.ChaseFinishedObservable
				.FirstOrDefault()
				.Do(_ =>
				{
					var audioName = SaveData.Progress.TaskIdComplete.Count % 2 == 0 ? "S0068" : "S0069";
					AudioManager.PlaySound(audioName);
					
					GameManager.Pause();
					
					GameManager.StopCharacterMovement();
					LocationController locationController = (LocationController)LocationManager.LocationController;
					locationController.SetNearActive(false);
					DeveloperAutoClicker.Instance.SetActive(false);
				})
				.ContinueWith(Observable.Return(Unit.Default));
		}

		/// <summary>
		/// Concatenates one select-play-finish chain per boss stage. With three stages, only index
		/// 0 waits the configured selection delay, and only index 2 is flagged last, so it defers
		/// cleanup and runs the final timer. With no stages, the result completes immediately.
		/// </summary>
		private IObservable<IMinigameController> InitiateBossMinigameSequences(MinigameObjectPair<BossMinigameObject> minigameObjectPair)
		{
			IObservable<IMinigameController> observable = Observable.Empty<IMinigameController>();
			for(int i = 0; i < minigameObjectPair.MinigameObject.AvailableStages.Count; i++)
			{
				var lastMinigame = i == minigameObjectPair.MinigameObject.AvailableStages.Count - 1;
				BossMinigameObject.Stage stage = minigameObjectPair.MinigameObject.AvailableStages[i];
				observable = observable.Concat(
					SelectMinigame(minigameObjectPair, stage.AvailableMinigames,i == 0 ? -1 : 0 )
						.ContinueWith(minigameController =>
						{
							AudioManager.ChangeAudioPreset("MinigameMusic");
							return StartMinigame(minigameController, true);
						})
						.ContinueWith(minigameController => FinishBossMinigameStage(minigameController, lastMinigame))
						.ContinueWith(final => FinalStageTimer(final, lastMinigame)));
			}

			return observable;
		}

		/// <summary>
		/// The DoOnSubscribe step runs when the chain is subscribed, before the delay. It pauses
		/// the game and offers only the characters that map to the available minigame types.
		/// </summary>
		private IObservable<IMinigameController> SelectMinigame<T>(MinigameObjectPair<T> minigameObjectPair, List<MinigameTypes> availableMinigames, float timeBeforeScreen=-1) where T : AbstractMinigameObject
		{
			DeveloperAutoClicker.Instance.SetActive(false);
			
			MinigameContainer minigameContainer = minigameObjectPair.MinigameContainer;
			T minigameObject = minigameObjectPair.MinigameObject;
			// A negative delay means TimeToPlayerSelection is used; later boss stages pass 0.
			timeBeforeScreen = timeBeforeScreen < 0 ? GlobalConfig.TimeToPlayerSelection : timeBeforeScreen;
			return Observable.Timer(TimeSpan.FromSeconds(timeBeforeScreen))
				.ContinueWith(_ => CharacterManager.ChangeCharacterCameraOffset())
				.ContinueWith(ShowCharacterSelectionWindow())
				.DoOnSubscribe(() =>
				{
					GameManager.Pause();
					CharacterManager.ClearMinigameSelectedCharacters();
					foreach(MinigameTypes minigameType in availableMinigames)
					{
						CharacterTypes characterType = CharactersToMinigames.GetCharacterType(minigameType);
						CharacterManager.SelectCharacterForMinigame(characterType, true);
					}
				})
				.ContinueWith(selectedCharacter =>
				{
					// Picks randomly among the available minigames that map to the chosen
					// character.
					MinigameTypes availableMinigame = availableMinigames.Where(minigameType => CharactersToMinigames.GetCharacterType(minigameType) == selectedCharacter).RandomElement();
					return CreateMinigame(availableMinigame, minigameObject, minigameContainer, LocationManager.CurrentLocationID);
				}).DoOnCompleted(() =>
				{
					// The object becomes current only when minigame creation completes, and
					// FinishMinigame depends on that.
					_currentMinigameObject = minigameObject;
				});
		}

		private IObservable<CharacterTypes> ShowCharacterSelectionWindow()
		{
			// Creation is deferred until subscription, so the HUD is hidden and the windows are
			// shown only when the chain reaches this step.
			return Observable
				.Create<GameCharacterSelectionWindow>(observer=>
				{
					if (_collectionHUD != null)
					{
						_collectionHUD.Hide();
					}
					
					var fade=UIManager.ShowWindow<FadeWindow>();
					
					observer.OnNext(UIManager.ShowWindow<GameCharacterSelectionWindow>());
					observer.OnCompleted();
					return Disposable.Empty;
				})
				.ContinueWith(window =>
				{
					if(window == null)
					{
						return Observable.Throw<CharacterTypes>(new Exception("[MinigameManager::ShowCharacterSelectionWindow] Could not create Window"));
					}
					// The next step runs when OnCharacterSelected completes, using its last value.
					return window.OnCharacterSelected;
				});
		}

		private IObservable<IMinigameController> CreateMinigame(MinigameTypes type, AbstractMinigameObject minigameObject, MinigameContainer minigameContainer, string locationId)
		{
			// A type with no bound factory fails the chain, and the error names the type and the
			// object. Characters are hidden before the factory runs, and factory errors are logged
			// and passed on.
			if(!_factoryTypeBindings.ContainsKey(type))
			{
				return Observable.Throw<IMinigameController>(new Exception("[MinigameManager::CreateMinigame] Could not create minigame of type " + type + " object: " + minigameObject.name));
			}
			CharacterManager.SetCharactersActive(false);

			return _factoryTypeBindings[type].CreateMinigame(locationId, minigameObject, minigameContainer)
				.DoOnError(exception =>{
					Debug.LogError("[MinigameManager::CreateMinigame] Game creation exception.");
					Debug.LogException(exception);
					});
		}

		private IObservable<IMinigameController> StartMinigame(IMinigameController minigameController, bool isBoss=false)
		{
			// Shifts both cameras right by the object's CameraOffset. For an offset of 3, delta is
			// (-3,0,0), and subtracting it adds 3 to x; the finish steps add delta back.
			Vector3 delta = new Vector3(-minigameController.MinigameObject.CameraOffset, 0f, 0f);
			Transform uiCameraTransform = UIManager.GetCanvas<MainCameraCanvas>().Canvas.worldCamera.transform;
			uiCameraTransform.position -= delta;
			CharacterManager.CharacterCamera.transform.position -= delta;



			var music = GlobalConfig.MinigameMusicSettings[minigameController.MinigameType];
			// A boss minigame with no configured music plays Boss_Fight.
			var completeMusic = isBoss && string.IsNullOrEmpty(music) ? "Boss_Fight" : music;
			
			AudioManager.PlayMusic(completeMusic);
			
			CurrentMinigameController = minigameController;
			CurrentMinigameType = minigameController.MinigameType;
			
			// Removes the marker that the travel step added.
			LevelProgressBarManager.RemoveMarker();
			GameManager.OnMinigameStarted();
			
			// Only the first state value triggers the started event.
			minigameController.MinigameState.First().Subscribe(_ =>
			{
				_minigameStartedSubject.OnNext(Unit.Default);
			});
			
			return minigameController.StartMinigame();
		}
		
		private IObservable<IMinigameController> FinalStageTimer(IMinigameController minigameController, bool lastMinigame)
		{
			// Stages other than the last return the victory windows cycle stream. The last stage
			// plays the boss finish sound keyed by the object's name and emits the controller
			// after BossTimeFinal seconds.
			if(!lastMinigame)
			{
				return _victoryWindowController.VictoryWindowsCycleFinished;
			}
			
			Subject<IMinigameController> subject = new Subject<IMinigameController>();
			AudioManager.PlaySound(GlobalConfig.BossFinishSoundSettings[minigameController.MinigameObject.name]);
			Observable.Timer(TimeSpan.FromSeconds(GlobalConfig.BossTimeFinal))
				.Subscribe(_ =>
				{
					subject.OnNext(minigameController);
					subject.OnCompleted();
				});
			return subject;
		}

		private IObservable<IMinigameController> FinishBossMinigameStage(IMinigameController controller, bool lastBossMinigame)
		{
			// Runs the victory windows and, once they complete, undoes the StartMinigame camera
			// shift. On the last stage the final animation plays, the minigame character is
			// hidden, and ClearResources is deferred so it runs after the level win window.
			_victoryWindowController.StartVictoryWindowSequence(controller);
			return _victoryWindowController.VictoryWindowsCycleFinished
				.DoOnCompleted(() =>
				{
					if(lastBossMinigame)
					{
						BossMinigameObject minigameObject = (BossMinigameObject)controller.MinigameObject;
						minigameObject.PlayFinalStage();
						MinigameCharacterController character = minigameObject.GetComponentInChildren<MinigameCharacterController>();
						character.gameObject.SetActive(false);
					}
					
					Vector3 delta = new Vector3(-controller.MinigameObject.CameraOffset, 0f, 0f);
					Transform uiCameraTransform = UIManager.GetCanvas<MainCameraCanvas>().Canvas.worldCamera.transform;
					uiCameraTransform.position += delta;
					CharacterManager.CharacterCamera.transform.position += delta;

					if(lastBossMinigame)
					{
						_onBossMinigamesFinished = controller.ClearResources;
					}
					else
					{
						controller.ClearResources();
					}
				});
		}

		/// <summary>
		/// Holds the last boss stage's ClearResources until CreateMinigameCycle invokes it once.
		/// </summary>
		private Action _onBossMinigamesFinished;

		private IObservable<IMinigameController> FinishMinigame(IMinigameController controller)
		{
			// With no current object, it logs and returns an empty stream, so the round completes
			// without a value.
			if(_currentMinigameObject != null)
			{
				CurrentMinigameController = null;

				// A minigame type is recorded and saved only on its first play.
				if(!SaveData.Progress.MinigamesPlayed.Contains(controller.MinigameType))
				{
					SaveData.Progress.MinigamesPlayed.Add(controller.MinigameType);
					SaveData.SaveProgress();
				}
				
				// Order: reward window, victory windows, then teardown. The finished event fires
				// before the object is reset and its reference cleared, so subscribers can still
				// read CurrentMinigameObject.
				return ShowTargetCollectionWindow()
					.DoOnCompleted(() => _victoryWindowController.StartVictoryWindowSequence(controller))
					.ContinueWith(_ => _victoryWindowController.VictoryWindowsCycleFinished)
					.DoOnCompleted(() =>
					{
						Vector3 delta = new Vector3(-controller.MinigameObject.CameraOffset, 0f, 0f);
						Transform uiCameraTransform = UIManager.GetCanvas<MainCameraCanvas>().Canvas.worldCamera.transform;
						uiCameraTransform.position += delta;
						CharacterManager.CharacterCamera.transform.position += delta;
						
						controller.ClearResources();
	
						_minigameFinishedSubject.OnNext(Unit.Default);
						
						_currentMinigameObject.Reset();
						MinigameObjectFactory.DisableMinigameObject(_currentMinigameObject.gameObject);
						_currentMinigameObject = null;
	
						GameManager.OnMinigameFinished();
						if (_collectionHUD != null)
						{
							_collectionHUD.Show();
						}
						
						CharacterManager.SetCharactersActive(true);
						CharacterManager.ChangeCharacterCameraOffset();
				
						LocationController locationController = (LocationController)LocationManager.LocationController;
						locationController.SetNearActive(true);
						
						CharacterManager.CharacterCamera.fieldOfView = GlobalConfig.CharacterCameraFovValue;

						// Interactivity is unblocked last, after characters, cameras and the near
						// layer are restored.
						UIManager.BlockInteractivity(false, string.Empty);
					});
			}

			Debug.LogError("[MinigameManager::FinishMinigame] Current minigame is NULL.");
			return Observable.Empty<IMinigameController>();

		}

		private IObservable<Unit> ShowTargetCollectionWindow()
		{
			// Shows the reward keyed by the current completed-minigame count. With no table, or no
			// entry for that count, it completes at once. For a count of 2 and a table holding key
			// 2, that item is shown in the window and then on the HUD.
			if(_rewards == null)
			{
				return Observable.ReturnUnit();
			}

			string itemID;
			bool success = _rewards.TryGetValue(TasksManager.MinigameCompletedCount, out itemID);

			if(!success)
			{
				return Observable.ReturnUnit();
			}

			return Observable.Return(UIManager.ShowWindow<GameCollectionWindow>())
				.ContinueWith(gameCollectionWindow => gameCollectionWindow.ShowItem(itemID))
				.DoOnCompleted(() =>
				{
					_collectionHUD.ShowIcon(itemID);
					// When the last reward is revealed on a task that is not a collection task,
					// the target character icon appears.
					if(--_rewardsLeft == 0 && TasksManager.SelectedTask.Type != TaskType.Collection)
					{
						_collectionHUD.ShowTargetCharacterIcon(0.5f, 2f);
					}
				});
		}

		/// <summary>
		/// Carries the container together with the object placed in it, so later steps know both.
		/// </summary>
		private sealed class MinigameObjectPair<TMinigameObject>
			where TMinigameObject : AbstractMinigameObject
		{
			public MinigameObjectPair(MinigameContainer minigameContainer, TMinigameObject minigameObject)
			{
				MinigameContainer = minigameContainer;
				MinigameObject = minigameObject;
			}

			public MinigameContainer MinigameContainer { get; private set; }

			public TMinigameObject MinigameObject { get; private set; }
		}
	}
}
