/*
 * Fills a UI text with the localized string for LocalizationKey when the component is enabled. In
 * the editor it also refreshes once after each deserialization, so inspector edits to the key show
 * up without entering play mode. The parameter variants use the localized string as a format
 * pattern, with the argument inserted at {0}.
 */
using DRARITEC.PatrolQuest.Assets.Draritec_Tools.UnloadableText;
using DRARITEC.PatrolQuest.Assets.Scripts.Common;
using UnityEngine;
using UnityUi.Localization;

namespace DRARITEC.PatrolQuest.Assets.Scripts
{
	[RequireComponent(typeof(UnityEngine.UI.Text))]
	[ExecuteInEditMode]
	public class UITextLocalizationSetter : MonoBehaviour, ISerializationCallbackReceiver
	{
		public string LocalizationKey;

		private UnloadableText _text;

		private bool _canUpdate = true;

		private UnloadableText Text
		{
			get
			{
				return this.Get(ref _text);
			}
		}

		private void OnEnable()
		{
			SetLocalizedText();
		}

		private void Update()
		{
			if (Application.isPlaying)
			{
				return;
			}

			if (_canUpdate)
			{
				SetLocalizedText();
				// Cleared after one refresh, and OnAfterDeserialize sets it again.
				_canUpdate = false;
			}
		}

		public void SetLocallizedTextWithParams(string key, string param)
		{
			LocalizationKey = key;
			Text.text = param;
			SetLocalizedText(param);
		}

		public void SetLocalizedText(string text)
		{
			Text.text = string.Format(Localization.Get(LocalizationKey), text);
		}

		private void SetLocalizedText()
		{
			Text.text = Localization.Get(LocalizationKey);
		}

		#region ISerializationCallbackReceiver

		public void OnBeforeSerialize()
		{
		}

		public void OnAfterDeserialize()
		{
			_canUpdate = true;
		}

		#endregion
	}
}
