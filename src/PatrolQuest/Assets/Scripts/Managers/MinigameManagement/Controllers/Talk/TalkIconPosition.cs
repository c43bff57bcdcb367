/*
 * Empty marker. TalkCharacterBuble looks it up among its children and parents new icons under it.
 */
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Talk
{
    public class TalkIconPosition : MonoBehaviour
    {
    }
}
