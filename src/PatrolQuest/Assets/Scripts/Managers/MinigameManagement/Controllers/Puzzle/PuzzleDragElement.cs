/*
 * Makes one puzzle piece draggable with the mouse, keeps it inside the screen, and reports
 * presses, releases, drags and trigger contacts to a controller. InitializeElement leaves a pillar
 * piece unchanged; any other piece is shrunk to half size and tilted at random. Pressing tweens a
 * non-pillar piece back to its default pose, and releasing tweens it back to the shrunk, tilted
 * pose. ApplyHelp starts a repeating scale pulse, which ResetHelp and Resolve stop. Resolve ends
 * interaction: it turns off dragging and the collider and glides the piece onto a target
 * transform.
 */
using System;
using DG.Tweening;
using UniRx;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Puzzle
{
    public class PuzzleDragElement : MonoBehaviour
    {
        /// <summary>
        /// Pixel margin kept from the top and bottom screen edges while dragging; the sides get
        /// none. On a screen 1080 high, y is clamped to 50..1030.
        /// </summary>
        private const int Offset = 50;
        
        [SerializeField] private PuzzlePositionType position;
        [SerializeField] private Transform puzzleElement;

        /// <summary>
        /// Never assigned, so it stays 0 and each press or release tween runs from 0 to 1.
        /// </summary>
        private float _progress;
        private bool _isPillar;
        /// <summary>
        /// Gate that keeps the help pulse repeating. Once it is false, PlayHelpAnimation returns
        /// without starting another pulse.
        /// </summary>
        private bool _isHelp;
        
        /// <summary>
        /// Screen-space depth of the piece at press time. OnMouseDrag reuses it so the cursor maps
        /// back to the same distance from the camera.
        /// </summary>
        private Vector3 _screenPoint;
        /// <summary>
        /// World offset from the cursor's projected point to the piece's position at press time, so
        /// dragging does not snap the piece's centre under the cursor.
        /// </summary>
        private Vector3 _offset;

        private Vector3 _defaultScale;
        private Vector3 _currentScale;
        
        private Vector3 _defaultRotation;
        private Vector3 _currentRotation;

        private DashTrigger _dash;
        private Sequence _punchAnimation;

        private Subject<Unit> _mouseDownSubject = new Subject<Unit>();
        private Subject<Unit> _mouseUpSubject = new Subject<Unit>();  
        private Subject<Unit> _mouseDragSubject = new Subject<Unit>();

        public Action<Collider, PuzzleDragElement> OnDragCollision;

        public PuzzlePositionType Position
        {
            get { return position; }
        }

        public bool isDrag { get; private set; }

        public bool IsResolved { get; private set; }
        
        public IObservable<Unit> MouseDownObservable
        {
            get { return _mouseDownSubject; }
        }
        
        public IObservable<Unit> MouseUpObservable
        {
            get { return _mouseUpSubject; }
        }
        
        public IObservable<Unit> MouseDragObservable
        {
            get { return _mouseDragSubject; }
        }
        
        void Awake()
        {
            // Dragging is on from the start, and only Resolve turns it off.
            isDrag = true;
            _dash = transform.GetComponentInChildren<DashTrigger>();
            ShowDash(false);
        }
        

        public void InitializeElement(bool isPillar)
        {
            _isPillar = isPillar;
            
            if (_isPillar)
                return;
            
            _defaultScale = puzzleElement.transform.localScale;
            _defaultRotation = puzzleElement.transform.localEulerAngles;
            _currentRotation = _defaultRotation;
            _currentScale = _defaultScale;

            RotateBoard();
        }

        private void RotateBoard()
        {
            if (_punchAnimation != null)
            {
                _punchAnimation.Kill();
            }
            
            // Example: a default scale of (2,2,2) becomes (1,1,1).
            _currentScale = new Vector3(_defaultScale.x * 0.5f, _defaultScale.y * 0.5f, _defaultScale.z * 0.5f);
            puzzleElement.transform.localScale = _currentScale;
            
            // Random.Range with int arguments excludes the upper bound, so the tilt added to z is
            // a whole number from -40 to 39 degrees.
            _currentRotation = new Vector3(_defaultRotation.x, _defaultRotation.y, _defaultRotation.z + UnityEngine.Random.Range(-40, 40));
            puzzleElement.transform.localEulerAngles = _currentRotation;
        }

        public void ShowDash(bool show)
        {
            if (_dash != null)
            {
                _dash.gameObject.SetActive(show);
            }
        }

        public void ResetHelp()
        {
            _isHelp = false;
            _punchAnimation.Kill();
        }
        
        public void ApplyHelp()
        {
            _isHelp = true;
            PlayHelpAnimation();
        }

        private void PlayHelpAnimation()
        {
            if (!_isHelp)
            {
                return;
            }
            
            // Scale is read again at each repeat, so each pulse goes to 1.2 times the current
            // scale and back. For example, a scale of 1 goes to 1.2 and back to 1 over 0.6
            // seconds.
            var localScale = puzzleElement.transform.localScale;

            var punchScale = localScale * 1.2f;
            
            _punchAnimation = DOTween.Sequence()
                .Append(puzzleElement.DOScale(punchScale, 0.3f))
                .Append(puzzleElement.DOScale(localScale, 0.3f))
                .OnComplete(() => {
                    // Calling itself from OnComplete makes the pulse repeat until _isHelp is
                    // cleared or the sequence is killed.
                    PlayHelpAnimation();
                });
        }

        public void Resolve(Transform position)
        {
            IsResolved = true;
            
            isDrag = false;
            // Stops any help pulse before the piece moves into its slot.
            _punchAnimation.Kill();
            
            Collider col = transform.GetComponent<Collider>();
            // With the collider off, the piece raises no further mouse events or trigger contacts.
            col.enabled = false;
            
            puzzleElement.DOMove(position.position, 0.5f).OnComplete(delegate
            {
                // Sets the exact target position once the tween completes.
                puzzleElement.transform.position = position.transform.position;
            });
        }
        
        void OnMouseUp()
        {
            if (!isDrag)
                return;

            if (!_isPillar)
            {
                // Tweens from 0 to 1 over 0.5 seconds and hands each value to OnUpElement. Pillar
                // pieces keep their pose and skip this.
                DOTween.To(
                    ()=>_progress,
                    (float value) =>
                    {
                        OnUpElement(value);
                    }, 
                    1, 0.5f);
            }
            
            // Raised for pillar pieces too, so the controller hears every release while dragging
            // is on.
            _mouseUpSubject.OnNext(Unit.Default);
        }
        
        void OnMouseDown()
        {
            if (!isDrag)
                return;

            if (!_isPillar)
            {
                DOTween.To(
                    ()=>_progress,
                    (float value) =>
                    {
                        OnDownElement(value);
                    }, 
                    1, 0.5f);
            }
            
            _mouseDownSubject.OnNext(Unit.Default);

            // Depth and offset are measured here because OnMouseDrag relies on both.
            _screenPoint = Camera.main.WorldToScreenPoint(gameObject.transform.position);
            _offset = transform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, _screenPoint.z));
        }
        
        private void OnDownElement(float _progress)
        {
            // Progress 0 is the tilted half-size pose and 1 is the default pose; OnUpElement runs
            // the same blend in reverse.
            puzzleElement.transform.localEulerAngles = Vector3.Lerp(_currentRotation, _defaultRotation, _progress);
            puzzleElement.transform.localScale = Vector3.Lerp(_currentScale, _defaultScale, _progress);
        }

        private void OnUpElement(float _progress)
        {
            puzzleElement.transform.localEulerAngles = Vector3.Lerp(_defaultRotation, _currentRotation, _progress);
            puzzleElement.transform.localScale = Vector3.Lerp(_defaultScale, _currentScale, _progress);
        }

        void OnMouseDrag()
        {
            if (!isDrag)
                return;

            Vector3 curScreenPoint = new Vector3(Input.mousePosition.x, Input.mousePosition.y, _screenPoint.z);
            // The cursor at the press depth, plus the press offset, gives the wanted world
            // position. It is then projected to screen space for clamping.
            Vector3 curPosition = Camera.main.ScreenToWorldPoint(curScreenPoint) + _offset;
            Vector3 currentPosition = Camera.main.WorldToScreenPoint(curPosition);
            
            // Clamps x to 0..Screen.width and y to Offset..Screen.height - Offset. The projected z
            // is kept, so converting back preserves the press depth.
            if (currentPosition.x > Screen.width)
                currentPosition.x = Screen.width;
            
            if (currentPosition.y > Screen.height - Offset)
                currentPosition.y = Screen.height - Offset;
            
            if (currentPosition.x < 0)
                currentPosition.x = 0;
            
            if (currentPosition.y < Offset)
                currentPosition.y = Offset;
            
            curPosition = Camera.main.ScreenToWorldPoint(currentPosition);
            
            gameObject.transform.position = curPosition;
            
            _mouseDragSubject.OnNext(Unit.Default);
        }


        void OnTriggerEnter(Collider other)
        {
            // Every trigger contact is passed on together with this piece; the controller decides
            // whether it counts.
            OnDragCollision(other, this);
        }
    }
}
