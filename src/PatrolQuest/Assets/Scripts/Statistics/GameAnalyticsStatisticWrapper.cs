/*
 * Sends events to GameAnalytics as design events and folds any parameters into the event ID.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Statistics
{
	public class GameAnalyticsStatisticWrapper : AbstractStatisticsService
	{
		public override void Initialize()
		{
			base.Initialize();
		}

		public override void SendEvent(string eventName)
		{
			base.SendEvent(eventName);
			Debug.Log("GA send event " + eventName);

			GameAnalyticsSDK.GameAnalytics.NewDesignEvent(eventName);
		}

		public override void SendEvent(string eventName, Dictionary<string, object> param)
		{
			base.SendEvent(eventName, param);
			Debug.Log("GA send event " + eventName);

			var value = eventName + ":";
			// Values are joined in key order with no separators, and the keys are dropped: event
			// LEVEL with {a:1, b:2} becomes "LEVEL:12", sent with value 1.
			foreach (var key in param.Keys)
			{
				value += param[key].ToString();
			}

			GameAnalyticsSDK.GameAnalytics.NewDesignEvent(value, 1f);
		}
	}
}
