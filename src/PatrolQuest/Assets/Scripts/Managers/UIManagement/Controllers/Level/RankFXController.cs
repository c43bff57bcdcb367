/*
 * Drives the rank-up effect inside RankWindow. Awake makes the canvas group opaque and hides the
 * root effect object. Initializers collect each RankFXItem, keyed by the digits in its name, and
 * cache the stop button, hidden. ToggleFX(true, rank) shows the stop button, the root object and
 * the item with that key. A stop-button click or ToggleFX(false) fades the canvas out, hides
 * everything, then notifies handlers that were added through RegisterHandler.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using FluffyUnderware.DevTools.Extensions;
using System;
using System.Text.RegularExpressions;
using UniRx;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Level
{
  public class RankFXController : AbstractControllerManager
  {
    [SerializeField]
    private GameObject _rankFXObject;
    private GameObject _stopFXButtonObject;
    private GameObject _currentRankFXItem;
    private CanvasGroup _fxCanvasGroup;
    /// <summary>
    /// Matches every non-digit character, so Replace leaves only the digits: "Rank_3" becomes "3",
    /// and "Rank" becomes "", which fails parsing.
    /// </summary>
    private Regex _digitsOnly = new Regex("[^\\d]");
    /// <summary>
    /// Maps each rank number to its effect GameObject; a second item with the same number replaces
    /// the first.
    /// </summary>
    private Dictionary<int, GameObject> _rankFXItemsByID = new Dictionary<int, GameObject>();
    private Subject<Unit> _rankFXDisabledSubject = new Subject<Unit>();

    [ManagerDependency(typeof(RankWindow))]
    public IControllerManager MapWindow
    {
      set
      {
        BindTo<RankFXController>(this, value);
      }
    }

    /// <summary>
    /// Searches the values linearly for the item Enable last shown and returns its key; returns 0
    /// if no item has been shown yet.
    /// </summary>
    public int ItemID
    {
      get
      {
        using (IEnumerator<KeyValuePair<int, GameObject>> enumerator = this._rankFXItemsByID.GetEnumerator())
        {
          while (enumerator.MoveNext())
          {
            KeyValuePair<int, GameObject> current = enumerator.Current;
            if (current.Value == this._currentRankFXItem)
              return current.Key;
          }
        }
        return 0;
      }
    }

    public int RankItemsCount
    {
      get
      {
        return this._rankFXItemsByID.Values.Count;
      }
    }

    public override void Awake()
    {
      _fxCanvasGroup = GetComponent<CanvasGroup>();
      // Starts fully opaque, because Disable fades this same alpha down to 0.
      _fxCanvasGroup.alpha = 1f;
      _rankFXObject.SetActive(false);
      base.Awake();
    }

    public override void RegisterHandler<TController>(Action<TController> handler, TController controller)
    {
      // Calls handler(controller) on each notification from _rankFXDisabledSubject; AddTo ends the
      // subscription when this component is destroyed.
      _rankFXDisabledSubject.Do<Unit>(_ => handler(controller)).Subscribe<Unit>().AddTo(this);
    }

    [Initializer]
    private void RankItemInitializer(RankFXItem rankItem)
    {
      int result;
      // For example, an item named "Rank7" is stored under key 7. A name with no digits is logged
      // and the item is left untouched.
      if (!int.TryParse(this._digitsOnly.Replace(rankItem.name, string.Empty), out result))
        Debug.LogError("[RankFXController::RankItemInitializer] Couldn't parse item name: " + rankItem.name);
      else
      {
        rankItem.gameObject.SetActive(false);
        this._rankFXItemsByID[result] = rankItem.gameObject;
      }
    }

    [Initializer]
    private void InitializeStopFXButton(StopRankFXButtonController controller)
    {
      // Hidden here until Enable shows it when an effect starts.
      this._stopFXButtonObject = controller.gameObject;
      this._stopFXButtonObject.SetActive(false);
    }

    [Handler]
    private void HandleStopFXButtonClick(StopRankFXButtonController controller)
    {
      this.ToggleFX(false);
    }

    /// <summary>
    /// The rank argument is used only when isActive is true.
    /// </summary>
    public void ToggleFX(bool isActive, int rank = 0)
    {
      if (isActive)
        this.Enable(rank);
      else
        this.Disable();
    }

    private void Enable(int rank)
    {
      this._stopFXButtonObject.SetActive(true);
      GameObject gameObject;
      // An unknown rank returns here, after the stop button has already been shown, and the root
      // object and items stay hidden.
      if (!this._rankFXItemsByID.TryGetValue(rank, out gameObject))
        return;
      this._stopFXButtonObject.SetActive(true);
      this._rankFXObject.SetActive(true);
      // Visits every entry but acts only on the one whose key equals rank, which it activates and
      // records as the current item for ItemID and Disable.
      this._rankFXItemsByID.ForEach<KeyValuePair<int, GameObject>>((Action<KeyValuePair<int, GameObject>>) (x =>
      {
        if (x.Key != rank)
          return;
        x.Value.SetActive(true);
        this._currentRankFXItem = x.Value;
      }));
    }

    private void Disable()
    {
      // Tweens the canvas group alpha from its current value to 0 over 1 second. All hiding and
      // notifying waits for the tween to complete.
      DOTween.To(() => this._fxCanvasGroup.alpha, value => this._fxCanvasGroup.alpha = value, 0.0f, 1f).OnComplete<Tweener>(() =>
      {
        this._rankFXObject.SetActive(false);
        if (this._currentRankFXItem == null)
          Debug.LogError("[RankFXController::Disable] Current rank item is null");
        else
        {
          this._stopFXButtonObject.SetActive(false);
          this._currentRankFXItem.SetActive(false);
        }
        // Sends one notification that reaches the RegisterHandler subscriptions, which is where
        // RankWindow.HandleFXFinished receives the controller.
        this._rankFXDisabledSubject.OnNext(Unit.Default);
        // Completing the subject ends every subscription made through RegisterHandler, so later
        // calls to OnNext reach no handler.
        this._rankFXDisabledSubject.OnCompleted();
      });
    }
  }
}
