/*
 * Reports analytics events to AppMetrica. Initialize activates the Android metrica GameObject and
 * at once sends a REGISTRATION event carrying the device ID under USER. Both SendEvent overloads
 * forward to AppMetrica.Instance only when it exists, so events sent before it is available are
 * dropped.
 */
using System.Collections.Generic;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Statistics
{
	public class AppMetricaStatisticWrapper : AbstractStatisticsService
	{
		[SerializeField]
		private GameObject _IosMetricaManager;

		[SerializeField]
		private GameObject _AndroidMetricaManager;

		public override void Initialize()
		{
			Debug.Log("Initialize statistic Manager");

			_AndroidMetricaManager.gameObject.SetActive(true);
			Debug.LogError("InitAppMetricaAndroid");
			Registration();
		}
		
		private void Registration(){
			var eventParameters = new Dictionary<string, object>();
			eventParameters["USER"] = StatisticManager.DeviceId;
			SendEvent("REGISTRATION", eventParameters);
		}

		public override void SendEvent(string eventName)
		{
			base.SendEvent(eventName);

			if (AppMetrica.Instance != null)
			{
				AppMetrica.Instance.ReportEvent(eventName);
			}
		}

		public override void SendEvent(string eventName, Dictionary<string, object> param)
		{
			var event_param_log_string = "AppMetricaStatisticWrapper Send=" + eventName + " Values:";
			// Builds a log line with one [[key:value]] part per pair; ToString is called on each
			// value, so a null value throws before anything is reported.
			foreach (string key in param.Keys)
			{
				event_param_log_string += "[[" + key.ToString() + ":" + param[key].ToString() + "]]";
			}

			Debug.Log(event_param_log_string);

			base.SendEvent(eventName, param);

			if (AppMetrica.Instance != null)
			{
				AppMetrica.Instance.ReportEvent(eventName, param);
			}
		}
	}
}
