/*
 * Base for collection window items. Subclasses supply ID and SoundID, and the IController method
 * RegisterHandler has an empty body here.
 */
using System;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Collection
{
	public abstract class AbstractCollectionWindowItem : BindableComponent, IController
	{
		public abstract string ID { get; }
		public abstract string SoundID { get; }

		public void RegisterHandler<TController>( Action<TController> handler, TController controller ) where TController : IController
		{
		}
	}
}
