/*
 * Shows one rank icon among the child items of a map button and forwards the button's clicks.
 * InitializeButtonImages hides each RankButtonItem and stores it under the number in its name;
 * SetIcon then activates only the item whose number equals the clamped level.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DRARITEC.Generic.Monads;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Map
{
    public class RankButtonController : AbstractControllerManager
    {
        /// <summary>
        /// Matches any non-digit, so Replace keeps only the digits, e.g. "Rank_3" gives "3".
        /// </summary>
        private readonly Regex _digitsOnly = new Regex(@"[^\d]");

        private readonly Dictionary<int, GameObject> _buttonImagesById = new Dictionary<int, GameObject>();

        [ManagerDependency(typeof(MapWindow))]
        public IControllerManager MapWindow { set { BindTo(this, value); } }

        public override void RegisterHandler<TController>(Action<TController> handler, TController controller)
        {
            GetComponent<Button>().OnClickAsObservable()
                .Subscribe(_ =>
                {
                    AudioManager.PlaySound("S0001");
                    handler(controller);
                })
                .AddTo(this);
        }

        [Initializer]
        private void InitializeButtonImages(RankButtonItem item)
        {
            int i;
            if (!int.TryParse(_digitsOnly.Replace(item.name, string.Empty), out i))
            {
                Debug.LogError("[RankButtonController::InitializeButtonImages] Couldn't parse item name: " + item.name);

                return;
            }

            item.gameObject.SetActive(false);

            _buttonImagesById[i] = item.gameObject;
        }

        public void SetIcon(int lvl)
        {
            // Clamps to the item count, not the largest id: with ids 1..5, level 9 shows item 5
            // and level -2 shows none.
            lvl = Mathf.Clamp(lvl, 0, _buttonImagesById.Count);

            _buttonImagesById.ForEach(x => x.Value.SetActive(lvl == x.Key));
        }
    }
}
