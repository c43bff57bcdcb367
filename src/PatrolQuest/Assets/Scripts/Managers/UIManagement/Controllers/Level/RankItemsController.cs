/*
 * Keeps the rank icons shown in RankWindow, keyed by the number in each RankItem's name. The
 * initializer hides every item when it registers it. RankWindow then calls OpenAvailable to reveal
 * all ranks up to the current one, or EnableItem to reveal a single rank. Items are only ever
 * shown here, never hidden again.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.MainMenu;
using FluffyUnderware.DevTools.Extensions;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Level
{
  public class RankItemsController : AbstractControllerManager
  {
    /// <summary>
    /// Removes every non-digit character, so "Item12" parses to 12.
    /// </summary>
    private Regex _digitsOnly = new Regex("[^\\d]");
    private readonly Dictionary<int, GameObject> _rankItemsByName = new Dictionary<int, GameObject>();

    [ManagerDependency(typeof(RankWindow))]
    public IControllerManager MapWindow
    {
      set
      {
        BindTo<RankItemsController>(this, value);
      }
    }

    public override void RegisterHandler<TController>(Action<TController> handler, TController controller)
    {
    }

    [Initializer]
    private void RankItemInitializer(RankItem rankItem)
    {
      int result;
      if (!int.TryParse(this._digitsOnly.Replace(rankItem.name, string.Empty), out result))
        Debug.LogError("[RankController::RankItemInitializer] Couldn't parse item name: " + rankItem.name);
      else
      {
        rankItem.gameObject.SetActive(false);
        // A duplicate number overwrites the earlier entry, and the earlier item stays hidden.
        this._rankItemsByName[result] = rankItem.gameObject;
      }
    }

    /// <summary>
    /// Shows every item whose key is at or below currentRank. For example, with keys 1 to 7 and
    /// currentRank 3, keys 1, 2 and 3 become active.
    /// </summary>
    public void OpenAvailable(int currentRank)
    {
      using (Dictionary<int, GameObject>.Enumerator enumerator = this._rankItemsByName.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          KeyValuePair<int, GameObject> current = enumerator.Current;
          if (current.Key <= currentRank)
            current.Value.SetActive(true);
        }
      }
    }

    public void EnableItem(int id)
    {
      GameObject gameObject;
      // An id with no matching item is ignored.
      if (!this._rankItemsByName.TryGetValue(id, out gameObject))
        return;
      gameObject.SetActive(true);
    }
  }
}
