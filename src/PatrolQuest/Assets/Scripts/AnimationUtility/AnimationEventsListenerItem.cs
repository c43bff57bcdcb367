/*
 * Inspector entry: the clip, the time in seconds within it, and the UnityEvent to invoke.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace DRARITEC.PatrolQuest.Assets.Scripts.AnimationUtility
{
	[Serializable]
	public class AnimationEventsListenerItem
	{
		public AnimationClip Clip;
		public float Time;
		public UnityEvent Event;
	}
}
