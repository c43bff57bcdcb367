/*
 * Shows the rank pop-up in the main menu on MainOverlayCanvas. Initializers hand it the FX and
 * items controllers before OnComponentsInitialized runs. If a new rank was reached, it marks
 * collected items, plays the FX and header animation, then closes itself on timers. Otherwise it
 * shows the current rank and waits for a back-button close. The rank is the number of
 * IsNewRankChecked items divided by Config.NewRankItemsAmount.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CollectionManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Collection;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.MainMenu;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Common;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using DRARITEC.PatrolQuest.Assets.Scripts.AnimationUtility;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;
using UnityUi.Localization;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Level
{
  [WindowType(SceneTypes.MainMenu)]
  [CanvasType(typeof (MainOverlayCanvas), true, 0)]
  public class RankWindow : AbstractPopUp
  {
    [SerializeField]
    private Text _header;
    [SerializeField]
    private Animator _headerAnimator;
    private RankFXController _fxController;
    private RankItemsController _itemsController;
    private MainMenuUIController _mainMenuUIcontroller;
    private PopUpBackground _popupBackground;
    /// <summary>
    /// Emits once in CloseWindow and then completes.
    /// </summary>
    private Subject<Unit> _closedSubject = new Subject<Unit>();

    [Dependency]
    public GlobalConfig Config { private get; set; }

    [Dependency]
    public PersistentData SaveData { private get; set; }

    [Dependency]
    public CollectionManager CollectionManager { private get; set; }

    public override MainMenuUIController MainMenuUIController
    {
      set
      {
        this._mainMenuUIcontroller = value;
      }
    }

    public IObservable<Unit> СlosedObservable
    {
      get
      {
        return this._closedSubject;
      }
    }

    public override PopUpBackground PopUpBackground
    {
      set
      {
        this._popupBackground = value;
      }
    }

    public override void OnComponentsInitialized()
    {
      this.EnableItems();
      // The rank-up branch needs three things: a new rank reached, a collected-item count of at
      // most three times the FX item count (21 for 7 items), and not already fully ranked.
      if (this.CollectionManager.IsNewRankReached && this.SaveData.Progress.CollectedItems.Count <= this._fxController.RankItemsCount * 3 && !this.SaveData.Progress.IsFullyRanked)
      {
        // Set before MarkCollectionItems runs, so it still shows the old rank. For example, 6
        // checked items with an amount of 3 gives "LEVEL_2".
        this._header.text = Localization.Get("LEVEL_" + this.SaveData.Progress.CollectedItems.Count<CollectionItem>(x => x.IsNewRankChecked) / this.Config.NewRankItemsAmount);
        this.MarkCollectionItems();
        // Uses all collected items, not only the checked ones. For example, 7 collected with an
        // amount of 3 gives 7/3+1 = 3, so FX item 3 is shown.
        this._fxController.ToggleFX(true, this.SaveData.Progress.CollectedItems.Count / this.Config.NewRankItemsAmount + 1);
        AudioManager.PlaySound("S0071");
        AudioManager.PlaySound("SD0240");
        this._mainMenuUIcontroller.SetButtonsVisibility(false, typeof (MainMenuCollectionButtonController), typeof (MainMenuOptionsButtonController), typeof (MainMenuPlayButtonController), typeof (MainMenuBackButtonController), typeof (MainMenuBuyButtonController), typeof (MainMenuBuyAllController));
        // Both events are timed on the "Header_swap" clip. At half the clip length, the header is
        // re-read; by then MarkCollectionItems has raised the checked count, so it shows the new
        // rank. At 0.1 seconds before the end, a RankChangeFXDelayTime timer starts and then
        // closes the window.
        AnimationEventsListener animationEventsListener = this._headerAnimator.gameObject.AddComponent<AnimationEventsListener>();
        animationEventsListener.AddAnimationEvent("Header_swap", this._headerAnimator.runtimeAnimatorController.animationClips.First<AnimationClip>(x => x.name == "Header_swap").length * 0.5f, () => this._header.text = Localization.Get("LEVEL_" + this.SaveData.Progress.CollectedItems.Count<CollectionItem>(x => x.IsNewRankChecked) / this.Config.NewRankItemsAmount));
        animationEventsListener.AddAnimationEvent("Header_swap", this._headerAnimator.runtimeAnimatorController.animationClips.First<AnimationClip>(x => x.name == "Header_swap").length - 0.1f, () => Observable.Timer(TimeSpan.FromSeconds(this.Config.RankChangeFXDelayTime)).DoOnCompleted<long>(() => this.CloseWindow(false)).Subscribe<long>());
        // After NewRankDisplayTime, fades the FX out and enables the header Animator, the object
        // carrying the listener added above.
        Observable.Timer(TimeSpan.FromSeconds(this.Config.NewRankDisplayTime)).DoOnCompleted<long>(() =>
        {
          this._fxController.ToggleFX(false);
          this._headerAnimator.enabled = true;
        }).Subscribe<long>();
        // Marks the player fully ranked once the collected count reaches three times (FX item
        // count minus 1), for example 18 with 7 items; below that it returns without saving.
        if (this.SaveData.Progress.CollectedItems.Count < (this._fxController.RankItemsCount - 1) * 3)
          return;
        this.SaveData.Progress.IsFullyRanked = true;
        this.SaveData.SaveProgress();
      }
      else
      {
        // A fully ranked player always gets the key "LEVEL_7"; otherwise the rank comes from the
        // checked-item count.
        this._header.text = Localization.Get("LEVEL_" + ((!this.SaveData.Progress.IsFullyRanked ? this.SaveData.Progress.CollectedItems.Count<CollectionItem>(x => x.IsNewRankChecked) / this.Config.NewRankItemsAmount : 7).ToString()));
        // ItemID is 0 when no FX item was shown, so this enables rank item 1.
        this._itemsController.EnableItem(this._fxController.ItemID + 1);
        this._mainMenuUIcontroller.SetButtonsVisibility(true, typeof (MainMenuBackButtonController));
        this._mainMenuUIcontroller.SetButtonsVisibility(false, typeof (MainMenuOptionsButtonController), typeof (MainMenuPlayButtonController), typeof (MainMenuCollectionButtonController), typeof (MainMenuBuyButtonController));
        // Closes through UIManager directly, so ClosedObservable does not emit on this path,
        // unlike the background back button on the next line.
        this._mainMenuUIcontroller.OnBackButtonClick.Subscribe<MainMenuBackButtonController>(_ => this.UIManager.CloseWindow<RankWindow>(this));
        this._popupBackground.OnBackgroudBackButtonClicked.Subscribe<BackgroundBackButton>(_ => this.CloseWindow(true));
      }
    }

    private void CloseWindow(bool isButtonAction)
    {
      // Completion follows the single notification, so subscribers see exactly one value.
      this._closedSubject.OnNext(Unit.Default);
      this._closedSubject.OnCompleted();
      this.UIManager.CloseWindow<RankWindow>(this);
    }

    /// <summary>
    /// Marks unchecked items in groups of NewRankItemsAmount, walking them in CollectedItems order.
    /// With fewer unchecked items than one group, nothing is marked. Any exception thrown while
    /// marking is logged and stops the marking.
    /// </summary>
    private void MarkCollectionItems()
    {
      List<CollectionItem> collectionItemList = new List<CollectionItem>();
      for (int index = 0; index < this.SaveData.Progress.CollectedItems.Count; ++index)
      {
        CollectionItem collectedItem = this.SaveData.Progress.CollectedItems[index];
        if (!collectedItem.IsNewRankChecked)
          collectionItemList.Add(collectedItem);
      }
      if (collectionItemList.Count < this.Config.NewRankItemsAmount)
        return;
      try
      {
        for (int index1 = 0; index1 < collectionItemList.Count; index1 += this.Config.NewRankItemsAmount)
        {
          for (int index2 = 0; index2 < this.Config.NewRankItemsAmount; ++index2)
            collectionItemList[index1 + index2].MarkChecked();
        }
      }
      catch (Exception ex)
      {
        Debug.Log(ex.Message);
      }
    }

    /// <summary>
    /// Opens rank items up to checked/amount + 1; for example, 6 checked with an amount of 3 opens
    /// items 1 to 3. Also hides any MainMenuBuyAllController child. Any exception, including a
    /// DivideByZeroException when NewRankItemsAmount is 0, is logged.
    /// </summary>
    private void EnableItems()
    {
      try
      {
        int id = this.SaveData.Progress.CollectedItems.Count<CollectionItem>(x => x.IsNewRankChecked) / this.Config.NewRankItemsAmount + 1;
        this._itemsController.OpenAvailable(id);
        MainMenuBuyAllController componentInChildren = this.transform.GetComponentInChildren<MainMenuBuyAllController>();
        if (!(componentInChildren != null))
          return;
        componentInChildren.gameObject.SetActive(false);
      }
      catch (Exception ex)
      {
        Debug.Log(ex.Message);
      }
    }

    [Initializer]
    private void InitializeFXController(RankFXController controller)
    {
      this._fxController = controller;
    }

    [Initializer]
    private void InitializeItemsController(RankItemsController controller)
    {
      this._itemsController = controller;
    }

    /// <summary>
    /// Given the FX controller after its fade, enables the rank item with the same key as the FX
    /// item last shown.
    /// </summary>
    [Handler]
    private void HandleFXFinished(RankFXController controller)
    {
      this._itemsController.EnableItem(controller.ItemID);
    }
  }
}
