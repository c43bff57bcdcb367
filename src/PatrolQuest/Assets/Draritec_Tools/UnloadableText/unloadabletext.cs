/*
 * A Text component subclass that adds no members of its own.
 */
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Draritec_Tools.UnloadableText
{    
    public class UnloadableText : Text
    {
    }
}
