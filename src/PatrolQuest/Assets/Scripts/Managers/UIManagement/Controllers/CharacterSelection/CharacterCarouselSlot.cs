/*
 * Holds one character in the selection carousel. Loading tweens the neutral mandala, asks the UI
 * character factory for the character named by the button's type, attaches and shows it, and
 * signals OnCharacterLoaded. Removal fires an animator trigger; the animation-event callback then
 * tweens the mandala back, destroys the character and raises OnCharacterDestroyComplete once. Skin
 * queries and purchases go to SkinManager, and _isCharacterLoading stays true throughout both
 * sequences.
 */
using System;
using DG.Tweening;
using DRARITEC.PatrolQuest.Assets.Scripts.AnimationUtility;
using DRARITEC.PatrolQuest.Assets.Scripts.Common;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement.Controllers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement.Factories;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Shop;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using UniRx;
using UnityDI;
using UnityEngine;

#pragma warning disable 649

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.CharacterSelection
{
	public class CharacterCarouselSlot : BindableComponent, IController
	{
		public CharacterTypes CharacterType = CharacterTypes.Default;

		[SerializeField] private GameObject mandalaNeutral;
		[SerializeField] private RotateSlotButtonController _rotateSlotButtonController;

		private bool _isCharacterLoading;
		private Animator _characterAnimator;
		private IUICharacterController _character;
		/// <summary>
		/// Replays its single value to late subscribers. It is replaced on each load, so callers
		/// must take OnCharacterLoaded after calling LoadCharacterByButtonController.
		/// </summary>
		private ReplaySubject<Unit> _characterLoadedSubject = new ReplaySubject<Unit>(1);

		[Dependency] public GlobalConfig Config { private get; set; }
		[Dependency] public SkinManager SkinManager { private get; set; }
		[Dependency] public TasksManager TaskManager { private get; set; }

		[ManagerDependency(typeof(CharacterSelectionWindow))]
		public IControllerManager CharacterSelectionWindow {
			set { BindTo(this, value); }
		}

		[Dependency("UICharacterFactory")]
		public ICharacterFactory<IUICharacterController> CharacterFactory { private get; set; }

		/// <summary>
		/// True until a load succeeds and again after removal finishes; a failed or null load
		/// leaves it true.
		/// </summary>
		public bool IsEmpty { get { return _character == null; } }

		public bool IsDisabled { get; private set; }

		public bool IsCharacterLoading
		{
			get
			{
				return _isCharacterLoading;
			}
		}

		public SelectCharacterButtonController ButtonController { get; private set; }

		public RotateSlotButtonController RotateSlot
		{
			get
			{
				return _rotateSlotButtonController;
			}
		}

		public IObservable<Unit> OnCharacterLoaded { get { return _characterLoadedSubject; } }

		public event Action OnCharacterDestroyComplete;

		public void RegisterHandler<TController>(Action<TController> handler, TController controller) where TController : IController
		{

		}

		private void OnDestroy()
		{
			if (_characterLoadedSubject != null)
			{
				_characterLoadedSubject.Dispose();
			}
		}

		public void DisableSlot()
		{
			IsDisabled = true;
			mandalaNeutral.gameObject.SetActive(false);
		}

		/// <summary>
		/// Disposes the previous subject, marks the slot busy and disables the button, then moves
		/// the mandala to local Y 1.622 over 0.5 s with an OutCubic ease. LoadCharacter starts only
		/// when that tween completes, and prepick is carried through to ShowCharacter.
		/// </summary>
		public void LoadCharacterByButtonController(SelectCharacterButtonController buttonController, bool prepick = false)
		{
			if (_characterLoadedSubject != null)
			{
				_characterLoadedSubject.Dispose();
			}
			_characterLoadedSubject = new ReplaySubject<Unit>(1);

			_isCharacterLoading = true;
			buttonController.IsInteractable = false;
			mandalaNeutral.transform.DOLocalMoveY(1.622f, 0.5f).OnComplete(() =>
			{
				LoadCharacter(buttonController, prepick);
			}).SetEase(Ease.OutCubic);
		}

		/// <summary>
		/// Reapplies the current skin to the loaded character, passing false to SkinManager; does
		/// nothing on an empty slot.
		/// </summary>
		public void ReinitSkinButtons()
		{
			if (_character == null)
			{
				return;
			}
			SkinManager.SetCurrentSkin(_character, false);
		}

		private void LoadCharacter(SelectCharacterButtonController buttonController, bool prepick = false)
		{
			Debug.Log("Loading Character with button: " + buttonController);
			CharacterType = buttonController.CharacterType;
			// The enum member's name is the id passed to the factory.
			string characterId = CharacterType.ToString();
			Debug.Log("Loading Character with ID: " + characterId);
			CharacterFactory.CreateCharacter(characterId)
				.Subscribe(characterController =>
				{
					// On a null result the slot stays empty but still signals loaded, as on
					// failure.
					if (characterController == null)
					{
						Debug.LogError("[CharacterCarouselSlot::LoadCharacter] Character " + characterId + " was not loaded.");
						_isCharacterLoading = false;
						_characterLoadedSubject.OnNext(Unit.Default);
						_characterLoadedSubject.OnCompleted();
						return;
					}

					_character = characterController;
					_character.Attacher.AttachTo(transform);
					_character.ToggleCharacterVisibility(false);

					// The returned value is ignored; the call only logs when the button's type is
					// Default.
					IsCurrentSkinAvailable();
					SetCharacterHideEvent();

					// Must be set before ShowCharacter, which reads its CharacterType to pick the
					// sound.
					ButtonController = buttonController;
					ButtonController.IsAnimating = false;
					_isCharacterLoading = false;

					ShowCharacter(prepick);
					ReinitSkinButtons();
					
					_characterLoadedSubject.OnNext(Unit.Default);
					_characterLoadedSubject.OnCompleted();
				}, exception =>
				{
					// The failure path also completes loading, so anything waiting on
					// OnCharacterLoaded is released.
					_isCharacterLoading = false;

					_characterLoadedSubject.OnNext(Unit.Default);
					_characterLoadedSubject.OnCompleted();
					Debug.LogError("From CharacterCarouselSlot");
					Debug.LogException(exception);
				}).AddTo(this);
		}

		/// <summary>
		/// Requires the character to be a UICharacterController whose animator holds a clip named
		/// outro_fx in any letter case. The hide callback is scheduled at 1.5 times that clip's
		/// length plus 0.1, so a 2 s clip gives 3.1. Each call adds a new AnimationEventsListener
		/// to the animator's object.
		/// </summary>
		private void SetCharacterHideEvent()
		{
			_characterAnimator = ((UICharacterController)_character).Animator;
			if (_characterAnimator == null)
			{
				Debug.LogError("[CharacterCarouselSlot::SetCharacterHideEvent] Animator is null.");
				return;
			}
			var animationEventsListener =
				_characterAnimator.gameObject.AddComponent<AnimationEventsListener>();

			var outroFX = Array.Find(_characterAnimator.runtimeAnimatorController.animationClips, x =>
				x.name.ToLower() == "outro_fx");

			animationEventsListener.AddAnimationEvent("outro_FX", outroFX.length * 1.5f + 0.1f, RemoveCharacterSequence);
		}

		public void ShowCharacter(bool prepick = false)
		{
			if (_character == null)
			{
				return;
			}
			if (!prepick)
			{
				// Skipped when prepick is true, so a preselected character appears silently.
				AudioManager.PlaySound(Config.CharacterTypeSoundSettings[ButtonController.CharacterType]);
			}

			_character.ToggleCharacterVisibility(true);
			mandalaNeutral.SetActive(false);
			_character.ShowMandala();
		}

		/// <summary>
		/// Only fires the deactivate trigger; the rest of removal happens in
		/// RemoveCharacterSequence, the callback handed to the listener in SetCharacterHideEvent.
		/// </summary>
		public void RemoveCharacter()
		{
			_isCharacterLoading = true;
			_characterAnimator.SetTrigger("deactivate");
		}

		/// <summary>
		/// Moves the mandala back to local Y -0.01 over 0.5 s, then clears all per-character state
		/// and re-enables the button. OnCharacterDestroyComplete is invoked and then set to null,
		/// so each subscriber hears about one removal only.
		/// </summary>
		private void RemoveCharacterSequence()
		{
			mandalaNeutral.SetActive(true);
			mandalaNeutral.transform.DOLocalMoveY(-0.01f, 0.5f).OnComplete(() =>
			{
				_character.Destroy();
				_characterAnimator.ResetTrigger("deactivate");
				_character = null;
				_characterAnimator = null;
				CharacterType = CharacterTypes.Default;
				_isCharacterLoading = false;
				ButtonController.IsInteractable = true;
				ButtonController = null;
				if (OnCharacterDestroyComplete != null)
				{
					OnCharacterDestroyComplete();
					OnCharacterDestroyComplete = null;
				}
			});
		}



		public bool SetNextSkin()
		{
			return SkinManager.IsSetNextSkin(_character);
		}

		public bool SetPreviousSkin()
		{
			return SkinManager.IsSetPreviousSkin(_character);
		}

		public void SetSkin(string skinName)
		{
			if (_character == null)
			{
				return;
			}
			SkinManager.SetSkin(_character, skinName);
		}

		public void SetAvailableSkin(bool isRandom = false)
		{
			if (_character == null)
			{
				return;
			}
			SkinManager.SetAvailableSkin(_character, isRandom);
		}

		public IObservable<Unit> BuyCurrentSkin(ShopWindowType type)
		{
			return SkinManager.BuySkinPack(type);
		}

		public IObservable<Unit> BuyCurrentCharacter(ShopWindowType type)
		{
			return SkinManager.BuyCurrentCharacter(type);
		}

		public string GetCurrentSkinName()
		{
			return SkinManager.GetCurrentSkinName(this);
		}

		public bool IsCurrentSkinAvailable()
		{
			if (CharacterType == CharacterTypes.Default)
			{
				Debug.LogError("[CharacterCarouselSlot::IsCurrentSkinAvailable] Character type is Default");
				return false;
			}
			return SkinManager.IsCurrentSkinAvailable(CharacterType);
		}
	}
}
