/*
 * A debug overlay that stays hidden until the player taps the four screen edges in a set order. It
 * then shows a grid of page buttons and, below them, the chosen page inside a scroll view. Pages
 * are found by reflection: they are static methods marked with DeveloperConsolePageAttribute that
 * take this console, and they draw through its helpers (DrawButtons, DrawButton, DrawLabel) and
 * call its actions such as test-task setup, BuyAll and ToEnd. The [Dependency] services must be
 * injected, and Awake must have run to create TestTask and set buttonSize, before those actions
 * are used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.GameManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.LocationManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.CharacterSelection;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Map;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using DRARITEC.PatrolQuest.Assets.Scripts.Rewards;
using DRARITEC.PatrolQuest.Log;
using UniRx;
using UnityDI;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Utility.DeveloperConsole
{
    public class DeveloperConsole : MonoBehaviour
    {
        /// <summary>
        /// These properties are filled by the UnityDI container. Most have private getters, so
        /// outside code can assign them but cannot read them back.
        /// </summary>
        [Dependency]
        public SaveLogs SaveLogs { get; set; }

        [Dependency]
        public TasksManager TasksManager { private get; set; }

        [Dependency]
        public Assets.Scripts.Configs.IAPConfig IAPConfig { private get; set; }

        [Dependency]
        public PersistentData SaveData { private get; set; }

        [Dependency]
        public UIManager UIManager { private get; set; }

        [Dependency]
        public SceneManager SceneManager { private get; set; }

        /// <summary>
        /// TestTask is created in Awake by InitTestTask, so StartTest, SetTestTask and
        /// StartMinigameEditor need Awake to have run first.
        /// </summary>
        public TaskTemplate TestTask { get; private set; }

        public MinigameTypes CurrentMinigame { get; set; }

        public TaskSettingsContainer[] Tasks
        {
            get
            {
                return TasksManager.Tasks;
            }
        }

        public TaskTemplate SelectedTask
        {
            get
            {
                return TasksManager.SelectedTask;
            }
        }

        /// <summary>
        /// Only the first character of the test task is used. Until SetTestTask is called, that
        /// slot holds the enum's default value.
        /// </summary>
        public void StartTest()
        {
            TasksManager.StartTestTask(TestTask.Characters[0], TestTask.Track, TestTask.IsMagicTask);
        }

        /// <summary>
        /// Outside the main menu the request is ignored without any message.
        /// </summary>
        public void SetSelectedTask(TaskTemplate currentTask)
        {
            if (SceneManager.CurrentSceneType == SceneTypes.MainMenu)
            {
                OpenSelectedTask(currentTask);
            }
        }

        /// <summary>
        /// The task is selected first, any open character selection window is closed, and the
        /// window is then reopened from the map with the track's enum name as a string.
        /// </summary>
        private void OpenSelectedTask(TaskTemplate currentTask)
        {
            TasksManager.SelectTask(currentTask);

            UIManager.CloseWindow<CharacterSelectionWindow>();
            MapWindow mapWindow = UIManager.GetWindow<MapWindow>();
            mapWindow.OpenCharacterSelectionWindow(currentTask.Track.ToString());
        }

        /// <summary>
        /// Both sizes have a floor. Example: on an 800x400 screen, 800/8 = 100 becomes a width of
        /// 120, and 400/16 = 25 becomes a height of 30.
        /// </summary>
        private int ButtonWidth
        {
            get { return Mathf.Max(Screen.width / 8, 120); }
        }

        private int ButtonHeight
        {
            get { return Mathf.Max(Screen.height / 16, 30); }
        }

        public bool IsEditorMode { get; set; }

        /// <summary>
        /// The character-to-minigame pair is recorded before the test task starts. The magic flag
        /// comes from whether CharacterTypeTools counts the character as a fairy type, and only the
        /// track is taken from TestTask.
        /// </summary>
        public void StartMinigameEditor(MinigameTypes minigameType, CharacterTypes characterType)
        {
            IsEditorMode = true;
            CharactersToMinigames.SetRelationPair(characterType, minigameType);
            bool isMagicTask = CharacterTypeTools.IsFairyTypeCharacter(characterType);
            TasksManager.StartTestTask(characterType, TestTask.Track, isMagicTask);
        }

        private void InitTestTask()
        {
			// Defaults: a single character slot, the Hospital track, and not a magic task.
			TestTask = new TaskTemplate();
			TestTask.Characters = new CharacterTypes[1];
            TestTask.Track = LocationTypes.Hospital;
            TestTask.IsMagicTask = false;
        }

        public void SetTestTask(CharacterTypes girlType, LocationTypes track, bool isMagicTask)
        {
			TestTask.Characters = new[] { girlType };
            TestTask.Track = track;
            TestTask.IsMagicTask = isMagicTask;
        }

        public List<MinigameTypes> GetMinigamesByCharacterType(CharacterTypes charType)
        {
            return CharactersToMinigames.GetMinigameTypes(charType);
        }

        public bool Visible
        {
            get
            {
                return visible;
            }

            set
            {
                // The new value is applied only when the one-tick UniRx timer fires, so reading
                // Visible right after setting it still returns the old value. Hiding also resets
                // pageIndex to -1, so the console reopens with no page chosen.
                Observable.Timer(TimeSpan.FromTicks(1)).Subscribe(_ =>
                {
                    visible = value;
                    if (!visible)
                    {
                        pageIndex = -1;
                    }
                });
            }
        }

        /// <summary>
        /// The tap gesture must follow this order, and sideIndex counts how many sides of it have
        /// been matched so far.
        /// </summary>
        private DeveloperConsoleUtility.Side[] sides = new[] { DeveloperConsoleUtility.Side.Up, DeveloperConsoleUtility.Side.Down, DeveloperConsoleUtility.Side.Left, DeveloperConsoleUtility.Side.Right };
        private int sideIndex = 0;
        private int buttonSize;


        /// <summary>
        /// These are divisors of buttonSize. Example at a screen height of 1080: buttonSize is 135,
        /// so fonts are at least 19, scrollbars are at least 45 wide, and buttons are spaced 27
        /// apart.
        /// </summary>
        int textScale = 7;
        int scrollScale = 3;
        int spaceScale = 5;

        public int ButtonSize
        {
            get
            {
                return buttonSize;
            }
        }

        public int ButtonSpace
        {
            get
            {
                return buttonSize / spaceScale;
            }
        }

        private GUIStyle labelStyle;

        /// <summary>
        /// The styles are copied from GUI.skin on first access, which happens inside OnGUI where
        /// the skin can be used. They are then cached, so their font size reflects buttonSize as it
        /// was at that moment.
        /// </summary>
        public GUIStyle LabelStyle
        {
            get
            {
                if (labelStyle == null)
                {
                    labelStyle = new GUIStyle(GUI.skin.label);
                    labelStyle.fontSize = Mathf.Max(labelStyle.fontSize, ButtonSize / textScale);
                    labelStyle.normal.textColor = Color.white;
                }

                return labelStyle;
            }
        }

        private GUIStyle labelShadowStyle;

        public GUIStyle LabelShadowStyle
        {
            get
            {
                if (labelShadowStyle == null)
                {
                    labelShadowStyle = new GUIStyle(GUI.skin.label);
                    labelShadowStyle.fontSize = Mathf.Max(labelShadowStyle.fontSize, ButtonSize / textScale);
                    labelShadowStyle.normal.textColor = Color.black;
                }
                return labelShadowStyle;
            }
        }

        private GUIStyle buttonStyle;

        public GUIStyle ButtonStyle
        {
            get
            {
                if (buttonStyle == null)
                {
                    buttonStyle = new GUIStyle(GUI.skin.button);
                    buttonStyle.fontSize = Mathf.Max(buttonStyle.fontSize, ButtonSize / textScale);
                    buttonStyle.wordWrap = true;
                }
                return buttonStyle;
            }
        }

        private GUIStyle scrollViewStyle;

        /// <summary>
        /// This returns the skin's own scrollView style, not a copy. The scrollbar widths and
        /// heights are also written into the shared GUI.skin, so every IMGUI scroll view using that
        /// skin changes, and Mathf.Max ensures they never shrink below the skin's current sizes.
        /// </summary>
        public GUIStyle ScrollViewStyle
        {
            get
            {
                if (scrollViewStyle == null)
                {
                    scrollViewStyle = GUI.skin.scrollView;

                    float verticalWide = Mathf.Max(GUI.skin.verticalScrollbarThumb.fixedWidth,ButtonSize/ scrollScale);
                    GUI.skin.verticalScrollbarThumb.fixedWidth = verticalWide;
                    GUI.skin.verticalScrollbar.fixedWidth = verticalWide;

                    float horizontalHeight = Mathf.Max(GUI.skin.horizontalScrollbarThumb.fixedHeight, ButtonSize / scrollScale);
                    GUI.skin.horizontalScrollbarThumb.fixedHeight = horizontalHeight;
                    GUI.skin.horizontalScrollbar.fixedHeight = horizontalHeight;
                }

                return scrollViewStyle;
            }
        }

        /// <summary>
        /// The layout reserves space once for the black copy of the text. The white copy is then
        /// drawn over the same rectangle shifted one pixel up and left, which produces a drop
        /// shadow.
        /// </summary>
        public void DrawLabel(string text)
        {
            GUILayout.Label(text, LabelShadowStyle);

            Rect position = GUILayoutUtility.GetLastRect();
            position.x--;
            position.y--;

            GUI.Label(position, text, LabelStyle);
        }

        /// <summary>
        /// A nonzero currentHeight divides the minimum height. Example: with ButtonSize 135 and
        /// currentHeight 2, the minimum height is 67.5, while 0 keeps the full 135.
        /// </summary>
        public bool DrawButton(string text, float currentHeight = 0)
        {
            float height = ButtonSize;
            if (currentHeight != 0)
            {
                height /= currentHeight;
            }
            return GUILayout.Button(text, ButtonStyle, GUILayout.MinWidth(ButtonSize), GUILayout.MinHeight(height));
        }

        private void Awake()
        {
            InitTestTask();
            Debug.Log("Developer console initialize");
            // Reading Instance here creates the auto clicker object as a side effect, if it does
            // not exist yet.
            Debug.Log(DeveloperAutoClicker.Instance.Visible);

            DontDestroyOnLoad(this);

            // Button size is fixed at one eighth of the screen height when Awake runs, and is not
            // recomputed afterwards.
            buttonSize = Screen.height / 8;
        }

        private Page[] pages;
        private int pageIndex = -1;

        /// <summary>
        /// The console opens after taps at the four screen sides in the order of sides; any other
        /// tap starts the gesture over.
        /// </summary>
        private void Update()
        {
            if (!Input.GetMouseButtonDown(0))
            {
                return;
            }
            DeveloperConsoleUtility.Side side = DeveloperConsoleUtility.GetSide(Input.mousePosition);
            // A matching tap advances the gesture. Any other tap restarts it: at 1 if it hit the
            // first side, otherwise at 0. Example: Up, Down, Up gives 1, 2, then 1, so continuing
            // Down, Left, Right reaches 4 and opens the console.
            sideIndex = side == sides[sideIndex] ? sideIndex + 1 : side == sides[0] ? 1 : 0;
            if (sideIndex == sides.Length)
            {
                sideIndex = 0;
                Visible = true;
            }
        }

        /// <summary>
        /// Draws a button per page, then the chosen page in a scroll view.
        /// </summary>
        private void OnGUI()
        {
            if (!visible)
            {
                return;
            }
            Page[] consolePages = GetPages();
            // Each button's index matches its position in consolePages, so the action stores the
            // index of the page to draw.
            DrawButtons(consolePages.Select(page => new ButtonInfo { Name = page.Name, Action = index => pageIndex = index }).ToArray(), false);
            if (pageIndex >= 0)
            {
                // One scroll position is shared by all pages and kept between frames.
                scrollPosition = GUILayout.BeginScrollView(scrollPosition, ScrollViewStyle);
                consolePages[pageIndex].Drawer();
                GUILayout.EndScrollView();
            }
        }

        private Page[] GetPages()
        {
            if (pages == null)
            {
                // The scan over the console's own assembly runs once, on the first visible frame.
                // It looks for public and non-public static methods carrying the attribute.
                Type[] types = typeof(DeveloperConsole).Assembly.GetTypes();
                var ps = new List<Page>();
                foreach (var type in types)
                {
                    IEnumerable<MethodInfo> methodInfos = type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy)
                        .Where(o => o.IsDefined(typeof(DeveloperConsolePageAttribute), false));
                    foreach (MethodInfo method in methodInfos)
                    {
                        var parameterInfos = method.GetParameters();
                        // Drawer invokes each page method with this console as its only argument,
                        // so any other signature is skipped with a warning.
                        if (parameterInfos.Length != 1 || parameterInfos[0].ParameterType != typeof(DeveloperConsole))
                        {
                            Debug.LogWarning("Console developer page error, method " + method.Name + " has wrong parameters");
                            continue;
                        }

                        // Indexing [0] is safe here because the Where filter above kept only
                        // methods that have the attribute.
                        var attribute = ((DeveloperConsolePageAttribute[])method.GetCustomAttributes(typeof(DeveloperConsolePageAttribute), false))[0];
                        // Debug-only pages (the cheats) are left out of a release build.
                        if (attribute.DebugOnly && !Debug.isDebugBuild)
                        {
                            continue;
                        }

                        Page page = new Page()
                        {
                            Name = string.IsNullOrEmpty(attribute.Name) ? method.Name : attribute.Name,
                            Drawer = () =>
                            {
                                // An exception thrown by a page is logged instead of propagating,
                                // so the remaining drawing of that OnGUI call still runs.
                                try
                                {
                                    method.Invoke(null, new[] { this });
                                }
                                catch (Exception e)
                                {
                                    Debug.LogException(e);
                                }
                            }
                        };
                        ps.Add(page);
                    }
                }
                // "Space" pages sort first, then "Exit", then all other pages by name. Example:
                // Logs, Exit, Cheat, Space become Space, Exit, Cheat, Logs.
                ps.Sort((a, b) =>
                  {
                      if (a.Name == "Space")
                      {
                          if (b.Name == "Space")
                          {
                              return 0;
                          }
                          return -1;
                      }
                      if (b.Name == "Space")
                      {
                          return 1;
                      }
                      if (a.Name == "Exit")
                      {
                          if (b.Name == "Exit")
                          {
                              return 0;
                          }
                          return -1;
                      }
                      if (b.Name == "Exit")
                      {
                          return 1;
                      }
                      return a.Name.CompareTo(b.Name);
                  });
                pages = ps.ToArray();
            }
            return pages;
        }

        /// <summary>
        /// Lays buttons out in rows of fixed ButtonSize squares and calls each button's Action with
        /// its array index. A row ends when one more button, its spacing and, with useScroll, the
        /// vertical scrollbar width would reach the screen width. Example at 1920x1080: each step
        /// is 162, and 162*11 + 162 &gt;= 1920, so 11 buttons fit per row. An empty array draws an
        /// empty group.
        /// </summary>
        public void DrawButtons(ButtonInfo[] buttons, bool useScroll)
        {
            GUILayout.BeginVertical();
            int index = 0;
            int buttonLen = 0;
            while (index < buttons.Length)
            {
                GUILayout.BeginHorizontal();
                for (int i = index; i < buttons.Length; i++)
                {
                    // index advances for every button drawn, so the outer loop resumes after the
                    // last button of the row that just ended.
                    index++;
                    if (GUILayout.Button(buttons[i].Name, ButtonStyle, GUILayout.Width(ButtonSize), GUILayout.Height(ButtonSize)))
                    {
                        buttons[i].Action.Invoke(i);
                    }
                    GUILayout.Space(ButtonSpace);

                    buttonLen += ButtonSize + ButtonSpace;

                    if (buttonLen + ButtonSize + ButtonSpace + (useScroll ? (int)GUI.skin.verticalScrollbar.fixedWidth : 0) >= Screen.width)
                    {
                        buttonLen = 0;
                        break;
                    }
                }
                GUILayout.EndHorizontal();
            }
            GUILayout.EndVertical();
        }

        /// <summary>
        /// Name is the page's button label, and Drawer runs the page method against this console.
        /// </summary>
        public class Page
        {
            public string Name;
            public Action Drawer;
        }

        /// <summary>
        /// Action receives the button's position in the array passed to DrawButtons.
        /// </summary>
        public struct ButtonInfo
        {
            public string Name;
            public Action<int> Action;
        }

        private Vector2 scrollPosition;
        private bool visible = false;

        /// <summary>
        /// The upload runs as a coroutine on this component, whose object is kept across scene
        /// loads.
        /// </summary>
        public void SendLogs(string selectedlog, bool isCurrent = false)
        {
            StartCoroutine(SaveLogs.UploadToServer(selectedlog, isCurrent));
        }

        /// <summary>
        /// Builds the rewards for one fixed product identifier from IAPConfig and awards each of
        /// them to the persistent save data.
        /// </summary>
        public void BuyAll()
        {
            var factory = new PurchaseRewardFactory(IAPConfig);
            var rewards = factory.GetReward("com.fenbemex.patrolquest.all_4");
            rewards.ForEach(x => x.Award(SaveData));
        }

        /// <summary>
        /// Works only while a MapWindow exists; otherwise it logs an error and returns. It marks
        /// all levels complete, selects the available task with LevelID 44, and reopens character
        /// selection for that task's track.
        /// </summary>
        public void ToEnd(bool simpleMission)
        {
            MapWindow window = UIManager.GetWindow<MapWindow>();
            if (window == null)
            {
                Debug.LogError("Available only in main menu");
                return;
            }
            
            TasksManager.DebugCompleteAllLevels();

            // First throws InvalidOperationException if no available task has LevelID 44. The
            // matching entry is converted once during the search and once more to build the task
            // that gets selected.
            var group = TasksManager.AvailableTasks.Where(x => x.ConvertToTaskTemplate().LevelID == 44).First();
            var temp = group.ConvertToTaskTemplate();
            if (simpleMission)
            {
                // The simple variant replaces the stage counts with a three-element array of
                // zeros.
                temp.StageCount = new int[3];
            }
            TasksManager.SelectTask(temp);

            UIManager.CloseWindow<CharacterSelectionWindow>();
            window.OpenCharacterSelectionWindow(TasksManager.SelectedTask.Track.ToString());
        }
    }

    /// <summary>
    /// A console page found by the reflection scan in GetPages. The static button arrays are built
    /// once and reused on every frame the page is drawn.
    /// </summary>
    public static class DeveloperConsoleCheat
    {
        static DeveloperConsole.ButtonInfo[] buttons = new[]
        {
            new DeveloperConsole.ButtonInfo()
            {
                Name="New Cheats",
                Action = (int index) =>
                {
                    Debug.Log("Add cheats");
                }
            }
        };


        /// <summary>
        /// Deletes every PlayerPrefs key and writes the now-empty store to disk immediately.
        /// </summary>
        static DeveloperConsole.ButtonInfo[] buttons3 = new[]
        {
            new DeveloperConsole.ButtonInfo()
            {
                Name="Clear Player Prefs",
                Action = (int index) =>
                {
                    PlayerPrefs.DeleteAll();
                    PlayerPrefs.Save();
                }
            }
        };

        [DeveloperConsolePage(DebugOnly = true)]
        static void Cheat(DeveloperConsole console)
        {
            console.DrawButtons(buttons, true);

            var playerStats = new List<DeveloperConsole.ButtonInfo>();

            console.DrawButtons(playerStats.ToArray(), true);
            console.DrawButtons(buttons3, true);
            if (console.DrawButton("Buy ALL"))
            {
                console.BuyAll();
            }

            // The two last-mission buttons share one horizontal row.
            GUILayout.BeginHorizontal();
            if (console.DrawButton("Go to last misson"))
            {
                console.ToEnd(false);
            }

            if (console.DrawButton("Go to last misson simple"))
            {
                console.ToEnd(true);
            }

            GUILayout.EndHorizontal();
        }
    }
}
