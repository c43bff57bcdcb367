/*
 * Builds the collection view when the window opens. It splits the manager's collected items into
 * already-seen ones, which appear at once, and unshown ones. The unshown items are chained into
 * one DOTween sequence that fades each in turn with sounds, a progress bar step and a particle
 * effect. Each item's ID is emitted on OnItemShown, and the stream completes when the sequence
 * ends. Items, the cat controller and the progress bar arrive through Initializer methods and are
 * needed by OnComponentsInitialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using DRARITEC.PatrolQuest.Assets.Scripts.Common;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CollectionManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.MainMenu;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityDI;
using Object = UnityEngine.Object;
using DRARITEC.PatrolQuest.Assets.Draritec_Tools.UGUI_UnityExtensions.Scripts;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Collection
{
	[CanvasType( typeof(MainCameraCanvas), true, 0 )]
	[WindowType( SceneTypes.MainMenu )]
	public class CollectionWindow : AbstractWindow
	{
		[SerializeField] private GameObject _itemObtainmentFXPrefab;
		private CollectionWindowCatController _catController;
		private CollectionWindowProgressBar _progressBar;

		private readonly Subject<string> _onItemShownSubject = new Subject<string>();
		private IObservable<Unit> _onWindowClosingSubject;
		
		private readonly Dictionary<string, CollectionWindowItem> _items = new Dictionary<string, CollectionWindowItem>();
		
		[Dependency] public PersistentData PersistentData { private get; set; }
		[Dependency] public StatisticManager StatisticManager { get; set; }
		[Dependency] public CollectionManager CollectionManager { get; set; }

		[Dependency]
		public GlobalConfig GlobalConfig
		{
			set
			{
				// There is only a setter, so the two timings are copied once, when the config is
				// injected.
				this.ItemFadeDuration = value.CollectionSettings.CollectionItemFadeDuration;
				this.ItemsFadeTimeout = value.CollectionSettings.CollectionItemsFadeTimeout;
			}
		}
		
		public override MainMenuUIController MainMenuUIController
		{
			set
			{
				base.MainMenuUIController = value;

				value.SetButtonsVisibility( true, typeof(MainMenuBackButtonController), typeof(MainMenuOptionsButtonController) );
				value.SetButtonsVisibility( false, typeof(MainMenuBuyButtonController) );
				value.SetButtonsVisibility( false, typeof(MainMenuBuyAllController) );

				// The close call sits in DoOnCompleted, so it runs only after something subscribes
				// to OnWindowClosing and the back-button stream completes. OnWindowClosing stays
				// null until this setter has run.
				this._onWindowClosingSubject = value.OnBackButtonClick
					.AsUnitObservable()
					.DoOnCompleted( () => this.UIManager.CloseWindow<CollectionWindow>( this ) );
			}
		}

		public IObservable<string> OnItemShown { get { return this._onItemShownSubject; } }
		public IObservable<Unit> OnWindowClosing { get { return this._onWindowClosingSubject; } }
		
		private float ItemFadeDuration { get; set; }
		private float ItemsFadeTimeout { get; set; }
		
		public override void OnComponentsInitialized()
		{
			StatisticManager.SendScreen("Collection");
			
			List<CollectionItem> collectedItems = CollectionManager.GetCollectedItems();
			List<CollectionItem> unshownItems = CollectionManager.GetUnshownItems();

			// CollectionItem does not override Equals, so Except compares by reference. An unshown
			// item is removed only if both manager calls return the same instance; for example, 5
			// collected with 2 of them unshown gives 3.
			List<CollectionItem> currentItems = collectedItems.Except( unshownItems ).ToList();

			int count = currentItems.Count;
			
			// The bar starts at the already-seen count out of all items, and each new item's step
			// raises it by one.
			_progressBar.Init(count, CollectionManager.GetAllItems().Count);

			Sequence itemsFadeSequence = DOTween.Sequence();

			foreach( string itemID in _items.Keys )
			{
				// Collected, already-seen items appear here; every other item is hidden, and
				// unshown items are switched back on just below.
				_items[itemID].gameObject.SetActive( currentItems.Find( controller => controller.ID == itemID ) != null );

				if( unshownItems.Find( x => x.ID == itemID ) != null )
				{
					// Играем анимацию для предметов, о которых нужно показать игроку
					GameObject controller = _items[itemID].gameObject;
					controller.SetActive( true );
					var itemObtainmentFX = CreateItemObtainmentFX( controller );

					var parentImage = controller.GetComponent<Image>();
					List<Image> images = controller.GetComponentsInChildren<Image>().ToList();

					parentImage.SetAlpha( 0 );
					
					itemsFadeSequence = itemsFadeSequence
										.AppendCallback( () =>
														 {
															 if( unshownItems.Count == 0 )
															 {
																 var notificationKey = collectedItems.Count < CollectionManager.GetAllItems().Count
																						   ? "SD0235"
																						   : "SD0236";
																 AudioManager.PlaySound( notificationKey );
															 }
															 else
															 {
																 var notificationKeys = new List<string>
																						{
																							"SD0237",
																							"SD0238",
																							"SD0239"
																						};

																 AudioManager.PlaySound( notificationKeys[PersistentData.GetNextCollectedSound( notificationKeys.Count )] );
															 }
														 
															 AudioManager.PlaySound( "S0043" );
															 // count is a local captured by every callback, and
															 // the steps run in sequence order. With 3 seen and 2
															 // new items, the bar reads 4 and then 5.
															 _progressBar.UpdateProgressBar( ++count );
															 itemObtainmentFX.SetActive( true );
															 DisposeOnCompletion( itemObtainmentFX );
														 } )
										.Append( parentImage.DOFade( 1, this.ItemFadeDuration ) );

					if( images.Count > 1 )
					{
						// GetComponentsInChildren includes the parent Image, which is skipped
						// here. Each child is set to zero alpha and joined to fade back to its own
						// original alpha, alongside the parent's fade.
						images.ForEach( image =>
										{
											if( image == parentImage )
											{
												return;
											}

											float alpha = image.color.a;
											image.SetAlpha( 0 );
											itemsFadeSequence = itemsFadeSequence
																.Join( image.DOFade( alpha, this.ItemFadeDuration ) );
										} );
					}

					// This runs after the item's fades, so OnItemShown reports items one at a time
					// in fade order.
					itemsFadeSequence = itemsFadeSequence
										.AppendCallback( () => this._onItemShownSubject.OnNext( itemID ) );
				}
			}

			// ItemsFadeTimeout delays the start of the whole chain, and the chain's end completes
			// OnItemShown.
			itemsFadeSequence
				.SetDelay( ItemsFadeTimeout )
				.Play()
				.OnComplete( () => this._onItemShownSubject.OnCompleted() );

			this._catController.UpdateIdleAniamtionState( CollectionManager.GetCatState() );

			// Items are marked shown right after their animations are scheduled, not when each
			// animation finishes.
			unshownItems.ForEach( unshownItem => CollectionManager.MarkAsShown( unshownItem ) );

			var currentItemsList = new List<string>();
			collectedItems.ForEach( x => currentItemsList.Add( x.ID ) );
		}

		[Initializer]
		private void ItemInitializer( CollectionWindowItem item )
		{
			// Items are keyed by ID, so a second item with the same ID replaces the first.
			this._items[item.ID] = item;
		}
		
		[Initializer]
		private void CatControllerInitializer( CollectionWindowCatController catController )
		{
			this._catController = catController;
		}
		
		[Initializer]
		private void ProgressBarInitializer( CollectionWindowProgressBar progressBar )
		{
			this._progressBar = progressBar;
		}
		
		/// <summary>
		/// Logs and returns null when the prefab is unset. Otherwise the effect is placed at the
		/// item's local origin and stays inactive until its fade callback turns it on.
		/// </summary>
		private GameObject CreateItemObtainmentFX( GameObject fxRoot )
		{
			if( _itemObtainmentFXPrefab == null )
			{
				Debug.LogError( "ItemObtainmentFXPrefab reference is missing" );
				return null;
			}
			GameObject obj = (GameObject)Instantiate( _itemObtainmentFXPrefab );
			obj.transform.SetParent( fxRoot.transform, false );
			obj.transform.localPosition = Vector3.zero;
			obj.gameObject.SetActive( false );
			return obj;
		}

		private void DisposeOnCompletion( GameObject fxObject )
		{
			if( fxObject == null )
			{
				return;
			}
			// Polls isStopped every frame and destroys the effect on the first true value. AddTo
			// ties the polling to this window, so it stops if the window goes away first. The
			// prefab root must carry a ParticleSystem.
			fxObject.GetComponent<ParticleSystem>()
					.ObserveEveryValueChanged( system => system.isStopped )
					.First( value => value )
					.DoOnCompleted( () => Destroy( fxObject ) )
					.Subscribe()
					.AddTo( this );
		}
	}
}
