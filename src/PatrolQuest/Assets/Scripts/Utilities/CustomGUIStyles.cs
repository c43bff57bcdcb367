/*
 * Exposes four GUIStyle values through static read-only properties, each returning its private
 * static field unchanged. The properties have no setters, so the fields can only be assigned
 * inside this class. A nested private class holds one more style in the same way.
 */
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Utilities
{
	public static class CustomGUIStyles
	{
		private static GUIStyle _popup;
		private static GUIStyle _label;
		private static GUIStyle _midAllignedBoldTextFieldStyle;
		private static GUIStyle _midAllignedTextFieldStyle;

		public static GUIStyle Popup
		{
			get
			{
				return _popup;
			}
		}

		public static GUIStyle Label
		{
			get
			{
				return _label;
			}
		}

		public static GUIStyle MidAllignedBoldTextField
		{
			get { return _midAllignedBoldTextFieldStyle; }
		}
		public static GUIStyle MidAllignedTextField
		{
			get { return _midAllignedTextFieldStyle; }
		}

		private class Dummy
		{
			private static GUIStyle _dummyStyle;
			public static GUIStyle DummyStyle
			{
				get
				{
					return _dummyStyle;
				}
			}
		}
	}
}
