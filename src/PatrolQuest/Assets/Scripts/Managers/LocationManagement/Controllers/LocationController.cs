/*
 * Drives a location's parallax layers by pushing one shared speed factor into every child
 * ScrollingScript, ramping it with DOTween tweens. Move raises the speed and sets a realtime
 * deadline. Update ramps the speed back to zero once the deadline passes, so repeated Move calls
 * keep the scene scrolling. MoveToMinigame instead runs one long ease-in ramp from 1 down to 0.
 * Every time the speed reaches zero, ScrollingFinishedObservable emits. Pause and Resume freeze
 * and restore this machinery through the _instantStop flag, which Update, Move and MoveToMinigame
 * all honour.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using DG.Tweening;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using UniRx;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.LocationManagement.Controllers
{
	public class LocationController : ExtendedSceneObject, ILocationController
	{
		/// <summary>
		/// Length in seconds of the ramp up in Move and the ramp down in Update.
		/// </summary>
		private const float TweenDuration = 0.3f;

		/// <summary>
		/// Emits from UpdateScrollingScripts whenever a speed of zero or less is applied, including
		/// the zero set by Pause.
		/// </summary>
		private Subject<Unit> _scrollingFinishedSubject = new Subject<Unit>();

		/// <summary>
		/// Ground children's sprite renderers on layer 12, faded by SetNearActive; stays null when
		/// there is no Ground scroller.
		/// </summary>
		private SpriteRenderer[] _nearTaggedObjects;
		private List<ScrollingScript> _scrollingScripts;
		private Dictionary<string, ScrollingScript> _scrollingScriptsDictionary;
		private List<SpriteRenderer> _roadSegments;

		/// <summary>
		/// Deadline on Time.realtimeSinceStartup after which Update starts the ramp down.
		/// </summary>
		private float _targetTime;
		private float _speedFactor;
		private Tweener _accelerationTweener;
		private Tweener _decelerationTweener;
		private bool _instantStop;
		/// <summary>
		/// Latch set by CanPlaySoundNarrator and cleared when the MoveToMinigame ramp completes.
		/// </summary>
		private bool isAlreadyPlaying;

		[Dependency]
		public CharacterManager CharacterManager { private get; set; }

		[Dependency]
		public TasksManager TaskManager { private get; set; }

		[Dependency]
		public GlobalConfig GlobalConfig { private get; set; }

		public IObservable<Unit> ScrollingFinishedObservable
		{
			get { return _scrollingFinishedSubject; }
		}

		public bool CanPlaySoundNarrator
		{
			get
			{
				// Reading this property changes state: after the first true it returns false until
				// the latch is cleared.
				if (isAlreadyPlaying) return false;

				var movementFactor = _scrollingScriptsDictionary["Ground"].MovementDistance > GlobalConfig.NarratorMovementDistance ? true : false;
				if (movementFactor) isAlreadyPlaying = true;

				return movementFactor;
			}
		}

		public Transform GroundTransform
		{
			get
			{
				var isGroundObject = _scrollingScriptsDictionary.ContainsKey("Ground");
				return isGroundObject ? _scrollingScriptsDictionary["Ground"].transform : null;
			}
		}

		public override void Awake()
		{
			_scrollingScripts = new List<ScrollingScript>(GetComponentsInChildren<ScrollingScript>(true));
			// ToDictionary throws if two children share a name, and the string lookups below
			// depend on these object names.
			_scrollingScriptsDictionary = _scrollingScripts.ToDictionary(scrollingScript => scrollingScript.name);
			ScrollingScript groundScroller;
			if (!_scrollingScriptsDictionary.TryGetValue("Ground", out groundScroller))
			{
				// Without a Ground child, setup stops here, so _nearTaggedObjects stays null and
				// base.Awake is not reached.
				return;
			}
			var tempSegments = groundScroller.gameObject.GetComponentsInChildren<SpriteRenderer>();
			_nearTaggedObjects = Array.FindAll(tempSegments, x => x.gameObject.layer == 12);
			base.Awake();
		}

		private void Update()
		{
			if (_instantStop)
			{
				return;
			}
			// Example: Move(2, 1.5) at realtime 10 sets the deadline to 12. From then on, any
			// running ramp up is killed and the speed falls to 0 over 0.3 s.
			if (Time.realtimeSinceStartup >= _targetTime)
			{
				if (_accelerationTweener != null && _accelerationTweener.IsPlaying())
				{
					_accelerationTweener.Kill();
				}
				if (_decelerationTweener == null || !_decelerationTweener.IsPlaying())
				{
					_decelerationTweener = 
						DOTween.To(() => _speedFactor, UpdateScrollingScripts, 0f, LocationController.TweenDuration);
				}
			}
		}

		public void MoveToMinigame(float movementDuration)
		{
			// Ground is stopped during the ramp and restarted in the OnComplete below.
			if (_scrollingScriptsDictionary.ContainsKey("Ground"))
			{
				_scrollingScriptsDictionary["Ground"].StopMovement();
			}
			if (_instantStop)
			{
				return;
			}
			_targetTime = Time.realtimeSinceStartup + movementDuration;
			if (_decelerationTweener != null && _decelerationTweener.IsPlaying())
			{
				_decelerationTweener.Kill();
			}
			if (_accelerationTweener != null && _accelerationTweener.IsPlaying())
			{
				_accelerationTweener.Kill();
			}
			// The ramp always starts from full speed 1, whatever the current speed is.
			this._speedFactor = 1f;
			if (_accelerationTweener == null || !_accelerationTweener.IsPlaying())
			{
				// InCubic keeps the speed near 1 early and drops it sharply near the end. Reaching
				// 0 fires ScrollingFinishedObservable.
				this._accelerationTweener = 
					DOTween.To(() => _speedFactor, UpdateScrollingScripts, 0f, movementDuration)
						.SetEase(Ease.InCubic)
						.OnComplete(() =>
						{
							isAlreadyPlaying = false;
							if (_scrollingScriptsDictionary.ContainsKey("Ground"))
								_scrollingScriptsDictionary["Ground"].StartMovement();
						});
			}
		}

		public void Move(float movementDuration, float maxSpeedFactor)
		{
			if (_instantStop)
			{
				return;
			}
			_targetTime = Time.realtimeSinceStartup + movementDuration;
			// At the requested speed already, only the deadline is extended.
			if (_speedFactor == maxSpeedFactor)
			{
				return;
			}
			if (_decelerationTweener != null && _decelerationTweener.IsPlaying())
			{
				_decelerationTweener.Kill();
			}
			// While a ramp up is playing, a new maxSpeedFactor is ignored until that ramp
			// finishes.
			if (_accelerationTweener == null || !_accelerationTweener.IsPlaying())
			{
				_accelerationTweener = 
					DOTween.To(() => _speedFactor, UpdateScrollingScripts, maxSpeedFactor, LocationController.TweenDuration);
			}
		}

		public void Pause()
		{
			if (_decelerationTweener != null && _decelerationTweener.IsPlaying())
			{
				_decelerationTweener.Kill();
			}
			if (_accelerationTweener != null && _accelerationTweener.IsPlaying())
			{
				// Paused rather than killed, so Resume can continue the same ramp.
				_accelerationTweener.Pause();
			}
			// Sets every scroller to zero, which also emits on ScrollingFinishedObservable.
			UpdateScrollingScripts(0f);
			_instantStop = true;
		}

		public void Resume()
		{
			_instantStop = false;
			if (_accelerationTweener != null && _accelerationTweener.IsActive())
			{
				_accelerationTweener.Play();
			}
		}

		public IEnumerable<SpriteRenderer> GetAllRoadSegments()
		{
			if (_roadSegments == null)
			{
				_roadSegments = new List<SpriteRenderer>();
				// Caches the direct children of Ground on first call. Throws if Ground is missing,
				// and a child without a SpriteRenderer adds null.
				foreach (Transform roadSegment in _scrollingScriptsDictionary["Ground"].transform)
				{
					_roadSegments.Add(roadSegment.GetComponent<SpriteRenderer>());
				}
			}
			return _roadSegments;
		}

		private void UpdateScrollingScripts(float speedFactor)
		{
			this._speedFactor = speedFactor;
			// Emits before the empty-list check, so listeners are told about a stop even with no
			// scrollers.
			if (speedFactor <= 0f)
			{
				_scrollingFinishedSubject.OnNext(Unit.Default);
			}
			if (_scrollingScripts == null || _scrollingScripts.Count <= 0)
			{
				return;
			}
			for (int i = 0, count = _scrollingScripts.Count; i < count; i++)
			{
				ScrollingScript scrollingScript = _scrollingScripts[i];
				scrollingScript.SpeedFactor = speedFactor;
			}
		}

		public void SetNearActive(bool isActive)
		{
			ScrollingScript nearScrollingScript;
			if (_scrollingScriptsDictionary.TryGetValue("Near", out nearScrollingScript))
			{	
				nearScrollingScript.SwitchVisibility(isActive);
			}

			if (_nearTaggedObjects != null)
			{
				Array.ForEach(_nearTaggedObjects,  x =>
				{
					// Activated first so a fade-in is visible. Fading to 1 takes 0.75 s and fading
					// to 0 takes 0.1 s, then the object's active state is set to isActive. RGB is
					// forced to white.
					x.gameObject.SetActive(true);
					DOTween.To(() => x.color.a, value => x.color = new Color(1f, 1f, 1f, value), (isActive) ? 1 : 0, (isActive) ? 0.75f : 0.1f)
						.OnComplete(() => x.gameObject.SetActive(isActive));
				});
			}
		}

		public void SlideCameraUp(float yOffset)
		{
			ScrollingScript nearScrollingScript;
			// Acts only for level 5 with a Background scroller.
			if (TaskManager.SelectedTask.LevelID != 5 || !_scrollingScriptsDictionary.TryGetValue("Background", out nearScrollingScript))
			{
				return;
			}

			// Background and camera move by the same offset with the same 2 s ease, so they stay
			// aligned.
			nearScrollingScript.transform.DOMoveY(nearScrollingScript.transform.position.y + yOffset, 2f).SetEase(Ease.InOutQuad);
			CharacterManager.CharacterCamera.transform.DOMoveY(CharacterManager.CharacterCamera.transform.position.y + yOffset, 2f).SetEase(Ease.InOutQuad);
		}
	}
}
