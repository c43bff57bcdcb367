using System;

namespace DRARITEC.PatrolQuest.Assets.Scripts.AnimationUtility
{
	/// <summary>
	/// Runs a handler when the named clip reaches the given time.
	/// </summary>
	public interface IAnimationEventsListener
	{
		void AddAnimationEvent(string animationName, float time, Action eventHandler);
	}
}
