/*
 * Base fire-minigame informer whose finish animation does nothing; the Karabas informer overrides
 * it.
 */
using UniRx;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.FireControl
{
    public class FireControlMinigameInformer : AbstractMinigameInformer
    {
        public override void PlayFinishAnimation()
        {
        }
    }
}
