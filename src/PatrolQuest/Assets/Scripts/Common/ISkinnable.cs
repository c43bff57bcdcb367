/*
 * Exposes an object's skin through a single read-only property.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Common
{
	public interface ISkinnable
	{
		ISkin Skin { get; }
	}
}
