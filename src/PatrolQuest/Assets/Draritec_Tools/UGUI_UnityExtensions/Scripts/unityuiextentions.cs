/*
 * Adds a SetAlpha extension to UI Graphics that replaces only the colour's alpha and keeps its
 * RGB.
 */
using UnityEngine.UI;

namespace DRARITEC.PatrolQuest.Assets.Draritec_Tools.UGUI_UnityExtensions.Scripts
{
    public static class UnityUIExtentions
    {
        public static void SetAlpha(this Graphic graphicObject, float alpha)
        {
            // Color is a struct, so a copy is edited and assigned back as a whole.
            var color = graphicObject.color;
            
            color.a = alpha;
            graphicObject.color = color;
        }
    }
}
