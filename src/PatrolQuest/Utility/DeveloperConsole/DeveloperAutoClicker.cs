/*
 * A debug helper that lives on one lazily created GameObject, reached through Instance and kept
 * across scene loads. Pressing M, or its own on-screen button, toggles an active flag. While the
 * flag is set, Update calls GameManager.Move every frame. Once the helper is visible, OnGUI draws
 * three square buttons along the top edge: the move toggle, a Victory button that finishes the
 * current minigame, and a switch between normal and double time scale.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.GameManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Utility.DeveloperConsole
{
    public class DeveloperAutoClicker : MonoBehaviour
    {
        private static DeveloperAutoClicker instance;
        private MinigameManager minigameManager;
        private GameManager gameManager;
        private string buttonText;
        private bool _isActive;

        /// <summary>
        /// The first access creates the GameObject, adds this component, caches the manager
        /// lookups, and marks the object to survive scene loads; later accesses return the cached
        /// component.
        /// </summary>
        public static DeveloperAutoClicker Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject(typeof(DeveloperAutoClicker).Name);
                    instance = go.AddComponent<DeveloperAutoClicker>();
                    instance.InitGameManager();
                    DontDestroyOnLoad(go);
                }

                return instance;
            }
        }

        public void SetActive(bool isActive = true)
        {
            _isActive = isActive;
        }

        private void InitGameManager()
        {
            minigameManager = FindObjectOfType<MinigameManager>();
            gameManager = FindObjectOfType<GameManager>();
        }

        public bool Visible { get; set; }

        void Update()
        {
            // M sets Visible but never clears it, so the buttons stay on screen once shown; only
            // the active flag flips on each press.
            if (Input.GetKeyDown(KeyCode.M))
            {
                Visible = true;
                _isActive = !_isActive;
            }

            if (_isActive)
            {
                // While active, a missing GameManager is searched for again every frame. If none
                // is found, the clicker switches itself off instead of calling Move on null.
                if (gameManager == null)
                {
                    InitGameManager();
                }

                if (gameManager == null)
                {
                    _isActive = false;
                    return;
                }

                gameManager.Move();
            }
        }

        void OnGUI()
        {
            if (!Visible)
            {
                return;
            }

            buttonText = _isActive ? "Move off" : "Move on";

            // Each button is a square with side Screen.height/10, placed 2, 3 and 4 widths left of
            // the right edge. Example at 1920x1080: the side is 108 and the buttons start at x
            // 1704, 1596 and 1488, which leaves the rightmost 108 pixels free.
            if (GUI.Button(new Rect(Screen.width - 2 * Screen.height / 10, 0, Screen.height / 10, Screen.height / 10), buttonText))
            {
                _isActive = !_isActive;
            }

            if (GUI.Button(new Rect(Screen.width - 3 * Screen.height / 10, 0, Screen.height / 10, Screen.height / 10), "Victory"))
            {
                // The minigame manager is looked up at the moment of the press, not taken from the
                // cached field. Nothing happens when there is no manager or no current controller.
                MinigameManager minigameManager = FindObjectOfType<MinigameManager>();
                if (minigameManager != null && minigameManager.CurrentMinigameController != null)
                {
                    minigameManager.CurrentMinigameController.FinishMinigame();
                }
            }

            // Only an exact scale of 1 shows ">". Any other scale shows ">>", and a press then
            // resets the scale to 1.
            string label = Time.timeScale == 1 ? ">" : ">>";
            if (GUI.Button(new Rect(Screen.width - 4 * Screen.height / 10, 0, Screen.height / 10, Screen.height / 10), label))
            {
                Time.timeScale = Time.timeScale == 1 ? 2 : 1;
            }
        }
    }
}
