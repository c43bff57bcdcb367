/*
 * Drives one map task button through its Animator: the button idles with a periodic reminder
 * animation, plays an activation animation, and can fade out. Each reminder emits the button's
 * tag. The activation and fade-out animations each emit one value, from events placed 0.1 s before
 * their clips end, and then complete their streams. Changing interactivity or re-enabling the
 * object restarts the reminder timer, and activating or fading out stops reminders.
 */
using System;
using DRARITEC.PatrolQuest.Assets.Scripts.AnimationUtility;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Map
{
	public class MapTask : ButtonClickController
	{
		/// <summary>
		/// Each reminder interval is drawn uniformly from this range, in seconds.
		/// </summary>
		private const float MinReminderTime = 10f;
		private const float MaxReminderTime = 12f;

		[SerializeField]
		private TaskTag _tag;

		/// <summary>
		/// Set by FadeOut and never cleared in this class; it blocks interactivity changes and
		/// reminders.
		/// </summary>
		private bool _isFadedout;

		private bool _isActivated;

		private float _reminderOffset;
		private float _lastReminderTime;

		private UniRx.Subject<Unit> _fadedoutSubject = new UniRx.Subject<Unit>();
		private readonly UniRx.Subject<MapTask> _activatedSubject = new UniRx.Subject<MapTask>();
		private readonly UniRx.Subject<TaskTag> _reminderSubject = new UniRx.Subject<TaskTag>();
		
		private Button _taskButton;
		private Animator _animator;
		private IAnimationEventsListener _animationListener;
		
		[BindableComponent.ManagerDependency(typeof(MapWindow))]
		public IControllerManager MapWindow { set => BindTo(this, value); }

		public TaskTag TaskTag => _tag;
		
		public Image Icon { get; private set; }

		public TaskSettingsContainer CurrentTask { get; private set; }

		public IObservable<Unit> FadedoutObservable => _fadedoutSubject;

		public IObservable<MapTask> ActivatedObservable => _activatedSubject;

		public IObservable<TaskTag> ReminderObservable => _reminderSubject;

		public override void Awake()
		{
			_animator = GetComponent<Animator>();
			_taskButton = GetComponent<Button>();
			_animationListener = GetComponent<IAnimationEventsListener>();

			Icon = transform.GetChild(0).GetComponent<Image>();
			if (_animator == null)
				Debug.LogError("[MapTask::Awake] Animator was not found");

			// Each clip is found by name. Activation is reported from this animation event rather
			// than from ActivateTask, so subscribers only hear of it once the clip has nearly
			// finished.
			_animationListener.AddAnimationEvent("button_active", _animator.runtimeAnimatorController.animationClips[GetClipIndex("button_active")].length - 0.1f,
				HandleActivation);
			_animationListener.AddAnimationEvent("fadeout", _animator.runtimeAnimatorController.animationClips[GetClipIndex("fadeout")].length - 0.1f,
				() =>
				{
					// Completing right after the single value lets listeners react to the
					// completion itself.
					_fadedoutSubject.OnNext(Unit.Default);
					_fadedoutSubject.OnCompleted();
				});
			
			base.Awake();
		}
		
		public void SetTask(TaskSettingsContainer task)
		{
			CurrentTask = task;
		}

		public void ToggleInteractibility(bool isInteractible)
		{
			// A faded-out button keeps its last interactivity and timer.
			if (_isFadedout) return;
			
			_taskButton.interactable = isInteractible;
			ResetReminderTime();

			// Disabling pushes the next reminder out of reach until ResetReminderTime runs again.
			if (!isInteractible)
				_reminderOffset = Int32.MaxValue;
		}
		
		public void ActivateTask(bool isActivateImmediately)
		{
			if (_animator != null && _animator.isInitialized)
				_animator.SetTrigger(isActivateImmediately ? "activateNow" : "activate");

			// Set even when the animator is not ready, so reminders stop either way.
			_isActivated = true;
		}

		public void FadeOut()
		{
			_isFadedout = true;
			if (_animator != null && _animator.isInitialized)
				_animator.SetTrigger("fadeout");
		}

		private void OnEnable()
		{
			ResetReminderTime();
			// Rebind returns the animator to its default state each time the object is enabled.
			if (_animator != null)
				_animator.Rebind();
		}

		private void Update()
		{
			// Example: a reset at t=5 that draws an offset of 11.3 fires the reminder once
			// Time.time reaches 16.3, and then a new offset is drawn.
			float deltta = Time.time - _lastReminderTime;
			if (deltta < _reminderOffset || _isActivated || _isFadedout)
				return;
			
			_animator.SetTrigger("reminder");
			
			_reminderSubject.OnNext(_tag);
			
			ResetReminderTime();
		}

		private void HandleActivation()
		{
			_activatedSubject.OnNext(this);
			_activatedSubject.OnCompleted();
		}

		private int GetClipIndex(string animationName)
		{
			// Stays -1 when no clip has that name.
			int index = -1;
			var clips = _animator.runtimeAnimatorController.animationClips;
			for (int i = 0; i < clips.Length; i++)
			{
				if (clips[i].name != animationName)
					continue;
				index = i;
				break;
			}

			return index;
		}

		private void ResetReminderTime()
		{
			_lastReminderTime = Time.time;
			_reminderOffset = UnityEngine.Random.Range(MinReminderTime, MaxReminderTime);
		}
	}
}
