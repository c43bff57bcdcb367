/*
 * Collection window item whose ID and sound ID are inspector fields exposed through the abstract
 * item's properties. It is bound to the collection window through its manager dependency.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Configs.Settings;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Collection
{
	public class CollectionWindowItem : AbstractCollectionWindowItem
	{
		[Configs.Settings.CollectionItem( CollectionItemType.Major, true ), SerializeField] private string _id;
		[SerializeField] 
		private string _soundId;
		
		[ManagerDependency( typeof(CollectionWindow) )]
		public IControllerManager CollectionWindow{ set{ this.BindTo( this, value ); } }

		public override string ID { get { return _id; } }
		public override string SoundID { get { return _soundId; } }
	}
}
