
/*
 * Thin wrapper over GoogleAnalyticsV3. On custom initialization it logs and reports the "MainMenu
 * Scene" screen. Each Send method forwards to LogEvent, LogScreen or LogTiming. Event overloads
 * without a category pass null, and those without a value pass 0.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.AnalyticsManagement
{
    public class GAManager : GoogleAnalyticsV3
    {
        #region Overrides of GoogleAnalyticsV3

        protected override void PerformCustomInitialization()
        {
			UnityEngine.Debug.Log("Start GAManager");
            SendScreen("MainMenu Scene");
        }

        #endregion

        public void SendStartEvent()
        {
        }

        public void SendEvent(string eventId, string label)
        {
            LogEvent(null,eventId, label, 0);
        }

        public void SendEvent(string category, string eventId, string label)
        {
            LogEvent(category, eventId, label, 0);
        }

        public void SendEvent(string category, string eventId, string label, long value)
        {
            LogEvent(category, eventId, label, value);
        }

        public void SendScreen(string title)
        {
            LogScreen(title);
        }

        public void SendTiming(string category, string eventId, string label, long timeMs)
        {
            // LogTiming takes the time as its second argument, so the parameters are reordered
            // here.
            LogTiming(category, timeMs, eventId, label);
        }
    }
}
