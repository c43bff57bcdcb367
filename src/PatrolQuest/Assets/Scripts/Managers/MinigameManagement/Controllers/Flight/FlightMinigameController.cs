/*
 * Runs the flight minigame. The player drags a path from the character, and releasing over the
 * target collider sends the character along the collected points. Setup keeps one random obstacle
 * and hands the target and obstacle colliders to the manipulator, whose win and fail events route
 * to OnObstacle. Update owns the line renderer and point list of each drag, which live from mouse
 * down to mouse up. On a win the target object teleports to the win position, then the character
 * teleports, and its next finished animation reports the game finished; on a fail only the
 * character teleports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRARITEC.Generic.Extensions;
using DRARITEC.PatrolQuest.Assets.Scripts.Common;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Teleport;
using UniRx;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Flight
{
    [MinigameType(MinigameTypes.Flight)]
    public class FlightMinigameController : AbstractMinigameController<FlightMinigameManipulator>
    { 
        [SerializeField]
        private Material _lineRendererMaterial;

        private FlightObstacleCollider[] _obstacleColliders;
        private Collider _targetCollider;
        private LineRenderer _lineRenderer;
        private List<Vector3> _points;
        private ObjectTeleportController _objectTeleportController;
        private FlightWinPosition _flightWinPosition;
        

        protected override IObservable<string> PrepareMinigame()
        {
            return Observable.Create<string>(observer =>
            {
                _flightWinPosition = MinigameObject.GetComponentInChildren<FlightWinPosition>();
                _objectTeleportController = transform.GetComponentInChildren<ObjectTeleportController>();
                // The teleporting object doubles as the target: its collider is what the release
                // raycast must hit.
                _targetCollider = _objectTeleportController.GetComponent<Collider>();
                _obstacleColliders = transform.GetComponentsInChildren<FlightObstacleCollider>();
                InitColliders();
                // The Collider of every obstacle is passed to the manipulator, including those
                // hidden by InitColliders.
                Collider[] cols = _obstacleColliders
                                    .Select(collider => collider.Collider)
                                    .ToArray();
                CharacterController.Init(_targetCollider, cols);
                CharacterController.OnWin
                        .Subscribe(_ =>
                        {
                            OnObstacle(false);
                        })
                        .AddTo(this);

                CharacterController.OnFail
                        .Subscribe(_ =>
                        {
                            OnObstacle(true);
                        })
                        .AddTo(this);

                // Do with an empty Subscribe plays the flight sound each time flying starts.
                CharacterController.FlightStateObservable.Do(isFlying =>
                {
                    if (isFlying)
                    {
                        AudioManager.PlaySoundExclusive("S0023");
                    }
                }).Subscribe().AddTo(this);

                // Both teleport prefabs load asynchronously, so the game can be reported prepared
                // before they arrive.
                ResourceManager.LoadResourceAsync<GameObject>("Minigames/Common/TeleportItem")
                        .Subscribe(prefab =>
                        {
                            if (prefab)
                            {
                                _objectTeleportController.InitTeleportFx(prefab, false);
                            }
                            else
                            {
                                Debug.LogError("Prefab not found. Game Failed");
                            }
                        }).AddTo(this);

                ResourceManager.LoadResourceAsync<GameObject>("Minigames/Common/Varya_TeleportItem")
                        .Subscribe(prefab =>
                        {
                            if (prefab)
                            {
                                CharacterController.InitTeleportFx(prefab);
                            }
                            else
                            {
                                Debug.LogError("Prefab not found. Game Failed");
                            }
                        }).AddTo(this);

                observer.OnNext("Minigame prepared");
                observer.OnCompleted();
                return Disposable.Empty;
            });
        }

        protected override void ApplyHelp()
        {
            base.ApplyHelp();
            // Help shows a swipe from the character to the target, both in screen space.
            List<Vector3> points = new List<Vector3>();
            points.Add(Camera.main.WorldToScreenPoint(CharacterController.transform.position));
            points.Add(Camera.main.WorldToScreenPoint(_targetCollider.transform.position));
            TutorialWindow.StartPressSwipeReleseTutortial(points);
        }

        /// <summary>
        /// Picks one obstacle at random to keep and hides all the others.
        /// </summary>
        private void InitColliders()
        {
            FlightObstacleCollider currentObstacle = _obstacleColliders.RandomElement();
            IEnumerable<FlightObstacleCollider> cols = _obstacleColliders.Where(col => !col.Equals(currentObstacle));
            foreach (FlightObstacleCollider col in cols)
            {
                col.Show(false);
            }
        }

        public override void Update()
        {
            base.Update();
            // A new line object and a new point list are created on each press; the line is
            // destroyed on release.
            if (Input.GetMouseButtonDown(0))
            {
                ResetHelp();
                _lineRenderer = new GameObject("Line Renderer").AddComponent<LineRenderer>();
                _lineRenderer.material = _lineRendererMaterial;
                _lineRenderer.SetColors(GlobalConfig.FlightColorTrailRenderFrom, GlobalConfig.FlightColorTrailRenderTo);
                _lineRenderer.SetWidth(0.5f, 0.5f);
                _lineRenderer.sortingLayerName = "Near";
                _lineRenderer.SetVertexCount(0);

                AudioManager.PlayLooped("S0028");
                _points = new List<Vector3>();
            }
 
            if (Input.GetMouseButton(0))
            {
                ResetHelp();
                if (_lineRenderer != null)
                {
                    Vector3 mousePosition = GetPointerPosition(Input.mousePosition);

                    // A point is added only when it lies more than one unit from the last one
                    // (squared distance above 1). For example, with the last point at (0, 0, 5), a
                    // pointer at (0.8, 0.5, 5) gives 0.89 and is skipped, while (1, 0.5, 5) gives
                    // 1.25 and is added.
                    if (_points.Count == 0 || Vector3.SqrMagnitude(_points[_points.Count - 1] - mousePosition) > 1f)
                    {
                        _points.Add(mousePosition);
                        _lineRenderer.SetVertexCount(_points.Count);
                        _lineRenderer.SetPosition(_points.Count - 1, _points[_points.Count - 1]);
                    }
                }
            }

            if (Input.GetMouseButtonUp(0))
            {
                if (_lineRenderer != null)
                {
                    Destroy(_lineRenderer.gameObject);
                }

                AudioManager.StopLooped("S0028");

                // The path is used only when the ray through the release point hits the target
                // collider; otherwise the character does not move.
                RaycastHit hitinfo = new RaycastHit();
                if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hitinfo) &&
                        hitinfo.collider == _targetCollider)
                {
                    CharacterController.StartMovement(_points);
                }
            }
        }
      
        /// <summary>
        /// Projects the pointer onto the character's plane: ScreenToWorldPoint takes the depth as
        /// the distance from the camera along z.
        /// </summary>
        private Vector3 GetPointerPosition(Vector3 mousePosition)
        {
            // смещение относительно оси
            Vector3 target = Camera.main.ScreenToWorldPoint(new Vector3(mousePosition.x, mousePosition.y, CharacterController.transform.position.z - Camera.main.transform.position.z));
            Debug.DrawLine(Camera.main.transform.position, target, default(Color), 0f, true);
            return target;
        }

        /// <summary>
        /// Shared end of a flight. It stops the character's animations, then waits for the first
        /// rotation reset; isfail then chooses between teleporting the character and the win
        /// sequence.
        /// </summary>
        private void OnObstacle(bool isfail)
        {
            CharacterController.ResetAllAnimationEvent();
            CharacterController.ChatacterPlayAnimationFinish();
            CharacterController.OnResetRotation.First()
                .Subscribe(_ =>
                {
                    if (isfail)
                    {
                        ResetHelp();
                        CharacterController.CharacterTeleport();
                    }
                    else
                    {
                        StopHelp();
                        _objectTeleportController.TeleportObject(_flightWinPosition.transform.position, false, false);
                        // The character teleports only after the object's teleport animation
                        // finishes.
                        _objectTeleportController.AnimationFinishedObservable.Subscribe(fin =>
                        {
                            CharacterController.CharacterTeleport();
                        });
                        // The character's first finished animation after this reports the game
                        // finished and plays Victory.
                        CharacterController.AnimationFinishedObservable.First().Subscribe(finish =>
                        {
                            OnFinishReady();
                            CharacterController.CharacterSetTrigger("Victory");
                        });
                     }
                });
            // ResetRotation runs after the subscription, so the reset it signals is caught.
            CharacterController.ResetRotation();
        }
    }
}
