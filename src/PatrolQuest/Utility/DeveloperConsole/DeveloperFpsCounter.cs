/*
 * Lazily created frame-rate meter that persists across scenes. Update counts frames and turns them
 * into Fps every half second and into AverageFps over five-second windows; OnGUI draws the current
 * value in the top-right corner while Visible is set.
 */
using UnityEngine;

namespace DRARITEC.PatrolQuest.Utility.DeveloperConsole
{
    public class DeveloperFpsCounter : MonoBehaviour
    {
        static DeveloperFpsCounter instance;

        float m_updateInterval = 0.5f;
        float m_lastInterval;
        int m_frames;
        float m_fps;

        float fps;

        float averageFps;
        float averageUpdateInterval = 5.0f;
        int averageFrames;
        float averageLastInterval;

        public static DeveloperFpsCounter Instance
        {
            get
            {
                // The first access builds a GameObject carrying this component and marks it
                // DontDestroyOnLoad, so the counter survives scene changes.
                if (instance == null)
                {
                    GameObject gameObject = new GameObject(typeof(DeveloperFpsCounter).Name);
                    instance = gameObject.AddComponent<DeveloperFpsCounter>();
                    GameObject.DontDestroyOnLoad(gameObject);
                }
                return instance;
            }
        }

        public int Fps
        {
            get { return (int)fps; }
        }

        public int AverageFps
        {
            get { return (int)averageFps; }
        }

        public bool Visible
        {
            get;
            set;
        }

        void Start()
        {
            m_lastInterval = Time.realtimeSinceStartup;
            m_frames = 0;
        }

        void Update()
        {
            ++m_frames;

            float timeNow = Time.realtimeSinceStartup;
            if (timeNow > m_lastInterval + m_updateInterval)
            {
                // For example, 31 frames in 0.52 s gives 59.6, which Fps reports as 59 because it
                // truncates to an int.
                m_fps = m_frames / (timeNow - m_lastInterval);
                m_frames = 0;
                m_lastInterval = timeNow;
                fps = m_fps;
            }

            ++averageFrames;
            // averageLastInterval starts at 0 and Start does not set it, so the first window is
            // measured from application start.
            if (timeNow > averageLastInterval + averageUpdateInterval)
            {
                averageFps = averageFrames / (timeNow - averageLastInterval);
                averageFrames = 0;
                averageLastInterval = timeNow;
            }
        }

        private void OnGUI()
        {
            if (Visible)
            {
                string fpsString = Fps.ToString();
                // Draws a square whose side is a tenth of the screen height in the top-right
                // corner, so a 1080-pixel-tall screen gives 108 pixels; its click is ignored.
                GUI.Button(new Rect(Screen.width - Screen.height / 10, 0, Screen.height / 10, Screen.height / 10), fpsString);
            }
        }
    }
}
