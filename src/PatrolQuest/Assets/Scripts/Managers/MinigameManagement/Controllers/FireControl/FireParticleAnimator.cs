/*
 * Empty MonoBehaviour; attaching it adds no behaviour of its own.
 */
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.FireControl
{
    public class FireParticleAnimator : MonoBehaviour
    {
    }
}
