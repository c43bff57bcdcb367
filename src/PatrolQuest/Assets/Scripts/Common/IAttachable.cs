/*
 * Exposes the IAttacher that puts the implementing object under a parent transform.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Common
{
    public interface IAttachable
    {
        IAttacher Attacher { get; }
    }
}
