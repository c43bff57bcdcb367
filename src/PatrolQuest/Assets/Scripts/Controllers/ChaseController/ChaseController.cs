/*
 * Runs the chase scene for tasks of the Chase type. It spawns the task's chase object and slides
 * it to the far screen marker. From then on it moves the object every frame along a line from the
 * center marker, according to a progress value. The player's move speed from GameManager pushes
 * that value down and slow movement pushes it back up. TasksManager drives the pauses:
 * OnCreateMinigame stops the chase and pulls the object away, and OnEndMinigame resets progress to
 * 1 and resumes. When progress reaches zero after the task is completed, the win window opens, and
 * TasksManager.ShowVictory runs once its effects finish.
 */
using System;
using UnityEngine;
using UnityDI;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.WinLabel;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.GameManagement;
using DG.Tweening;
using UniRx;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Controllers.ChaseController
{
    public class ChaseController : MonoBehaviour
    {
        [Dependency]
        public UIManager UIManager { private get; set; }
        [Dependency]
        public GlobalConfig GlobalConfig { private get; set; }
        [Dependency]
        public TasksManager TasksManager { private get; set; }
        [Dependency]
        public GameManager GameManager { private get; set; }
        [Dependency]
        public CharacterManager CharacterManager { private get; set; }


        [SerializeField]
        public GameObject basicChasePosition;
        [SerializeField]
        public GameObject afterScreenPosition;
        [SerializeField]
        public GameObject centerScreenPosition;

        /// <summary>
        /// Instance of the task's chase prefab, parented to this object and created in Start. It is
        /// moved both by tweens and by direct position writes in UpdateChasePosition.
        /// </summary>
        private GameObject chaseObject;
        /// <summary>
        /// Holds the running tween so each GoTo method can kill it before starting a new one;
        /// otherwise two tweens would drive the same position.
        /// </summary>
        private Tweener currentTweener;
        /// <summary>
        /// Fraction of the distance along betweenRay where the object sits: 1 is the far end and 0
        /// is the center marker. It is reset to 1 after each minigame.
        /// </summary>
        [SerializeField]
        private float progress = 1;//сильно не менять
        /// <summary>
        /// Per-frame step. A slow player adds 10 * 0.002 = 0.02, and a player at speed 5 subtracts
        /// 0.002 * 5 = 0.01.
        /// </summary>
        private float speed = 0.002f; //сильно не менять          
        private bool isActive = false;
        private Ray betweenRay;
        private float distance;
        /// <summary>
        /// Gates the per-frame chase update. It is false while the object tweens, during minigames
        /// and after victory.
        /// </summary>
        private bool isGame = false;

        void Start()
        {
            // Only Chase tasks use this controller; for any other type the object deactivates
            // itself and subscribes to nothing.
            if (TasksManager.SelectedTask.Type != TaskType.Chase)
            {
                gameObject.SetActive(false);
                return;
            }
            // Without a prefab nothing is subscribed and isGame stays false, so Update never moves
            // anything.
            if (TasksManager.SelectedTask.ChaseObject == null)
            {
                Debug.LogError("ChaseObject not found");
                return;
            }

            // Each minigame start pauses the chase, and each minigame end resumes it from progress
            // 1.
            TasksManager.OnCreateMinigame += GoToForward;
            TasksManager.OnEndMinigame += OnCompleteMinigame;
            chaseObject = Instantiate(TasksManager.SelectedTask.ChaseObject, transform).gameObject;
            chaseObject.transform.localPosition = basicChasePosition.transform.localPosition;

            Debug.Log("Chase controller activate");
            isActive = true;

            Observable
            .Timer(TimeSpan.FromSeconds(1.0d))
            .Subscribe( _ => //Задержка для того, чтобы начальная анимация успела проиграться
                {
                    // The ray is computed and the per-frame update enabled only after this first
                    // move completes, so the chase never starts mid-tween.
                    currentTweener = chaseObject.transform.DOMove(afterScreenPosition.transform.position, 1.5f).OnComplete(
                            () => {
                                UpdateRay();
                                isGame = true;
                            });
                });
        }

        void OnCompleteMinigame()
        {
            // The object goes back to the far end and per-frame updates resume; GoToForward has
            // already tweened it there and refreshed the ray.
            progress = 1;
            isGame = true;
        }


        [ContextMenu("UpdateRay")]
        void UpdateRay()
        {
            // The line starts at the center marker and points along that marker's local right
            // axis, while distance is measured to the far marker. Progress 1 therefore lands on
            // the far marker only if that marker lies on this axis.
            betweenRay = new Ray(centerScreenPosition.transform.position, centerScreenPosition.transform.right);
            distance = Vector3.Distance(centerScreenPosition.transform.position, afterScreenPosition.transform.position);
        }


        [ContextMenu("GoToForward")]
        void GoToForward()
        {
            Debug.Log("GoToForward");
            // Stopping the previous tween first, and clearing isGame, keeps Update from
            // overwriting the tweened position.
            currentTweener.Kill();
            isGame = false;
            // InQuint holds the object near its spot at first and accelerates at the end. The ray
            // is refreshed, but isGame stays false until OnCompleteMinigame.
            currentTweener = chaseObject.transform.DOMove(afterScreenPosition.transform.position, 2.5f).SetEase(Ease.InQuint).OnComplete(
                () => {
                    UpdateRay();
                });
        }

        [ContextMenu("GoToBasic")]
        void GoToBasic()
        {
            Debug.Log("GoToBasic");
            currentTweener.Kill();
            currentTweener = chaseObject.transform.DOMove(basicChasePosition.transform.position, 2f);
        }

        [ContextMenu("GoToCenter")]
        void GoToCenter()
        {
            Debug.Log("GoToCenter");
            currentTweener.Kill();
            currentTweener = chaseObject.transform.DOMove(centerScreenPosition.transform.position, 2f);
        }



        void Update()
        {
            // Draws the chase line in the scene view for a single frame, repeated every frame.
            Debug.DrawLine(centerScreenPosition.transform.position, afterScreenPosition.transform.position, Color.red, 0);
           
            if (isGame)
                UpdateChasePosition(GameManager.MoveSpeed);
        }
        
        /// <summary>
        /// Order matters: step progress, cap at 1, check for victory, apply the floor, publish,
        /// then place the object.
        /// </summary>
        void UpdateChasePosition(float charasterSpeed)
        {
            UpdateChaseProgress(charasterSpeed);

            if (progress > 1)//если перегоняем
            {
                progress = 1;
            }

            // Victory needs both a finished task and progress at or below 0. While the task is
            // unfinished, the next check lifts progress back to ChaseFollowTime, so the object
            // can't be reached early.
            if (progress <= 0 && TasksManager.IsTaskCompleted) // Надоганяем и закончили задание
            {
                ShowVictory();
            }
            if (progress <= GlobalConfig.ChaseFollowTime && !TasksManager.IsTaskCompleted) // задание не закончили
            {
                progress = GlobalConfig.ChaseFollowTime;
            }

            // Listeners get the value after clamping, so it stays within ChaseFollowTime..1 while
            // the task is unfinished.
            TasksManager.OnChaseProgres?.Invoke(progress);

            // Example: distance 10 and progress 0.4 place the object 4 units from the center
            // marker along the ray.
            chaseObject.transform.position = betweenRay.GetPoint(distance * progress);
        }
        
        //Обновляет позицию преследуемого объекта
        void UpdateChaseProgress(float charasterSpeed)
        {
            // Speeds below 3 count as falling behind and push the object away at a fixed rate; at
            // 3 and above it closes in proportionally to speed. The step applies once per frame
            // and isn't scaled by frame time.
            if (charasterSpeed < 3) { progress += 10 * speed; }
            else
            {
                progress -= speed * charasterSpeed;
            }
        }

        //Победа
        void ShowVictory()
        {
            // Clearing isGame first keeps later frames from reaching ShowVictory again and opening
            // a second window.
            isGame = false;
            LevelWinWindow window = UIManager.ShowWindow<LevelWinWindow>();
            // TasksManager.ShowVictory runs only when the window's effects stream completes, and
            // Subscribe is what starts that chain.
            window.OnWindowEffectsFinished.DoOnCompleted(TasksManager.ShowVictory).Subscribe();
        }
    }
}
