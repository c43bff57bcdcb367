/*
 * A Unity property attribute that builds a new GUIStyle from the given text alignment and font
 * style when it is constructed.
 */
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Utilities
{
	public class CustomTextFieldAttribute : PropertyAttribute
	{
		public CustomTextFieldAttribute(TextAnchor textAlignment, FontStyle fontStyle)
		{
			Style = new GUIStyle();
			Style.alignment = textAlignment;
			Style.fontStyle = fontStyle;
		}

		public GUIStyle Style { get; private set; }
	}
}
