/*
 * Runs the main-menu character selection screen: a rotating carousel of character slots, a row of
 * character buttons, and skin and purchase controls for the slot in front. OnComponentsInitialized
 * relies on _buttons and _slots already being filled by the [Initializer] methods. It prepicks
 * task characters, disables surplus slots and starts button hint animations. Picking a character
 * queues its slot in _slotsQueue, and FindEmptySlots rotates the carousel to it; the carousel
 * reports each arrival through CarouselControllerHandler and SetCurrentSlot, which pushes into
 * _currentSlotSubject. Each frame Update swaps the Play and Buy buttons. Play either auto-fills
 * empty slots and then starts play or opens the shop, or emits PlayButtonClick once.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.CharacterSelection
{
  using CharacterManagement;
  using DG.Tweening;
  using DRARITEC.Generic.Extensions;
  using IAPs;
  using MinigameManagement.Tutorial;
  using PlayerData;
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Linq;
  using Configs;
  using ButtonControllers;
  using MainMenu;
  using Map;
  using PopUp.Message;
  using SceneManagement;
  using Shop;
  using UniRx;
  using global::UnityDI;
  using UnityEngine;

  /// <summary>
  /// Controller for character selection window.
  /// </summary>
  [CanvasType(typeof(MainCameraCanvas), true)]
  [WindowType(SceneTypes.MainMenu)]
  public class CharacterSelectionWindow : AbstractWindow
  {
    /// <summary>
    /// Tutorial hand, activated only on the path for a player with two completed tasks;
    /// CreateTutorialHandCycle loops its gesture while it stays active.
    /// </summary>
    [SerializeField]
    private TutorialHandController _handController;
    /// <summary>
    /// Plays per-character hint states named AnimationStatePrefix plus the CharacterType name;
    /// RefreshAnimation polls layer 0 for CompleteStateName to chain to the next button.
    /// </summary>
    [SerializeField]
    private Animator animator;
    /// <summary>
    /// Shows or hides the skin arrows, the locked-skin overlay and the locked-character button for
    /// whichever slot is current.
    /// </summary>
    [SerializeField]
    private SkinButtonsInformer _skinChangeInformer;
    /// <summary>
    /// Set once the user fills a slot from a button in SelectCharacter; PlayIntroSound then stays
    /// silent.
    /// </summary>
    private bool _isCharacterChoosenByButton;

    /// <summary>
    /// Key names for slots
    /// </summary>
    private readonly string[] slotsKeys = { "slot2", "slot3", "slot4", "slot1" };

    /// <summary>
    /// Key names for buttons
    /// </summary>
    private readonly string[] buttonNameOrderPositions = { "AlenkaCard", "MashaCard", "VaryaCard", "SneshkaCard" };
    /// <summary>
    /// Assigned in the MainMenuUIController setter; until then RefreshStartButton returns early, so
    /// Play/Buy swapping starts only after the controller is set.
    /// </summary>
    private MainMenuUIController _mainMenuUIController;

    /// <summary>
    /// Character manager.
    /// </summary>
    [Dependency]
    public CharacterManager CharacterManager { private get; set; }

    /// <summary>
    /// Task manager.
    /// </summary>
    [Dependency]
    public TasksManager TasksManager { private get; set; }

    /// <summary>
    /// Player progress.
    /// </summary>
    [Dependency]
    public PersistentData SaveData { private get; set; }

    /// <summary>
    /// Statistic manager.
    /// </summary>
    [Dependency]
    public StatisticManager StatisticManager { private get; set; }

    /// <summary>
    /// GlobalConfig instance.
    /// </summary>
    [Dependency]
    public GlobalConfig Config { private get; set; }

    /// <summary>
    /// IAPController instance
    /// </summary>
    [Dependency]
    public IAPController PurchaseController { private get; set; }

    /// <summary>
    /// Flag determines whether picking animation can be played.
    /// </summary>
    public bool IsPickingAvailable
    {
      // False while prepicked characters are still blocking the window, while any slot is loading,
      // or while the carousel is mid-rotation; SelectCharacter checks it before picking.
      get { return _isWindowInteractable && !IsAnySlotLoading && !_carouselAnimatorController.IsWorking; }
    }

    /// <summary>
    /// Flag determines whether any slot is still loading its character.
    /// </summary>
    public bool IsAnySlotLoading
    {
      // Checks every registered slot, disabled ones included.
      get { return _slots.Values.Any(x => x.IsCharacterLoading); }
    }

    /// <summary>
    /// Both play paths call OnNext and then OnCompleted, so subscribers see one emission per
    /// window; a completed Subject gives later subscribers only the completion.
    /// </summary>
    public IObservable<Unit> PlayButtonClick
    {
      get { return _playButtonSubject; }
    }

    /// <summary>
    /// Button whose hint animation is playing; null when InitAnimation finds no button that is
    /// available, interactable and animating.
    /// </summary>
    private SelectCharacterButtonController currentAnimator;

    /// <summary>
    /// Flag to block user actions untill all prepicked characters are loaded
    /// </summary>
    private bool _isWindowInteractable = true;

    /// <summary>
    /// Queue of available empty slots which is changes during gameplay
    /// </summary>
    private Queue<CharacterCarouselSlot> _slotsQueue = new Queue<CharacterCarouselSlot>();

    /// <summary>
    /// Carousel controller reference.
    /// </summary>
    private CarouselAnimatorController _carouselAnimatorController;

    /// <summary>
    /// Dictionary of character slots.
    /// </summary>
    private Dictionary<string, CharacterCarouselSlot> _slots = new Dictionary<string, CharacterCarouselSlot>();
    /// <summary>
    /// Registered by RegisterPromocodesWindow and hidden by RefreshPromocodesButton once the secret
    /// skin is unlocked.
    /// </summary>
    private OpenPromocodesButton _openPromocodesButton;

    /// <summary>
    /// Dictionary of character buttons.
    /// </summary>
    private Dictionary<string, SelectCharacterButtonController> _buttons = new Dictionary<string, SelectCharacterButtonController>();

    /// <summary>
    /// Current slot subject for sync slot queue.
    /// </summary>
    private ReplaySubject<CharacterCarouselSlot> _currentSlotSubject = new ReplaySubject<CharacterCarouselSlot>(1);

    /// <summary>
    /// Current slot.
    /// </summary>
    private CharacterCarouselSlot _currentSlot;

    /// <summary>
    /// Current target slot.
    /// </summary>
    private CharacterCarouselSlot _targetSlot;

    /// <summary>
    /// Play button pressed subject.
    /// </summary>
    private Subject<Unit> _playButtonSubject = new Subject<Unit>();

    /// <summary>
    /// Subject fires when current slot changed.
    /// </summary>
    private Subject<Unit> _slotRotatedSubject = new Subject<Unit>();

    /// <summary>
    /// Working list for RefreshAllSlots: characters that may refill empty slots, drained as slots
    /// are refilled so no character is loaded twice.
    /// </summary>
    private List<CharacterTypes> _availableCharactersForCurrentTask;

    /// <summary>
    /// Set MainMenuUIController for window.
    /// </summary>
    public override MainMenuUIController MainMenuUIController
    {
      // Each assignment wires the Play, Back and Buy handlers anew and also sends the screen
      // statistic.
      set
      {
        base.MainMenuUIController = value;
        // Second copy of the controller, read by WaitForSecondsAndStartPlayOrShop when it
        // refreshes the Buy-all button after the shop closes.
        _mainMenuUiController = value;
        StatisticManager.SendScreen("CharacterSelection");
        // Shows Back, Options and Play; RefreshStartButton later toggles Play against Buy each
        // frame.
        value.SetButtonsVisibility(true, new[]
        {
          typeof(MainMenuBackButtonController),
          typeof(MainMenuOptionsButtonController),
          typeof(MainMenuPlayButtonController)
        });

        value
          .OnPlayButtonClick
          .Subscribe(button =>
          {
            // An inactive Play button only plays a hint sound.
            if (button.IsActive)
            {
              // Auto-fill runs when an enabled slot is empty and no character is loading into it;
              // otherwise play starts at once.
              if (_slots.Values.Where(x => !x.IsDisabled).Any(x => x.IsEmpty && !x.IsCharacterLoading))
              {
                // Starts from every button and removes those whose characters already sit in
                // enabled, filled slots. Example: with AlenkaCard and MashaCard on the carousel,
                // only the VaryaCard and SneshkaCard buttons remain to fill the empty slots, in
                // dictionary order.
                List<SelectCharacterButtonController> buttonsList = _buttons.Values.ToList();
                var freeSlots = _slots.Values.Where(x => x.ButtonController != null && !x.IsDisabled && !x.IsEmpty).ToList();
                foreach (var freeSlot in freeSlots)
                {
                  buttonsList.Remove(freeSlot.ButtonController);
                }
                foreach (var slot in _slots.Values.Where(x => !x.IsDisabled && x.IsEmpty))
                {
                  // Blocks UI input while the auto-filled characters load;
                  // WaitForSecondsAndStartPlayOrShop releases it after its delay.
                  UIManager.BlockInteractivity(true, String.Empty);
                  // Takes the next unused button so each empty slot gets a different character.
                  var button1 = buttonsList.First();
                  slot.LoadCharacterByButtonController(button1, true);
                  SetCharacterToDefault(slot);
                  buttonsList.Remove(button1);
                  // When a load finishes and no enabled slot is still loading, the outcome is
                  // chosen: play if every enabled slot's character is available, otherwise open
                  // the shop so locked ones can be bought.
                  slot.OnCharacterLoaded.Subscribe(_ =>
                  {
                    if (_slots.Values.Where(x => !x.IsDisabled).All(x => !x.IsCharacterLoading))
                    {
                      SetCharacterToDefault(_currentSlot);
                      if (_slots.Values.Where(x => !x.IsDisabled).All(x => x.ButtonController.IsAvailable))
                      {
                        StartCoroutine(WaitForSecondsAndStartPlayOrShop(1.5f, true));
                      }
                      else
                      {
                        StartCoroutine(WaitForSecondsAndStartPlayOrShop(1.5f, false));
                      }
                    }
                  });
                }
              }
              else
              {
                // Syncs CharacterManager's selection with the carousel before the play event is
                // sent.
                CheckAndRepairCharacterDictionary();
                SendStatisticData();
                _playButtonSubject.OnNext(Unit.Default);
                _playButtonSubject.OnCompleted();
              }
            }
            else
            {
              // Picks the hint sound by GirlCount: one id for 4, one for 3, a third for any other
              // count.
              string soundId = TasksManager.SelectedTask.GirlCount == 4 ? "SD0258" : TasksManager.SelectedTask.GirlCount == 3 ? "SD0257" : "SD0256";
              AudioManager.PlaySoundExclusive(soundId);
            }
          })
          .AddTo(this);

        // Back stops all sounds, opens the map and closes this window.
        value
          .OnBackButtonClick
          .Subscribe(_ =>
          {
            AudioManager.StopAllCurrentSounds();
            UIManager.ShowWindow<MapWindow>();
            UIManager.CloseWindow<CharacterSelectionWindow>(this);
          });

        // Buy opens the shop filtered by the locked content on the carousel, then refreshes slots
        // and the Buy-all button once the shop's close observable completes.
        value
          .OnBuyButtonClick
          .Subscribe(_ =>
          {
            var shopType = CheckSlotsAndGetShopType();
            var shopWindow = UIManager.GetWindow<ShopWindow>();
            var place = string.Empty;
            // The place label sent to the shop is "Charselect_button" for a single-character shop
            // and "Startbutton" when the type is All.
            if (shopType != ShopWindowType.All)
            {
              place = "Charselect_button";
            }
            else
            {
              place = "Startbutton";
            }
            shopWindow.UpdateWindowType(shopType, place);
            shopWindow.ShopClosedObservable.DoOnCompleted(() =>
            {
              RefreshAllSlots();
              value.RefreshBuyAllButton();
            }).Subscribe();
          });

        SaveData.LevelProgress.Discard();
        _mainMenuUIController = value;
        // Enlarges the Play button to 1.2 times on all axes while this window uses the controller.
        var playButtonGO = value.GetButtonGameObject(typeof(MainMenuPlayButtonController));
        playButtonGO.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
      }
    }

    /// <summary>
    /// Decides which shop page to open. Varya is needed when a slot holds Varya behind a locked
    /// button, or when the first slot whose skin name contains "clothes_01" has a locked skin;
    /// Sneshka likewise with "clothes_02". Example: only Varya locked gives Varya; both needed, or
    /// neither, gives All.
    /// </summary>
    private ShopWindowType CheckSlotsAndGetShopType()
    {
      var varya = _slots.Values.FirstOrDefault(x => x.CharacterType == CharacterTypes.Varya && !x.ButtonController.IsAvailable) != null;
      // FirstOrDefault checks only the first slot wearing that skin; later slots with the same
      // skin are not looked at.
      var clothes01 = _slots.Values.FirstOrDefault(x => x.GetCurrentSkinName().Contains("clothes_01"));
      var variaHasSkin = clothes01 != null && !clothes01.IsCurrentSkinAvailable();


      var showVary = varya || variaHasSkin;
      var shinka = _slots.Values.FirstOrDefault(x => x.CharacterType == CharacterTypes.Sneshka && !x.ButtonController.IsAvailable) != null;
      var clothes02 = _slots.Values.FirstOrDefault(x => x.GetCurrentSkinName().Contains("clothes_02"));
      var shinkaHasSkin = clothes02 != null && !clothes02.IsCurrentSkinAvailable();
      var showShinka = shinka || shinkaHasSkin;
      if (showVary && showShinka)
      {
        return ShopWindowType.All;
      }
      if (showVary)
      {
        return ShopWindowType.Varya;
      }
      if (showShinka)
      {
        return ShopWindowType.Snejka;
      }
      return ShopWindowType.All;
    }

    /// <summary>
    /// Waits in unscaled real time, so a paused time scale does not stall it, then lifts the input
    /// block set by the Play handler and either emits the play event or opens the shop.
    /// </summary>
    private IEnumerator WaitForSecondsAndStartPlayOrShop(float seconds, bool isPlay)
    {
      yield return new WaitForSecondsRealtime(seconds);
      UIManager.BlockInteractivity(false, String.Empty);
      if (isPlay)
      {
        CheckAndRepairCharacterDictionary();
        SendStatisticData();
        _playButtonSubject.OnNext(Unit.Default);
        _playButtonSubject.OnCompleted();
      }
      else
      {
        // Same shop-opening sequence as the Buy handler, using the stored _mainMenuUiController
        // for the post-close refresh.
        var shopWindow = UIManager.GetWindow<ShopWindow>();
        var shopType = CheckSlotsAndGetShopType();
        var place = string.Empty;
        if (shopType != ShopWindowType.All)
        {
          place = "Charselect_button";
        }
        else
        {
          place = "Startbutton";
        }
        shopWindow.UpdateWindowType(shopType, place);
        shopWindow.ShopClosedObservable.DoOnCompleted(() =>
        {
          RefreshAllSlots();
          _mainMenuUiController.RefreshBuyAllButton();
        }).Subscribe();
      }
    }

    /// <summary>
    /// Override OnComponentsInitialized to init window after creating.
    /// </summary>
    public override void OnComponentsInitialized()
    {
      // Prepicking runs before InitSlots, so GetEmptySlots still treats every slot as a candidate
      // when placing task characters.
      PrepickCharacters();
      InitSlots();
      InitAnimation(0);
      // Marks buttons available from saved progress; characters missing from that list keep
      // whatever state their button had.
      InitButtons();

      // Runs after InitSlots, so tutorial prepicks go only into enabled empty slots.
      PrepickTutorialMissionCharacters();

      _skinChangeInformer.ToggleButtons(false, CharacterTypes.Default);
      _skinChangeInformer.ToggleLocked(false);
      PlayIntroSound();
      // After any successful purchase the buttons and current slot are refreshed so newly owned
      // characters unlock.
      PurchaseController
        .TransactionFinishedSuccessfulObservable
        .Subscribe(_ => { RefreshWindow(); })
        .AddTo(this);
    }

    /// <summary>
    /// Stops any running intro sound first, then replays it only while an enabled empty slot
    /// remains and the user has not yet picked by button.
    /// </summary>
    private void PlayIntroSound()
    {
      AudioManager.StopSound("SD0223");
      if (!GetEmptySlots().Any() || _isCharacterChoosenByButton)
      {
        return;
      }

      AudioManager.PlaySound("SD0223");
    }

    /// <summary>
    /// Send statistic data
    /// </summary>
    public void SendStatisticData()
    {
      // Sends one event per selected character, plus a group event only when 2 or 3 characters are
      // selected; exactly 1 or 4 send no group event.
      List<CharacterTypes> selectedCharacters = CharacterManager.GetLocationSelectedCharacters();
      foreach (var character in selectedCharacters)
      {
        StatisticManager.SendGirlSelectedToTrack(character.ToString());
      }

      if (selectedCharacters.Count > 1 && selectedCharacters.Count < 4)
      {
        StatisticManager.SendGirlsSelectedToTrack(selectedCharacters);
      }
    }

    /// <summary>
    /// Resets a slot after a change. An empty current slot with no button hides all skin controls.
    /// Other empty, disabled or button-less slots are skipped. Available characters get an
    /// available skin, random if asked, and the current slot updates the informer: skin arrows when
    /// owned, the locked-character button when not.
    /// </summary>
    private void SetCharacterToDefault(CharacterCarouselSlot slot, bool isRandomSkin = false)
    {
      if (slot.ButtonController == null && slot.IsEmpty && slot.Equals(_currentSlot))
      {
        _skinChangeInformer.ToggleLocked(false);
        _skinChangeInformer.ToggleLockedGirlButton(false);
        _skinChangeInformer.ToggleButtons(false, CharacterTypes.Default);
        return;
      }

      if (slot.ButtonController == null || slot.IsEmpty || slot.IsDisabled)
      {
        return;
      }
      if (slot.ButtonController.IsAvailable)
      {
        slot.SetAvailableSkin(isRandomSkin);
      }

      if (slot.Equals(_currentSlot))
      {
        if (slot.ButtonController.IsAvailable)
        {
          _skinChangeInformer.ToggleLockedGirlButton(false);
          _skinChangeInformer.ToggleButtons(true, _currentSlot.CharacterType);
          _skinChangeInformer.ToggleLocked(false);
        }
        else
        {
          _skinChangeInformer.ToggleButtons(false, _currentSlot.CharacterType);
          _skinChangeInformer.ToggleLocked(false);
          _skinChangeInformer.ToggleLockedGirlButton(true);
        }
      }

      // Reached for any filled, enabled slot, current or not, so its skin buttons and button
      // selection are restored.
      slot.ReinitSkinButtons();
      slot.ButtonController.ToggleSelection(true);
    }

    /// <summary>
    /// Makes CharacterManager match the carousel: every selected character is cleared from both
    /// location and minigame selection, then each slot with a non-Default CharacterType is selected
    /// again. Example: manager holds Alenka and Masha, slots hold Masha and Varya, result is Masha
    /// and Varya.
    /// </summary>
    private void CheckAndRepairCharacterDictionary()
    {
      var selectedCharacters = CharacterManager.GetLocationSelectedCharacters();
      foreach (var character in selectedCharacters)
      {
        CharacterManager.SelectCharacterForLocation(character, false);
        CharacterManager.SelectCharacterForMinigame(character, false);
      }

      foreach (var slot in _slots.Values.Where(x => x.CharacterType != CharacterTypes.Default))
      {
        CharacterManager.SelectCharacterForLocation(slot.CharacterType, true);
        CharacterManager.SelectCharacterForMinigame(slot.CharacterType, true);
      }
    }

    /// <summary>
    /// Re-checks filled, enabled slots after a purchase or shop close. Owned characters keep their
    /// place and lose any locked skin. If none are locked the slots are reset and selection is
    /// synced; otherwise locked characters are removed and empty slots are refilled from remaining
    /// candidates once every slot stops loading.
    /// </summary>
    private void RefreshAllSlots()
    {
      var nonAvailableSlots = _slots.Values.Where(slot => !slot.IsDisabled && !slot.IsEmpty && slot.ButtonController != null && !slot.ButtonController.IsAvailable).ToList();
      var availableSlots = _slots.Values.Where(slot => !slot.IsDisabled && !slot.IsEmpty && slot.ButtonController != null && slot.ButtonController.IsAvailable).ToList();

      // Candidates are the task's characters, or every available button's character when the task
      // names none; characters already in owned slots are then removed.
      _availableCharactersForCurrentTask = TasksManager.SelectedTask.Characters.ToList();
      if (_availableCharactersForCurrentTask.IsEmpty())
      {
        var buttons = _buttons.Values.Where(btn => btn.IsAvailable).ToList();
        foreach (var button in buttons)
        {
          _availableCharactersForCurrentTask.Add(button.CharacterType);
        }
      }
      foreach (var slot in availableSlots)
      {
        _availableCharactersForCurrentTask.Remove(slot.CharacterType);
        if (!slot.IsCurrentSkinAvailable())
        {
          slot.SetAvailableSkin(false);
        }
      }
      if (nonAvailableSlots.IsEmpty())
      {
        foreach (var slot in availableSlots)
        {
          SetCharacterToDefault(slot);
        }

        SetCharacterToDefault(_currentSlot);
        CheckAndRepairCharacterDictionary();
        return;
      }

      // Example: owned buttons Alenka, Masha and Varya, no task characters, slots holding Alenka
      // (owned) and Sneshka (locked): candidates become Masha and Varya, Sneshka is removed, and
      // the freed slot is refilled with Masha.
      foreach (var slot in nonAvailableSlots)
      {
        slot.RemoveCharacter();
        slot.ButtonController.IsAnimating = true;
        slot.ButtonController.ToggleSelection(false);

        // Each call adds another handler to the slot's event, so refills wait for the destruction
        // to finish.
        slot.OnCharacterDestroyComplete += () =>
        {
          // Proceeds only when no slot is loading, so with several locked slots the refill waits
          // until the last removal completes.
          if (_slots.Values.All(x => !x.IsCharacterLoading))
          {
            SetCharacterToDefault(_currentSlot);

            foreach (var character in _slots.Values.Where(x => x.IsEmpty && !x.IsDisabled))
            {
              // Takes the first remaining candidate and drops it from the list, giving each empty
              // slot a distinct character.
              var buttonController = _buttons.Values.FirstOrDefault(b => b.CharacterType == _availableCharactersForCurrentTask.First());
              _availableCharactersForCurrentTask.Remove(buttonController.CharacterType);
              character.LoadCharacterByButtonController(buttonController, true);
              character.SetAvailableSkin(false);
              CharacterManager.SelectCharacterForLocation(buttonController.CharacterType, true);
              CharacterManager.SelectCharacterForMinigame(buttonController.CharacterType, true);
            }

            // Once the current slot's new character loads, it is reset only if owned, so skin
            // controls match the new occupant.
            _currentSlot
              .OnCharacterLoaded
              .Subscribe(_ =>
              {
                if (_currentSlot.ButtonController != null && _currentSlot.ButtonController.IsAvailable)
                {
                  SetCharacterToDefault(_currentSlot);
                }
              });
          }
        };
      }
    }

    /// <summary>
    /// Refresh window after purchase 
    /// </summary>
    private void RefreshWindow()
    {
      // Restores the current slot's skin buttons and selection after a purchase, then re-marks
      // owned buttons.
      if (_currentSlot != null && _currentSlot.ButtonController != null)
      {
        _currentSlot.ReinitSkinButtons();
        _currentSlot.ButtonController.ToggleSelection(true);
      }

      _skinChangeInformer.ToggleLocked(false);

      InitButtons();
      List<CharacterTypes> selecteCharacters = CharacterManager.GetLocationSelectedCharacters();
      // For each character still selected in CharacterManager, its button stops the hint animation
      // and gets selection enabled.
      foreach (KeyValuePair<string, SelectCharacterButtonController> button in _buttons)
      {
        foreach (CharacterTypes character in selecteCharacters)
        {
          if (button.Value.CharacterType != character)
          {
            continue;
          }

          button.Value.IsAnimating = false;
          button.Value.IsSelectionActive = true;
        }
      }
    }

    /// <summary>
    /// Init all buttons depends on availability on current event.
    /// </summary>
    private void InitButtons()
    {
      // Marks as available each button whose CharacterType appears in the saved
      // AvailableCharacters list.
      foreach (CharacterTypes avaibleCharacter in SaveData.Progress.AvailableCharacters)
      {
        foreach (KeyValuePair<string, SelectCharacterButtonController> button in _buttons)
        {
          if (button.Value.CharacterType != avaibleCharacter)
          {
            continue;
          }

          button.Value.SetCharacterAvailable();
        }
      }
    }

    /// <summary>
    /// Init character animation.
    /// </summary>
    /// <param name="currentElement">Current index element.</param>
    private void InitAnimation(int currentElement)
    {
      // Scans buttons in buttonNameOrderPositions order from currentElement and plays the hint for
      // the first one that is available, interactable and animating. Example: currentElement 2
      // with only SneshkaCard qualifying plays its state; no match leaves currentAnimator null.
      for (int i = currentElement; i < buttonNameOrderPositions.Length; i++)
      {
        // Every name here must have been registered by RegisterCharacter under that GameObject
        // name, or the dictionary indexer throws KeyNotFoundException.
        var button = _buttons[buttonNameOrderPositions[i]];
        if (button.IsAvailable && button.IsInteractable && button.IsAnimating)
        {
          currentAnimator = button;
          string animationState = AnimationStatePrefix + currentAnimator.CharacterType;

          animator.Play(animationState);
          return;
        }
      }

      currentAnimator = null;
    }

    /// <summary>
    /// Animator state that marks the end of a hint; RefreshAnimation polls for it.
    /// </summary>
    private const string CompleteStateName = "CompleteState";
    private const string AnimationStatePrefix = "CharacterSelectionIcon";

    /// <summary>
    /// Play new animation if possible.
    /// </summary>
    /// <param name="lastAnimationButton">Last animation button.</param>
    private void PlayNewAnimation(SelectCharacterButtonController lastAnimationButton)
    {
      // With no empty slot at all, the hint chain stops; otherwise it continues after the last
      // button by GameObject name. Example: MashaCard is index 1, so scanning resumes at 2; an
      // unknown name gives -1 and restarts at 0.
      if (!_slots.Values.Any(slot => slot.IsEmpty))
      {
        return;
      }

      var index = Array.IndexOf(buttonNameOrderPositions, lastAnimationButton.gameObject.name);
      InitAnimation(index + 1);
    }

    /// <summary>
    /// Init chatacter slots.
    /// </summary>
    private void InitSlots()
    {
      // Disables slot count minus GirlCount slots in slotsKeys order. Example: four slots and
      // GirlCount 2 disable slot2 and slot3; a count of zero or below disables none.
      var availableCount = _slots.Values.Count;
      var disableCount = availableCount - TasksManager.SelectedTask.GirlCount;
      for (int i = 0; i < disableCount; i++)
      {
        _slots[slotsKeys[i]].DisableSlot();
      }
    }

    /// <summary>
    /// Tutorial prepicking runs only with one or two completed tasks. With one, available buttons
    /// fill up to GirlCount slots. With two, the first available character is prepicked and the
    /// hand points the player to the second.
    /// </summary>
    private void PrepickTutorialMissionCharacters()
    {
      var completedTaskCount = SaveData.Progress.TaskIdComplete.Count;
      if (completedTaskCount > 2 || completedTaskCount == 0)
      {
        return;
      }

      var slots = GetEmptySlots().ToList();
      var availableButtons = _buttons.Values.Where(btn => btn.IsAvailable).ToList();
      if (completedTaskCount == 1)
      {
        // Example: GirlCount 3 with only 2 available buttons loads 2; with 4 available it loads 3.
        if(availableButtons.Count < TasksManager.SelectedTask.GirlCount)
        {
          for (int j = 0; j < availableButtons.Count; j++)
          {
            var button = availableButtons[j];
            slots[j].LoadCharacterByButtonController(button, true);
            CharacterManager.SelectCharacterForLocation(button.CharacterType, true);
          }
        }
        else
        {
          for (int j = 0; j < TasksManager.SelectedTask.GirlCount; j++)
          {
            var button = availableButtons[j];
            slots[j].LoadCharacterByButtonController(button, true);
            CharacterManager.SelectCharacterForLocation(button.CharacterType, true);
          }
        }
      }
      else
      {
        // prepick first available character
        slots[0].LoadCharacterByButtonController(availableButtons[0], true);
        // Tutorial prepicks are selected for the location only, and, unlike PrepickCharacters,
        // their buttons stay interactable and are not marked prepicked.
        CharacterManager.SelectCharacterForLocation(availableButtons[0].CharacterType, true);

        // The hand is activated before the cycle starts, because CreateTutorialHandCycle returns
        // at once for an inactive hand.
        _handController.gameObject.SetActive(true);
        CreateTutorialHandCycle();

        // Clicking the second available button hides the hand; the handler detaches itself on
        // first use.
        availableButtons[1].OnClick += CharacterSelectionWindowOnClick;
      }

      // Each empty slot's load shows skin controls for the first slot, swaps a locked skin for an
      // owned one, and resyncs button selection.
      slots.ForEach(x => x.OnCharacterLoaded.Subscribe(_ =>
      {
        _skinChangeInformer.ToggleButtons(true, slots[0].CharacterType);
        if (_skinChangeInformer.IsCurrentSkinLocked)
        {
          slots[0].SetAvailableSkin(false);
        }
        _skinChangeInformer.ToggleLocked(false);
        ToggleCurrentSelection();
      }));
    }

    /// <summary>
    /// Applies the skin to every slot that holds a character, disabled slots included.
    /// </summary>
    public void SetSkinToSlots(string skinName)
    {
      var availableSlots = _slots.Values.Where(x => !x.IsEmpty);
      foreach (var slot in availableSlots)
      {
        slot.SetSkin(skinName);
      }
    }

    private void CharacterSelectionWindowOnClick(SelectCharacterButtonController currentButton)
    {
      currentButton.OnClick -= CharacterSelectionWindowOnClick;
      _handController.gameObject.SetActive(false);
    }

    /// <summary>
    /// Loops the hand gesture: double tap, half-second pause, repeat; the loop ends once the hand
    /// is inactive, and the timer is tied to this GameObject's lifetime.
    /// </summary>
    private void CreateTutorialHandCycle()
    {
      if (!_handController.gameObject.activeInHierarchy)
      {
        return;
      }
      _handController.DoubleTapGesture().OnComplete(() =>
      {
        Observable.Timer(TimeSpan.FromSeconds(0.5))
        .Subscribe(_ =>
        {
          CreateTutorialHandCycle();
        })
        .AddTo(gameObject);
      });
    }

    /// <summary>
    /// Select prepicked characters
    /// </summary>
    private void PrepickCharacters()
    {
      // Maps each task character to a button by CharacterType or MagicCharacterType, then loads
      // them into empty slots in angular order, marking the buttons prepicked and non-interactable
      // so SelectCharacter ignores them.
      List<SelectCharacterButtonController> controllerToLoad = new List<SelectCharacterButtonController>();
      for (int i = 0; i < TasksManager.SelectedTask.Characters.Length; i++)
      {
        CharacterTypes characterType = TasksManager.SelectedTask.Characters[i];
        controllerToLoad.Add(_buttons.Values.FirstOrDefault(controller => controller.CharacterType == characterType || controller.MagicCharacterType == characterType));
      }

      List<CharacterCarouselSlot> slots = GetEmptySlots().ToList();
      // When slots are fewer than prepicked characters, nothing is prepicked and the window stays
      // interactable.
      if (slots.Count() < controllerToLoad.Count)
      {
        Debug.LogError("[CharacterSelectionWindow::PrepickCharacters] Not enough slots available for prepicked characters.");
        return;
      }

      for (int i = 0; i < controllerToLoad.Count; i++)
      {
        SelectCharacterButtonController controller = controllerToLoad[i];
        controller.IsInteractable = false;
        controller.IsPrepicked = true;
        slots[i].LoadCharacterByButtonController(controller, true);
        CharacterManager.SelectCharacterForLocation(controller.CharacterType, true);
      }

      // Each load shows skin controls for the first prepicked slot and swaps a locked skin there
      // for an owned one.
      slots.ForEach(x => x.OnCharacterLoaded.Subscribe(_ =>
      {
        _skinChangeInformer.ToggleButtons(true, slots[0].CharacterType);
        if (_skinChangeInformer.IsCurrentSkinLocked)
        {
          slots[0].SetAvailableSkin(false);
        }
        _skinChangeInformer.ToggleLocked(false);
      }));

      // Block user interaction untill all prepicked characters are loaded
      if (TasksManager.SelectedTask.GirlCount == TasksManager.SelectedTask.Characters.Length)
      {
        // While false, IsPickingAvailable and RemoveCharacterFromSlot both refuse user actions.
        _isWindowInteractable = false;
      }
    }

    /// <summary>
    /// Runs every frame: advances hint animations, swaps Play/Buy, and hides the promocode button
    /// once unlocked.
    /// </summary>
    private void Update()
    {
      RefreshAnimation();
      RefreshStartButton();
      RefreshPromocodesButton();
    }

    /// <summary>
    /// Hides the promocode button when the secret skin is available; skipped if it is missing or
    /// already hidden.
    /// </summary>
    private void RefreshPromocodesButton()
    {
      if (_openPromocodesButton == null)
      {
        return;
      }
      if (!_openPromocodesButton.gameObject.activeInHierarchy)
      {
        return;
      }
      if (SaveData.Progress.SecretSkinAvalible)
      {
        _openPromocodesButton.gameObject.SetActive(false);
      }
    }

    /// <summary>
    /// Shows Buy while any filled, enabled slot holds a locked character or locked skin; otherwise
    /// shows Play, set to 0.5 while an enabled slot is loading and 1.0 once all are loaded.
    /// </summary>
    private void RefreshStartButton()
    {
      if (_mainMenuUIController == null)
      {
        return;
      }
      if (_slots.Values
        .Where(slot => !slot.IsEmpty && !slot.IsDisabled && slot.ButtonController != null)
        .Any(slot => !slot.ButtonController.IsAvailable || !slot.IsCurrentSkinAvailable()))
      {
        SwapBuyAndPlayButtons(true);
      }
      else
      {
        SwapBuyAndPlayButtons(false);
        bool isAnyCharacterLoading = _slots.Values.Any(slot => slot.IsCharacterLoading && !slot.IsDisabled);
        // Overrides the 1.0 set by SwapBuyAndPlayButtons during loading.
        _mainMenuUIController.TogglePlayButtonState(isAnyCharacterLoading ? 0.5f : 1.0f);
      }
    }

    private void RefreshAnimation()
    {
      // Hints only advance while an enabled slot is empty.
      if (!_slots.Values.Any(slot => slot.IsEmpty && !slot.IsDisabled))
      {
        return;
      }

      if (currentAnimator != null && currentAnimator.IsAnimating)
      {
        // When layer 0 reaches CompleteStateName, the hint moves on to the next qualifying button.
        if (animator.GetCurrentAnimatorStateInfo(0).IsName(CompleteStateName))
        {
          PlayNewAnimation(currentAnimator);
        }

        return;
      }

      // With no hint running, the scan restarts from the first button.
      if (_slots.Values.Any(slot => slot.IsEmpty))
      {
        InitAnimation(0);
      }
    }

    /// <summary>
    /// Returns enabled empty slots sorted by angle around the carousel in the XZ plane, measured
    /// from (-1,0,-1) in 0 to 360 degrees. Example: a slot at (1,0,-1) gets 90; one at (-1,0,1)
    /// gives a cross product y of 2, so 90 becomes 270.
    /// </summary>
    private IEnumerable<CharacterCarouselSlot> GetEmptySlots()
    {
      var emptySlots = _slots.Values.Where(slot => slot.IsEmpty && !slot.IsDisabled);
      return emptySlots.OrderBy(slot =>
      {
        Vector3 from = new Vector3(-1, 0, -1);
        Vector3 to = slot.transform.localPosition;
        // Height is dropped so only horizontal placement affects the order.
        from.y = 0;
        to.y = 0;

        float angle = Vector3.Angle(from, to);

        if (Vector3.Cross(from, to).y > 0)
          angle = 360 - angle;

        return angle;
      });
    }

    #region Initializers

    /// <summary>
    /// Initializes character selection button.
    /// </summary>
    /// <param name="buttonController">Character selection button</param>
    [Initializer]
    private void RegisterCharacter(SelectCharacterButtonController buttonController)
    {
      // Keyed by GameObject name, which buttonNameOrderPositions and PlayNewAnimation rely on.
      _buttons[buttonController.name] = buttonController;
      buttonController.Init();

      // Ending a downward drag on a button picks its character through the same path as a click.
      buttonController
        .EndDragDownObservable
        .Do(controller => { SelectCharacter(controller); })
        .Subscribe();
    }

    [Initializer]
    private void RegisterPromocodesWindow(OpenPromocodesButton buttonController)
    {
      _openPromocodesButton = buttonController;
      
      // Hidden at registration if the secret skin is already unlocked.
      if (SaveData.Progress.SecretSkinAvalible)
      {
        buttonController.gameObject.SetActive(false);
      }
    }

    [Handler]
    private void OpenPromocodesWindow(OpenPromocodesButton buttonController)
    {
      UIManager.GetWindow<PromocodeInputWindow>();
    }


    /// <summary>
    /// Swap buy and play buttons visibility.
    /// </summary>
    /// <param name="activateBuyButton">If true swap buttons to buy button.</param>
    private void SwapBuyAndPlayButtons(bool activateBuyButton)
    {
      // Exactly one of Play and Buy is visible; Play is set to full state only when shown.
      _mainMenuUIController.SetButtonsVisibility(!activateBuyButton, new[]
      {
        typeof(MainMenuPlayButtonController)
      });

      _mainMenuUIController.TogglePlayButtonState(!activateBuyButton ? 1.0f : 0.5f);

      _mainMenuUIController.SetButtonsVisibility(activateBuyButton, new[]
      {
        typeof(MainMenuBuyButtonController)
      });
    }

    /// <summary>
    /// Set alongside _mainMenuUIController in the setter; the delayed shop path reads this copy.
    /// </summary>
    private MainMenuUIController _mainMenuUiController;

    /// <summary>
    /// Save character selection.
    /// </summary>
    /// <param name="buttonController">Tap player controller.</param>
    [Handler]
    private void SelectCharacter(SelectCharacterButtonController buttonController)
    {
      // Fires the click first, so listeners such as the tutorial hand react even when picking is
      // refused below.
      buttonController.FireOnClick();
      // Prepicked buttons never change the carousel, and nothing happens while the window is
      // blocked, loading or rotating.
      if (!IsPickingAvailable || buttonController.IsPrepicked)
      {
        return;
      }

      // A non-interactable button marks a character already on the carousel: its slot is emptied
      // directly if current, otherwise the carousel rotates there and removes it on arrival.
      if (!buttonController.IsInteractable)
      {
        foreach (var slot in _slots.Values.Where(x => x.CharacterType == buttonController.CharacterType || x.CharacterType == buttonController.MagicCharacterType))
        {
          if (slot == _currentSlot)
          {
            RemoveCharacterFromSlot();
            break;
          }

          _targetSlot = slot;
          // First() limits this to one removal, fired when SetCurrentSlot reaches _targetSlot.
          _slotRotatedSubject.First().Subscribe(_ => { RemoveCharacterFromSlot(); });
          // Rotates toward the side of the screen the slot is on: left half of the viewport (x
          // below 0.5) means Left.
          Rotate(UIManager.GetCanvas<MainCameraCanvas>().Canvas.worldCamera.WorldToViewportPoint(slot.transform.position).x < 0.5f
            ? SwipePanelController.SwipeDirection.Left
            : SwipePanelController.SwipeDirection.Right);
          break;
        }

        return;
      }

      // When every enabled slot is filled, picking replaces the character in the current slot
      // instead of using an empty one.
      if (_slots.Values.Count(slot => !slot.IsEmpty && !slot.IsDisabled) == _slots.Values.Count(slot => !slot.IsDisabled))
      {
        var replacedSlot = _currentSlot;
        RemoveCharacterFromSlot();
        // A refused removal leaves the slot idle, and nothing waits to refill it.
        if (replacedSlot == null || !replacedSlot.IsCharacterLoading)
        {
          return;
        }
        // The new character loads only after the old one is destroyed; the slot is then queued and
        // FindEmptySlots turns to it.
        replacedSlot.OnCharacterDestroyComplete += () =>
        {
          replacedSlot.LoadCharacterByButtonController(buttonController, false);
          if (buttonController.IsAvailable)
          {
            CharacterManager.SelectCharacterForLocation(buttonController.CharacterType, true);
          }
          _slotsQueue.Enqueue(replacedSlot);
          FindEmptySlots(_slotsQueue)
            .Subscribe()
            .AddTo(this);
        };
        return;
      }

      _isCharacterChoosenByButton = true;
      // The first empty slot by angle from GetEmptySlots receives the character.
      var emptySlot = GetEmptySlots().FirstOrDefault();
      if (emptySlot == null)
      {
        return;
      }

      if (buttonController.IsAvailable)
      {
        CharacterManager.SelectCharacterForLocation(buttonController.CharacterType, true);
      }
      else
      {
        // Locked characters still load for preview but are not selected for the location, which
        // makes RefreshStartButton show Buy.
        Debug.Log("Current character " + buttonController.CharacterType + " not available for location");
      }

      // Queued before loading so FindEmptySlots can rotate to this slot and wait for its load.
      _slotsQueue.Enqueue(emptySlot);
      emptySlot.LoadCharacterByButtonController(buttonController, false);
      AudioManager.PlaySound(TasksManager.SelectedTask.IsMagicTask ? "S0038" : "S0003");

      // A non-empty queue means an earlier FindEmptySlots is still working through it and will
      // reach this slot.
      if (_slotsQueue.Count > 1)
      {
        return;
      }

      FindEmptySlots(_slotsQueue)
        .Subscribe()
        .AddTo(this);
    }

    /// <summary>
    /// Register character slot in window controller.
    /// </summary>
    /// <param name="slot">Character slot controller to register</param>
    [Initializer]
    private void RegisterCarouselSlot(CharacterCarouselSlot slot)
    {
      // Keyed by GameObject name, matching slotsKeys and the carousel's CurrentSlotName.
      _slots[slot.name] = slot;
    }

    /// <summary>
    /// Swipe detector.
    /// </summary>
    /// <param name="swipeController">Swipe controller.</param>
    [Handler]
    private void SwipeDetector(CharacterSelectionSwipeController swipeController)
    {
      // Swipes are ignored during rotation.
      if (_carouselAnimatorController.IsWorking)
      {
        return;
      }
      if (swipeController.Swipe == SwipePanelController.SwipeDirection.None)
      {
        return;
      }
      ProcessSwipe(swipeController.Swipe);
    }

    /// <summary>
    /// Register carousel controller.
    /// </summary>
    /// <param name="controller">Carousel controller</param>
    [Initializer]
    private void CarouselControllerInitializer(CarouselAnimatorController controller)
    {
      _carouselAnimatorController = controller;
    }

    /// <summary>
    /// Handle carousel controlelr.
    /// </summary>
    /// <param name="controller">Carousel controller.</param>
    [Handler]
    private void CarouselControllerHandler(CarouselAnimatorController controller)
    {
      // Called when the carousel settles, mapping its reported slot name to the slot.
      SetCurrentSlot(_slots[controller.CurrentSlotName]);
    }

    [Initializer]
    private void InitializeRotateSlots(RotateSlotButtonController controller)
    {
      // Ending a drag on a slot's rotate button: with no direction or Down, the current slot's own
      // button removes its character and another slot's button rotates to it; Left, Right or Up go
      // to ProcessSwipe.
      controller
        .EndRotateObservable
        .Do((SwipePanelController.SwipeDirection direction) =>
        {
          if ((direction == SwipePanelController.SwipeDirection.None ||
              direction == SwipePanelController.SwipeDirection.Down) && _currentSlot != null)
          {
            if (_currentSlot.RotateSlot == controller)
            {
              RemoveCharacterFromSlot();
            }
            else
            {
              RotateSlot(controller);
            }
          }
          else
          {
            if (direction != SwipePanelController.SwipeDirection.None)
            {
              ProcessSwipe(direction);
            }
          }
        })
        .Subscribe();
    }

    /// <summary>
    /// Rotate carousel in selected slot.
    /// </summary>
    /// <param name="controller">Rotate slot controller.</param>
    [Handler]
    private void RotateSlot(RotateSlotButtonController controller)
    {
      if (_carouselAnimatorController.IsWorking)
      {
        return;
      }

      var slot = controller.CharacterSlot;
      // Empty slots and the slot already in front are ignored.
      if (slot.IsEmpty || slot == _currentSlot)
      {
        return;
      }

      _targetSlot = slot;
      Rotate(UIManager.GetCanvas<MainCameraCanvas>().Canvas.worldCamera.WorldToViewportPoint(controller.transform.position).x < 0.5f
        ? SwipePanelController.SwipeDirection.Left
        : SwipePanelController.SwipeDirection.Right);
    }

    /// <summary>
    /// Handle skin change button.
    /// </summary>
    /// <param name="buttonController">Skin change button controller.</param>
    [Handler]
    private void ChangeSkin(SkinChangeButtonController buttonController)
    {
      if (_currentSlot == null)
      {
        return;
      }

      // Locked-character and locked-skin buttons start a purchase, refreshing the window per
      // result and all slots when it completes; Next and Previous cycle skins and show the lock
      // overlay if the new skin isn't owned.
      switch (buttonController.ButtonType)
      {
        case SkinChangeButtonController.ButtonTypes.LockedGirl:
          _currentSlot.BuyCurrentCharacter(CheckSlotsAndGetShopType()).DoOnCompleted(RefreshAllSlots).Do(_ =>
          {
            RefreshWindow();
          }).Subscribe();
          break;
        case SkinChangeButtonController.ButtonTypes.Locked:
          _currentSlot.BuyCurrentSkin(CheckSlotsAndGetShopType()).DoOnCompleted(RefreshAllSlots).Do(_ =>
          {
            RefreshWindow();
          }).Subscribe();
          break;
        case SkinChangeButtonController.ButtonTypes.Next:
          AudioManager.PlaySound("S0040");
          bool isNextAvailable = _currentSlot.SetNextSkin();
          _skinChangeInformer.ToggleLocked(!isNextAvailable);
          break;
        case SkinChangeButtonController.ButtonTypes.Previous:
          AudioManager.PlaySound("S0040");
          bool isPrevAvailable = _currentSlot.SetPreviousSkin();
          _skinChangeInformer.ToggleLocked(!isPrevAvailable);
          break;
      }
    }

    /// <summary>
    /// Process swipe by direction.
    /// </summary>
    /// <param name="direction">Swipe called direction.</param>
    private void ProcessSwipe(SwipePanelController.SwipeDirection direction)
    {
      // Left and Right rotate the carousel, Up removes the current character; Down and None do
      // nothing here.
      switch (direction)
      {
        case SwipePanelController.SwipeDirection.Left:
        case SwipePanelController.SwipeDirection.Right:
          Rotate(direction);
          break;
        case SwipePanelController.SwipeDirection.Up:
          RemoveCharacterFromSlot();
          break;
      }
    }

    #endregion

    /// <summary>
    /// Rotate carousel to direction.
    /// </summary>
    /// <param name="direction">Direction to rotate.</param>
    private void Rotate(SwipePanelController.SwipeDirection direction)
    {
      // Tasks with fewer than two characters never rotate.
      if (TasksManager.SelectedTask.GirlCount < 2)
      {
        return;
      }

      _skinChangeInformer.ToggleButtons(false, CharacterTypes.Default);

      // The loop sound is stopped in SetCurrentSlot when a target slot is reached.
      AudioManager.PlayLooped("S0041");
      switch (direction)
      {
        // Swipe direction and carousel rotation are mirrored: a Left swipe calls RotateRight.
        case SwipePanelController.SwipeDirection.Left:
          _carouselAnimatorController.RotateRight();
          break;
        case SwipePanelController.SwipeDirection.Right:
          _carouselAnimatorController.RotateLeft();
          break;
      }
    }

    /// <summary>
    /// Rotate to queued empty slots and wait until their characters are loaded.
    /// </summary>
    /// <param name="queue">Current queue of empty slots.</param>
    private IObservable<Unit> FindEmptySlots(Queue<CharacterCarouselSlot> queue)
    {
      // Steers the carousel through queued slots. _currentSlotSubject replays the latest slot, so
      // the check runs on subscribe and after every rotation. Off-head slots step Left; at the
      // head it waits for the load, dequeues, updates skin controls, then steps Right for the next
      // entry or completes. Example: queue [A, B] with C in front rotates to A, waits, then moves
      // to B.
      return Observable.Create<Unit>(observer =>
      {
        IDisposable disposable = _currentSlotSubject.Where(slot => slot != null).Subscribe(slot =>
        {
          if (slot != queue.Peek())
          {
            Rotate(SwipePanelController.SwipeDirection.Left);
            return;
          }

          if (queue.Count > 0)
          {
            slot.OnCharacterLoaded.Subscribe(_ =>
            {
              queue.Dequeue();
              if (slot.ButtonController.IsAvailable)
              {
                _skinChangeInformer.ToggleButtons(true, slot.CharacterType);
                _skinChangeInformer.ToggleLocked(!slot.IsCurrentSkinAvailable());
              }
              else
              {
                _skinChangeInformer.ToggleLockedGirlButton(true);
              }

              ToggleCurrentSelection();

              if (queue.Count > 0)
              {
                Rotate(SwipePanelController.SwipeDirection.Right);
              }
              else
              {
                observer.OnCompleted();
              }
            });
          }
        });
        // Disposing ends the subject subscription; load callbacks already registered on a slot are
        // not included.
        return Disposable.Create(() => { disposable.Dispose(); });
      });
    }

    /// <summary>
    /// Remoce character from selected slot.
    /// </summary>
    private void RemoveCharacterFromSlot()
    {
      // Removal is refused when no slot is current or it is empty, when the window is blocked, or
      // when the character, converted by FairyToDefault, is one the task requires.
      if (_currentSlot == null || _currentSlot.IsEmpty || !_isWindowInteractable)
      {
        return;
      }
      var currentCharacterType = _currentSlot.CharacterType.FairyToDefault();
      if (TasksManager.SelectedTask.Characters.Contains(currentCharacterType))
      {
        return;
      }

      _skinChangeInformer.ToggleButtons(false, CharacterTypes.Default);

      // The freed button resumes its hint animation and loses selection; only owned characters
      // were selected in CharacterManager, so only they are deselected.
      _currentSlot.RemoveCharacter();
      _currentSlot.ButtonController.IsAnimating = true;
      _currentSlot.ButtonController.ToggleSelection(false);
      if (_currentSlot.ButtonController.IsAvailable)
      {
        CharacterManager.SelectCharacterForLocation(_currentSlot.ButtonController.CharacterType, false);
      }
      AudioManager.PlaySound("S0042");
    }

    /// <summary>
    /// Toggle current character selection.
    /// </summary>
    private void ToggleCurrentSelection()
    {
      // With no current slot the first button in dictionary order is selected; otherwise only
      // buttons whose CharacterType or MagicCharacterType matches the current slot are selected.
      if (_currentSlot == null)
      {
        _buttons.Values.ToList()[0].ToggleSelection(true);
        return;
      }

      _buttons.Values.ToList().ForEach(x => x.ToggleSelection(x.CharacterType == _currentSlot.CharacterType || x.MagicCharacterType == _currentSlot.CharacterType));
    }

    /// <summary>
    /// Set current chosen slot with rotate.
    /// </summary>
    /// <param name="slot">Choosen slot.</param>
    private void SetCurrentSlot(CharacterCarouselSlot slot)
    {
      // Publishes the new slot, which drives FindEmptySlots, then updates button selection and
      // skin controls: hidden for empty, arrows and lock state for owned, locked-character button
      // otherwise.
      _currentSlot = slot;
      _currentSlotSubject.OnNext(slot);
      ToggleCurrentSelection();

      if (slot == null || slot.IsEmpty)
      {
        _skinChangeInformer.ToggleButtons(false, CharacterTypes.Default);
      }
      else if (slot.ButtonController.IsAvailable)
      {
        _skinChangeInformer.ToggleButtons(true, slot.CharacterType);
        _skinChangeInformer.ToggleLocked(!slot.IsCurrentSkinAvailable());
      }
      else
      {
        _skinChangeInformer.ToggleLockedGirlButton(true);
      }

      // A pending _targetSlot turns each arrival into another Left step until the target is in
      // front; then the loop sound stops, _slotRotatedSubject fires and the target is cleared.
      if (_targetSlot == null)
      {
        return;
      }

      if (_targetSlot != slot)
      {
        Rotate(SwipePanelController.SwipeDirection.Left);
      }
      else
      {
        AudioManager.StopLooped("S0041");
        _slotRotatedSubject.OnNext(Unit.Default);
        _targetSlot = null;
      }
    }
  }
}
