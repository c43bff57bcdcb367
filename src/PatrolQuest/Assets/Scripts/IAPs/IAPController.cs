/*
 * Wraps the IAPManager singleton for the game. The constructor hooks this class to its init,
 * purchase, restore and parental-control events, and Init must run before PurchaseProduct or
 * GetPrice can do anything useful. A successful purchase or restore turns product IDs into rewards
 * through a PurchaseRewardFactory, which is built when IAPConfig is injected. Those rewards are
 * awarded to the injected PersistentData, and the IDs are then published on
 * TransactionFinishedSuccessfulObservable. Failures and cancels open a message popup, and
 * TransactionFailedObservable emits when that popup's result completes. All of this happens only
 * in the main menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRARITEC.IAP;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Message;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UserRatingManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using DRARITEC.PatrolQuest.Assets.Scripts.Rewards;
using UniRx;
using UnityDI;
using UnityEngine;
using Loc = UnityUi.Localization.Localization;

namespace DRARITEC.PatrolQuest.Assets.Scripts.IAPs
{
	public class IAPController
	{
		private PurchaseRewardFactory _rewardFactory;
		private readonly DefaultTimeProvider _timeProvider = new DefaultTimeProvider();

		/// <summary>
		/// Emits only from ShowErrorMessagePopup, so subscribers hear nothing about failures that
		/// happen outside the main menu.
		/// </summary>
		private Subject<Unit> _transactionFailedSubject = new Subject<Unit>();
		/// <summary>
		/// Carries the product IDs that were just awarded. A restore sends every purchased ID as
		/// one list, which may be empty; a purchase sends a one-element list.
		/// </summary>
		private Subject<List<string>> _transactionFinishedSuccessfullSubject = new Subject<List<string>>();

		public event Action OnPurchaseSucceded = () => { };
		public IObservable<Unit> TransactionFailedObservable
		{
			get { return _transactionFailedSubject; }
		}
		public IObservable<List<string>> TransactionFinishedSuccessfulObservable
		{
			get { return _transactionFinishedSuccessfullSubject; }
		}

		// We need it for show need parental control
		public bool ParentControl = false;

		/// <summary>
		/// The handlers registered here read SaveData, UIManager and SceneManager, so those
		/// dependencies must be injected before IAPManager raises any of these events.
		/// </summary>
		public IAPController()
		{
			IAPManager.Instance.InitFailed += OnIAPManagerInitFailed;
			IAPManager.Instance.InitSucceeded += OnIAPManagerInitSucceeded;

			IAPManager.Instance.PurchaseFailed += OnPurchaseFailed;
			IAPManager.Instance.PurchaseCanceled += OnPurchaseCanceled;
			IAPManager.Instance.PurchaseSucceeded += OnPurchaseSucceeded;

			IAPManager.Instance.RestoreFailed += OnRestoreFailed;
			IAPManager.Instance.RestoreSucceeded += OnRestoreSucceeded;

			IAPManager.Instance.NeedParentalControl += NeedParentalControl;
		}

		private void NeedParentalControl()
		{
		    ParentControl = true;
		}

		[Dependency]
		public UserRatingManager RatingManager { private get; set; }
		[Dependency]
		public UIManager UIManager { private get; set; }
		[Dependency]
		public PersistentData SaveData { private get; set; }
		[Dependency]
		public SceneManager SceneManager { private get; set; }
		/// <summary>
		/// Write-only: each assignment replaces the reward factory with one built from the new
		/// config.
		/// </summary>
		[Dependency]
		public IAPConfig IAPConfig
		{
			set
			{
				_rewardFactory = new PurchaseRewardFactory(value);
			}
		}
		public bool IsInited { get; private set; }

		/// <summary>
		/// IsInited becomes true as soon as IAPManager.Init is called, even if initialization later
		/// fails. OnIAPManagerInitFailed only logs, so later calls still take the initialized path.
		/// </summary>
		public void Init(ProductInfo[] productInfos)
		{
            if (IsInited)
				return;

			IAPManager.Instance.Init("30", _timeProvider, productInfos);
			IsInited = true;
		}

		public void RestorePurchases()
		{
			IAPManager.Instance.RestorePurchases();
		}

		public void PurchaseProduct(string productID)
		{
			if (IsInited == false)
			{
				this.ShowErrorMessagePopup("Failed connecting to service");
				return;
			}

			var products = IAPManager.Instance.GetProducts().ToList();
			bool productFound = false;
			foreach (var product in products)
			{
				// Matching is by substring of the requested ID. A request for "pack_big" matches a
				// product with Id "pack". Only the first match that can be bought and is not
				// already owned is launched, and the loop then stops.
				if (productID.Contains(product.Id) == false || product.CanBePurchased == false || product.IsPurchased)
				{
					continue;
				}

				productFound = true;

				IAPManager.Instance.LaunchPurchase(product);

				break;
			}

			// Covers both an unknown ID and a product that is owned or not purchasable. When a
			// launch does happen, its result arrives later through the purchase events.
			if (productFound == false)
			{
				ShowErrorMessagePopup(Loc.Get("SHOP_BUY_FAIL"));
			}
		}

		/// <summary>
		/// Uses the same substring match as PurchaseProduct but ignores purchase state. It returns
		/// the placeholder "---" when not initialized or when nothing matches.
		/// </summary>
		public string GetPrice(string productID)
		{
			if (IsInited == false)
			{
				ShowErrorMessagePopup(Loc.Get("SHOP_FAIL"));
				return "---";
			}

			var products = IAPManager.Instance.GetProducts().ToList();
			foreach (var product in products)
			{
				if (productID.Contains(product.Id) == false)
				{
					continue;
				}

				return product.LocalizedPrice;
			}

			return "---";
		}

		private void UnlockPurchase(string purchaseID)
		{
			// Every reward the factory returns for this ID is awarded against the save data.
			var rewards = _rewardFactory.GetReward(purchaseID);
			rewards.ForEach(x => x.Award(SaveData));
		}

		/// <summary>
		/// Awards every product the store reports as purchased, then publishes the whole list at
		/// once. Unlike init, it does not skip IDs already in SaveData.Progress.Purchases.
		/// </summary>
		void OnRestoreSucceeded()
		{
			Debug.LogError("[IAPController::OnRestoreSucceeded] Restore succeded");
			var products = IAPManager.Instance.GetProducts().ToList();
			var purchasesIDs = new List<string>();
			foreach (var product in products)
			{
				if (product.IsPurchased == false)
					continue;

				purchasesIDs.Add(product.Id);
				UnlockPurchase(product.Id);
			}
		    _transactionFinishedSuccessfullSubject.OnNext(purchasesIDs);
		}

		private void OnRestoreFailed()
		{
			Debug.Log("[IAPController::OnRestoreFailed] Restore failed");
			ShowErrorMessagePopup(Loc.Get("SHOP_RESTORE_FAILED"));
		}

		private void OnPurchaseSucceeded(IProduct obj)
		{
			Debug.Log("[IAPController::OnPurchaseSucceeded] Purchase succeeded for product: " + obj.Id);

			// Rewards are granted first, then the plain event fires, then the observable emits.
			UnlockPurchase(obj.Id);
		    OnPurchaseSucceded();

            _transactionFinishedSuccessfullSubject.OnNext(new List<string> { obj.Id });
        }

		private void OnPurchaseCanceled(IProduct obj)
		{
			Debug.Log("[IAPController::OnPurchaseCanceled] Purchase canceled");

			ShowErrorMessagePopup(Loc.Get("SHOP_BUY_CANCEL"));
		}

		private void OnPurchaseFailed(IProduct obj)
		{
			Debug.Log("[IAPController::OnPurchaseFailed] Purchase failed");

			ShowErrorMessagePopup(Loc.Get("SHOP_BUY_FAIL"));
		}

		private void OnIAPManagerInitFailed()
		{
			Debug.LogWarning("[IAPController::OnIAPManagerInitFailed] Init failed");
		}

		private void OnIAPManagerInitSucceeded()
		{
			Debug.Log("[IAPController::OnIAPManagerInitSucceeded] Init succeeded");

			var products = IAPManager.Instance.GetProducts().ToList();

			foreach (var product in products)
			{
				// Grants only products the store reports as owned that are missing from the save
				// data's purchase list.
				if (product.IsPurchased && !SaveData.Progress.Purchases.Contains(product.Id))
				{
					UnlockPurchase(product.Id);
				}
			}
		}

		/// <summary>
		/// Outside the main menu it returns early, so no popup is shown and
		/// TransactionFailedObservable does not emit.
		/// </summary>
		void ShowErrorMessagePopup(string message)
		{
			// open window only from main menu
			if(SceneManager.CurrentSceneType != SceneTypes.MainMenu)
				return;

			var popUp = UIManager.GetWindow<MessagePopUp>();
			popUp.AsYesMessagePopUp(message);
			popUp.PopUpResult.DoOnCompleted(() =>
			{
				_transactionFailedSubject.OnNext(Unit.Default); 
			}).Subscribe();
		}

		void ShowSuccessMessagePopup(string message, List<string> idList)
		{
			// open window only from main menu
			if(SceneManager.CurrentSceneType != SceneTypes.MainMenu)
				return;

			var popUp = UIManager.GetWindow<MessagePopUp>();
			popUp.AsYesMessagePopUp(message);
			// The IDs are emitted only after the popup's result stream completes, and only when
			// the main-menu check passed.
			popUp.PopUpResult.DoOnCompleted(() =>
			{
				_transactionFinishedSuccessfullSubject.OnNext(idList);
			}).Subscribe();
		}
	}
}
