/*
 * Analytics backend that only writes to the Unity console: Initialize logs once, and both
 * SendEvent overloads log the event name and ignore any parameters.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Statistics
{
    public class LoggerWrapperStatistic : AbstractStatisticsService
    {
        public override void Initialize()
        {
            base.Initialize();
            Debug.Log("Initialize");
        }

        public override void SendEvent(string eventName)
        {
            base.SendEvent(eventName);
            Debug.Log($"SendEvent {eventName}");
        }

        public override void SendEvent(string eventName, Dictionary<string, object> param)
        {
            base.SendEvent(eventName, param);
            Debug.Log($"SendEvent {eventName}");
        }
    }
}
