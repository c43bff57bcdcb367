/*
 * Holds an IconLogicType chosen in the Inspector and exposes it read-only through the LogicType
 * property.
 */
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Talk
{
    public class TalkIcon : MonoBehaviour
    {
        [SerializeField] private IconLogicType logicType;

        public IconLogicType LogicType
        {
            get { return logicType; }
        }
    }
}
