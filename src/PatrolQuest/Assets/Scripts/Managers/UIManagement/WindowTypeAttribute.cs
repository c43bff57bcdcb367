/*
 * Lists the scenes in which a window's prefab is loaded; UIManager loads or unloads the prefab
 * when any listed scene matches.
 */
using System;
using SceneTypes = DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement.SceneTypes;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement
{
	public class WindowTypeAttribute : Attribute
	{
		public WindowTypeAttribute(params SceneTypes[] windowType)
		{
			WindowType = windowType;
		}

		public SceneTypes[] WindowType { get; private set; }
	}
}
