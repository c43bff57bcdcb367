/*
 * Main-menu shop window. Purchase buttons register through an initializer with IDs from IAPConfig
 * and prices from IAPController. Clicking an unpurchased button stores its ID and calls
 * PurchaseProduct, and a true parental-control result also calls it. A successful transaction
 * adjusts the analytics place label, sends statistics, refreshes every purchase button and shows a
 * popup whose completion hides the throbber. A failed transaction hides the throbber at once. The
 * back button closes the window, completes ShopClosedObservable, and shows a banner unless that
 * was turned off or a purchase succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRARITEC.Generic.Extensions;
using DRARITEC.PatrolQuest.Assets.Scripts.Common;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ButtonControllers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.MainMenu;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Message;
using GameAnalyticsSDK;
using JetBrains.Annotations;
using UniRx;
using UnityDI;
using UnityEngine;
using UnityEngine.EventSystems;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.IAPs;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using UnityUi.Localization;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Shop
{
	[WindowType(SceneTypes.MainMenu)]
    [CanvasType(typeof(MainOverlayCanvas), true, 0)]
    public class ShopWindow : AbstractWindow
    {
        [Dependency]
        public IAPController PurchaseController { private get; set; }

        [Dependency]
		public PersistentData SaveData { private get; set; }

        [Dependency]
        public IAPConfig IAPsConfig { private get; set; }

        [Dependency]
		public GlobalConfig Config { private get; set; }
		
		[Dependency]
		public StatisticManager StatisticManager { private get; set; }

		[Dependency]
		public BannerManager BannerManager { private get; set; }

		/// <summary>
		/// Analytics place label. It is set by UpdateWindowType and may be rewritten in
		/// OnItemsPurchased, which calls Contains on it when an "all_4" product is bought, so it
		/// needs a value by then.
		/// </summary>
		private string _place;
		
		[SerializeField]
		private GameObject _trobber;

        /// <summary>
        /// Set by HandleBuyButton. PurchaseProduct, including the call from the parental-control
        /// result, buys whatever ID was stored last.
        /// </summary>
        private string _purchaseID;

        private List<PurchaseButtonController> _purchaseButtons = new List<PurchaseButtonController>();

        private ParentalControlControllerManager _parentalControlControllerManager;
		
		private Subject<Unit> _shopClosedSubject = new Subject<Unit>();
		public IObservable<Unit> ShopClosedObservable => _shopClosedSubject;

		[UsedImplicitly]
		[SerializeField]
		private GameObject BuyTotal;

		[UsedImplicitly]
		[SerializeField]
		private GameObject BuyAllAndGirl;

		[UsedImplicitly]
		[SerializeField]
		private GameObject VaryaCard;

		[UsedImplicitly]
		[SerializeField]
		private GameObject SnejkaCard;

		private ShopWindowType windowType;

		/// <summary>
		/// Set by the first OnPurchaseSucceded event. It suppresses the banner when the shop
		/// closes.
		/// </summary>
		private bool _purchaseSucceded;

		private bool _showBanner = true;

		public void DontShowBanner()
		{
			_showBanner = false;
		}

		/// <summary>
		/// Only hides objects and never re-enables them, so anything hidden by an earlier call
		/// stays hidden. For example, Varya hides the Snejka card and BuyTotal. Other enum values
		/// change nothing.
		/// </summary>
		public void UpdateWindowType(ShopWindowType type, string place)
		{
			windowType = type;
			_place = place;
			switch (type)
			{
				case ShopWindowType.All:
					VaryaCard.SetActive(false);
					SnejkaCard.SetActive(false);

					BuyAllAndGirl.SetActive(false);
					break;
				case ShopWindowType.Varya:
					SnejkaCard.SetActive(false);

					BuyTotal.SetActive(false);
					break;
				case ShopWindowType.Snejka:
					VaryaCard.SetActive(false);

					BuyTotal.SetActive(false);
					break;
			}
			
		}

		public override MainMenuUIController MainMenuUIController
		{
			set
			{
				base.MainMenuUIController = value;

				// A screen event is sent each time this setter is assigned.
				StatisticManager.SendScreen("Shop");

				value.SetButtonsVisibility(false, 
				                           typeof(CharacterSelection.PlayButtonController), 
				                           typeof(MainMenuOptionsButtonController),
				                           typeof(MainMenuBuyAllController),
				                           typeof(MainMenuBuyButtonController));
				
				value.SetButtonsVisibility(true, typeof(MainMenuBackButtonController));
				
				value.OnBackButtonClick.Subscribe(_ => 
				{
					UIManager.CloseWindow<ShopWindow>(this);
					_shopClosedSubject.OnNext(Unit.Default);
					// Completing the subject means subscribers get one close notification. Later
					// OnNext calls are ignored.
					_shopClosedSubject.OnCompleted();
					// Also removed in OnPurchaseSucceeded. Removing a handler that is not attached
					// has no effect on a C# event.
					PurchaseController.OnPurchaseSucceded -= OnPurchaseSucceeded;

					value.RefreshBuyAllButton();
					// The banner appears only if DontShowBanner was not called and no purchase
					// succeeded while the shop was open.
					if (_showBanner && !_purchaseSucceded)
					{
						BannerManager.Show().Subscribe();
					}
				});
			}
		}

		[Initializer]
        private void InitializePurchaseButtons(PurchaseButtonController purchaseButton)
        {
            // The PurchaseType set on the button is mapped to a store ID through the config.
            var purchaseID = IAPsConfig.GetPurchaseID(purchaseButton.PurchaseType);

            purchaseButton.Init(purchaseID, SaveData.Progress);
            // The price is requested after Init because Init is what sets PurchaseID.
            purchaseButton.SetPrice(PurchaseController.GetPrice(purchaseButton.PurchaseID));
            _purchaseButtons.Add(purchaseButton);
        }

        [Initializer]
        private void InitializeParentalControllerManager(ParentalControlControllerManager controllerManager)
        {
            _parentalControlControllerManager = controllerManager;
            // A true result starts the purchase of the stored ID. A false result asks the manager
            // to deactivate.
            controllerManager.ParentalControlResultObservable.Do(result => 
            {
                if(result)
                {
                    PurchaseProduct();
                    return;
                }

                controllerManager.Deactivate();
            }).Subscribe();

            controllerManager.ParentalControlDeactivatedObservable.Do(_ =>
            {
                // Each deactivation hides the masks on all purchase buttons.
                _purchaseButtons.ForEach(x => x.ToggleMask());
            }).Subscribe();
        }

        [Handler]
        private void HandleBuyButton(PurchaseButtonController purchaseButton)
        {
			// Buttons already showing a check mark are ignored.
			if (purchaseButton.IsPurchased) return;
			 _purchaseID = purchaseButton.PurchaseID;
			 PurchaseProduct();
        }

		public override void OnComponentsInitialized()
		{
			// Moved last among its siblings so the throbber draws over them. It stays hidden until
			// a purchase starts.
			_trobber.transform.SetAsLastSibling();
			_trobber.SetActive(false);

			// AddTo ties these subscriptions to this component's lifetime. OnPurchaseSucceded is a
			// plain event and is detached separately.
			PurchaseController.TransactionFinishedSuccessfulObservable.Do(OnItemsPurchased).Subscribe().AddTo(this);
			PurchaseController.TransactionFailedObservable.Do(_ => _trobber.SetActive(false)).Subscribe().AddTo(this);
			PurchaseController.OnPurchaseSucceded += OnPurchaseSucceeded;

			// The store is initialized once. Later openings only attach the handlers above.
			if(PurchaseController.IsInited) return;
			
            PurchaseController.Init(IAPsConfig.GetProductInfos());
		}

        void PurchaseProduct()
        {
            _trobber.SetActive(true);

            Debug.Log($"Purchasing product {_purchaseID}");
            PurchaseController.PurchaseProduct(_purchaseID);

			_purchaseButtons.ForEach(x => x.ToggleMask());
		}

		void OnItemsPurchased(List<string> productsList)
		{
			// Null when no product ID contains "all_4".
			var all = productsList.Where(inap => inap.Contains("all_4")).FirstOrDefault();
			// For example, a Varya window opened from a place containing "Charselect_" reports
			// "Offer_Varja" after "all_4" is bought.
			if (all != null && windowType != ShopWindowType.All && _place.Contains("Charselect_"))
			{
				if (windowType == ShopWindowType.Snejka)
				{
					_place = "Offer_Snejka";
				}

				if (windowType == ShopWindowType.Varya)
				{
					_place = "Offer_Varja";
				}
			}

			if (all != null && windowType == ShopWindowType.All)
			{
				var paywalls = new List<string>() { 
					"TwoCostumes_lock",
					"TwoGirls_lock",
					"Paywall_3rdslot",
				};
				// For the All window, any place that does not contain one of these five labels is
				// replaced with a label from the paywall list.
				if (!_place.Contains("Offer_Snejka") && 
					!_place.Contains("Offer_Varja") && 
					!_place.Contains("HUD_mainscreen") && 
					!_place.Contains("HUD_charselect") &&
					!_place.Contains("Startbutton"))
				{
					_place = paywalls.RandomElement();
				}
			}

			StatisticManager.SendPurchaseSuccessful(productsList, _place);

            // Plain and dependent purchase buttons are gathered together, and each is refreshed
            // from current progress. Any entry that is not a PurchaseButtonController is logged.
            var purchaseButtons = GetControllersOfType(typeof(PurchaseButtonController));

            purchaseButtons.AddRange(GetControllersOfType(typeof(DependentPurchaseButtonController)));

            foreach (var button in purchaseButtons)
            {
                var purchaseButton = button as PurchaseButtonController;
                if (purchaseButton != null) purchaseButton.UpdateState(SaveData.Progress);
                else Debug.LogError($"[ShopWindow::OnItemsPurchased] Failed to get {nameof(PurchaseButtonController)}");
            }

			// The throbber stays visible until this popup's result completes.
			ShowSuccessMessagePopup(Localization.Get("SHOP_PURCHASE_SUCCESS"), productsList);
		}

		void OnPurchaseSucceeded()
		{
			// Detaches itself, so only the first success sets the flag.
			PurchaseController.OnPurchaseSucceded -= OnPurchaseSucceeded;
			_purchaseSucceded = true;
		}

		void ShowSuccessMessagePopup(string message, List<string> idList)
		{
			// Hides the throbber only when PopUpResult completes, not on a value.
			var messagePopUp = UIManager.GetWindow<MessagePopUp>();
			messagePopUp.AsYesMessagePopUp(message);

			messagePopUp.PopUpResult
				.DoOnCompleted(() => _trobber.SetActive(false))
				.Subscribe();
		}
    }
}
