/*
 * Serializable record of one collection entry, made of an ID and two flags. Both constructors
 * start an item as unchecked and unshown, and MarkChecked and MarkAsShown each move one flag away
 * from that default.
 */
using System;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Collection
{
	[Serializable]
	public class CollectionItem
	{
		public string ID;
		public bool IsNewRankChecked;
		public bool UnshownOnCollectionWindow;

		public CollectionItem()
		{
			this.SetDefaults();
		}

		public CollectionItem( string id )
		{
			this.ID = id;
			this.SetDefaults();
		}

		public void MarkChecked()
		{
			this.IsNewRankChecked = true;
		}

		public void MarkAsShown()
		{
			this.UnshownOnCollectionWindow = false;
		}
		private void SetDefaults()
		{
			this.IsNewRankChecked = false;
			this.UnshownOnCollectionWindow = true;
		}
	}
}
