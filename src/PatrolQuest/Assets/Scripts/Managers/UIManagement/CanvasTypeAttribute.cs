/*
 * Class attribute holding a canvas type, whether controls are attached, and a priority; all three
 * are set only by the constructor, defaulting to no controls and priority 0.
 */
using System;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement
{
	[AttributeUsage(AttributeTargets.Class)]
	public class CanvasTypeAttribute : Attribute
	{
		public CanvasTypeAttribute(Type canvasType, bool attachControls = false, int priority = 0)
		{
			CanvasType = canvasType;
			AttachControls = attachControls;
			Priority = priority;
		}

		public Type CanvasType { get; private set; }
		public bool AttachControls { get; private set; }
		public int Priority { get; private set; }
	}
}
