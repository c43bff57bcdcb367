/*
 * Base for analytics backends: a MonoBehaviour with empty virtual Initialize and SendEvent
 * overloads, so each subclass overrides only what it reports.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Statistics
{
	public abstract class AbstractStatisticsService : MonoBehaviour
	{
		public virtual void Initialize()
		{
		}

		public virtual void SendEvent(string eventName)
		{
		}

		public virtual void SendEvent(string eventName, Dictionary<string, object> param)
		{
		}
	}
}
