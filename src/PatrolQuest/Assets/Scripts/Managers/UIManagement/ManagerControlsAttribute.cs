/*
 * Marks a window property that UIManager fills with a control made by that type's factory, placed
 * first or last among siblings.
 */
using System;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement
{
	public class ManagerControlsAttribute : Attribute
	{
		public ManagerControlsAttribute(ManagerControlsPosition controlsPosition)
		{
			ControlsPosition = controlsPosition;
		}

		public ManagerControlsPosition ControlsPosition { get; private set; }
	}
}
