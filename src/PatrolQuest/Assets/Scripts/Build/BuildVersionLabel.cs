/*
 * Shows the build version from the Version text resource through the localization setter, or
 * "Unidentified" when that resource is missing.
 */
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Build
{
	[RequireComponent(typeof(UITextLocalizationSetter))]
	public class BuildVersionLabel : MonoBehaviour
	{
		private void Start()
		{
			var versionString = "Unidentified";

			var versionFile = Resources.Load<TextAsset>("Version");
			if (versionFile)
			{
				var lines = versionFile.text.Split(':');
				// Text "A: B" gives "B", and anything after a second colon is dropped.
				versionString = lines[1].Trim();
			}

			GetComponent<UITextLocalizationSetter>().SetLocalizedText(versionString);
		}
	}
}
