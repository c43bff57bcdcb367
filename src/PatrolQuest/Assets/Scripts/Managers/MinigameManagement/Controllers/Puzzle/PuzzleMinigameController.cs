/*
 * Runs the puzzle minigame: pieces start on random points, the player drags them, and each locks
 * into the hole slot whose type matches its own. PrepareMinigame finds the hole informer and an
 * optional PuzzleMinigameInformer, wires each piece's events, and shows the first hint. A help
 * timer is re-armed on each press and release. When it fires, the first unresolved piece pulses
 * and the dash is shown, unless a drag is in progress. After the last piece is resolved, a
 * one-second delay leads to OnElementsComplete, which triggers victory and, if a finish informer
 * exists, waits for its animation before calling OnFinishReady.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRARITEC.Generic.Extensions;
using DRARITEC.PatrolQuest.Assets.Scripts.Common;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Object = System.Object;
using Random = UnityEngine.Random;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Puzzle
{
    [MinigameType(MinigameTypes.Puzzle)]
    public class PuzzleMinigameController:AbstractMinigameController<MinigameCharacterController>
    {
        /// <summary>
        /// Shrinks as pieces are resolved; once it is empty, the puzzle is finished.
        /// </summary>
        [SerializeField] private List<PuzzleDragElement> _puzzleElements;
        /// <summary>
        /// Consumed in PrepareMinigame: each piece takes one random entry and removes it, so there
        /// must be at least as many start points as pieces.
        /// </summary>
        [SerializeField] private List<Transform> _startPositions;
        [SerializeField] private bool _isPillar = false;
        
        private HoleMinigameInformer _minigameInformer;
        private PuzzleMinigameInformer _puzzleMinigameInformer;
        private IDisposable _helpTimer;
        
        /// <summary>
        /// Full copy of the piece list, used at the finish to hide every piece, including those
        /// already removed from _puzzleElements.
        /// </summary>
        private List<PuzzleDragElement> _allPuzzleElements;

        /// <summary>
        /// True while a piece is pressed or being dragged; ApplyHelpDash shows no hint during that
        /// time.
        /// </summary>
        private bool isDraggableInProcess;
        
        protected override IObservable<string> PrepareMinigame()
        {
            return Observable.Create<string>(observer =>
            {
                Debug.Log("[PuzzleMinigameController::PrepareMinigame] Start minigame.");
                
                _minigameInformer = transform.parent.GetComponentInChildren<HoleMinigameInformer>();
                _puzzleMinigameInformer = MinigameObject.transform.GetComponentInChildren<PuzzleMinigameInformer>();
                _allPuzzleElements = new List<PuzzleDragElement>(_puzzleElements);
                
                // Without the hole informer, the observable completes without any value, so no
                // preparation message is emitted.
                if (_minigameInformer == null)
                {
                    Debug.LogError("[PuzzleMinigameController::PrepareMinigame] Failed to get HoleMinigameInformer.");
                    observer.OnCompleted();
                    return Disposable.Empty;
                }
                _minigameInformer.ActivateInformer();
                _minigameInformer.ShowDash(true);
                
                foreach (var element in _puzzleElements)
                {
                    element.InitializeElement(_isPillar);
                    // Every trigger contact of a piece reaches OnPuzzleElementResolve, which
                    // filters the contacts by collider name.
                    element.OnDragCollision += OnPuzzleElementResolve;
                    element.MouseDownObservable
                        .Do(_ =>
                        {
                            isDraggableInProcess = true;
                            AudioManager.PlaySoundExclusive("S0026");
                            CharacterController.ResetAllAnimationEvent();
                            CharacterController.ChatacterPlayAnimationEvent(0);
                            // Pressing clears any current hint and restarts the help timer.
                            ResetHelpPuzzle();
                        })
                        .Subscribe();
                    
                    element.MouseUpObservable
                        .Do(_ =>
                        {
                            isDraggableInProcess = false;
                            // Re-arms the help delay from the moment of release.
                            ResetTimer();
                            CharacterController.ChatacterPlayAnimationFinish();
                        })
                        .Subscribe();

                    element.MouseDragObservable
                        .Do(_ =>
                        {
                            isDraggableInProcess = true;
                            ResetHelpPuzzle();
                        });
                    
                    var randomPosition = _startPositions.RandomElement();
                    // Removing the chosen point stops two pieces from sharing a start spot.
                    _startPositions.Remove(randomPosition);
                    
                    element.transform.position = randomPosition.transform.position;

                }
                
                // Shows a hint at once, before any player input.
                ApplyHelpDash();
                
                observer.OnNext("[PuzzleMinigameController::PrepareMinigame] Minigame prepared");
                observer.OnCompleted();
                return Disposable.Empty;                
            });
        }
        
        private void ResetTimer()
        {
            if (_helpTimer != null)
            {
                _helpTimer.Dispose();
            }

            // The delay comes from the help settings for this minigame type. The previous timer is
            // disposed first, so only one is pending, and AddTo ties this timer to the
            // GameObject's lifetime.
            _helpTimer = Observable.Timer(TimeSpan.FromSeconds(GlobalConfig.MinigameHelpSettings[MinigameType].MinigameHelpDelay))
                .Subscribe(hlp =>
                {
                    ApplyHelpDash();
                })
                .AddTo(this.gameObject);
            
        }
        
        private void ResetHelpPuzzle()
        {
            ResetTimer();
            _puzzleElements.ForEach(x =>
            {
                x.ResetHelp();
            });
            _minigameInformer.ShowDash(false);
        }
        
        public void ApplyHelpDash()
        {
            // Picks the first unresolved piece in list order; with none left, there is nothing to
            // hint.
            var element = _puzzleElements.Find(x => !x.IsResolved);
            if (element == null)
            {
                return;
            }

            if (isDraggableInProcess)
            {
                // During a drag, the hint is cleared and the timer re-armed instead, so another
                // hint is tried after a further delay.
                ResetHelpPuzzle();
                return;
            }
            
            element.ApplyHelp();
            _minigameInformer.ShowDash(true);
        }
        
        protected override void ApplyHelp()
        {
            base.ApplyHelp();
            StopHelp();
        }
        
        private void OnPuzzleElementResolve(Collider other, PuzzleDragElement obj)
        {
            // Only contacts with a collider whose name equals the hole informer's name count.
            if (other.name != _minigameInformer.name)
                return;
            
            obj.ResetHelp();
            isDraggableInProcess = false;
            
            AudioManager.PlaySound("S0027");
            CharacterController.ChatacterPlayAnimationFinish();
            
            // LINQ First throws if no slot has the piece's type, so every piece needs a matching
            // slot.
            var holePosition = _minigameInformer.PuzzleTriggerPositions.Where(position => position.Position == obj.Position).First();
            obj.Resolve(holePosition.transform);
            _puzzleElements.Remove(obj);
            
            if (_puzzleElements.Count == 0)
            {
                // The one-second wait is longer than the 0.5-second glide started by Resolve.
                Observable.Timer(TimeSpan.FromSeconds(1))
                    .Subscribe(_ =>
                    {
                        OnElementsComplete();
                    }).AddTo(this.gameObject);
            }
        }
        
        private void OnElementsComplete()
        {
            CharacterController.CharacterSetTrigger("Victory");
            
            _minigameInformer.ShowDash(false);
            
            // Without a finish informer, the minigame finishes at once. Otherwise all pieces are
            // hidden, the finish animation plays, and OnFinishReady waits for its completion
            // signal.
            if (_puzzleMinigameInformer == null)
                OnFinishReady();
            else
            {
                // Subscribed before PlayFinishAnimation is called, so the signal cannot be emitted
                // before anyone listens.
                _puzzleMinigameInformer.AnimationFinishedObservable
                    .Subscribe(_ =>
                    {
                        OnFinishReady();
                    });
                
                _allPuzzleElements.ForEach(x => x.gameObject.SetActive(false));
                _puzzleMinigameInformer.PlayFinishAnimation();
            }
        }

        public override void ClearResources()
        {
            _minigameInformer.DeactivateInformer();
            base.ClearResources();
        }
    }
}
