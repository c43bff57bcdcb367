/*
 * A draggable ice piece that follows the mouse and reports presses, releases, trigger contacts and
 * sprite fade-ins as observables. `Awake` caches and hides all child sprites. `InitTeleportFx`
 * then creates an effect whose animation event fades them back in, and each finished fade emits
 * `ShowIceSubject`. Every mouse handler is gated by `isDrag`, which the controller clears once the
 * piece reaches its target. Dragging keeps the grab offset and clamps the piece to the screen.
 */
using DG.Tweening;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Puzzle;
using UniRx;
using System;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.IcePiece
{
    public class IcePieceDragElement : MonoBehaviour
    {
        private Vector3 screenPoint;
        private Vector3 offset;

        /// <summary>
        /// Set to true in `Awake`. When false, mouse down, up and drag are all ignored, and the
        /// controller's dash hint is suppressed.
        /// </summary>
        public bool isDrag { get; set; }

        /// <summary>
        /// Found once in `Awake`; an error is logged if missing, and `ShowDash` uses it without a
        /// check.
        /// </summary>
        private DashTrigger _dash;

        [SerializeField] private GameObject hideIcePieceElement;

        /// <summary>
        /// Emits the game object of any collider entered. Filtering is left to subscribers.
        /// </summary>
        private Subject<GameObject> _onTriggerEnter = new Subject<GameObject>();
        private Subject<Unit> _mouseUpSubject = new Subject<Unit>();
        private Subject<Unit> _mouseDownSubject = new Subject<Unit>();
        private Subject<Unit> _showIceSubject= new Subject<Unit>();

        public IObservable<GameObject> OnCollise => _onTriggerEnter;
        public IObservable<Unit> MouseUpObservable => _mouseUpSubject;
        public IObservable<Unit> MouseDownObservable => _mouseDownSubject;
        public IObservable<Unit> ShowIceSubject => _showIceSubject;

        private SpriteRenderer[] _sprites;
        private IceTeleportFx _iceTeleportFx;

        /// <summary>
        /// Searches the children again on every access and logs the count found.
        /// </summary>
        private SpriteRenderer[] GetAllSpriteRenderer
        {
            get
            {
                SpriteRenderer[] childSprites = gameObject.GetComponentsInChildren<SpriteRenderer>();
                Debug.Log(childSprites.Length);
                return childSprites;

            }
        }

        private void Awake()
        {
            isDrag = true;
            _dash = transform.GetComponentInChildren<DashTrigger>();

            if (_dash == null)
            {
                Debug.LogError("DashTrigger not found in IcePieceDragElement");
            }
            // Cached once, so sprite renderers added under the piece later are not shown or hidden
            // by `ShowIcePieceSprites`.
            _sprites = GetAllSpriteRenderer;
            ShowIcePieceSprites(false);
        }

        /// <summary>
        /// With false, only disables the renderers. With true, each renderer is enabled with alpha
        /// set to 0 and tweened back to its original colour over one second. Example: three sprites
        /// give three completions, so `ShowIceSubject` fires three times per fade-in.
        /// </summary>
        private void ShowIcePieceSprites(bool show)
        {
            foreach (var sprite in _sprites)
            {
                sprite.enabled = show;
                if (show)
                {
                    Color startColor, endColor;

                    endColor = new Color();
                    endColor = sprite.color;


                    startColor = new Color();
                    startColor = sprite.color;
                    startColor.a = 0;
                    sprite.color = startColor;
                    sprite.DOColor(endColor, 1f).OnComplete(() =>
                    {
                        _showIceSubject.OnNext(Unit.Default);
                    });

                }
            }           
        }

        public void HideIcePieceElement()
        {
            if (hideIcePieceElement != null)
            {
                hideIcePieceElement.gameObject.SetActive(false);
            }
        }

        public void ShowDash(bool show)
        {
            _dash.gameObject.SetActive(show);
        }

        public void PlayFxTeleportAnimation()
        {
            _iceTeleportFx.ShowEffect();
        }
        /// <summary>
        /// Scale and rotation are read from the template and set before parenting. `SetParent`
        /// keeps world values by default, so the instance keeps the template's world scale and
        /// rotation whatever the piece's own scale. It then sits at the piece's origin, and its
        /// animation event triggers the sprite fade-in.
        /// </summary>
        public void InitTeleportFx(GameObject teleportFx)
        {
            Vector3 scale = teleportFx.transform.localScale;
            Quaternion rotation = teleportFx.transform.rotation;

         
            var fx = GameObject.Instantiate(teleportFx);
            fx.transform.localScale = scale;
            fx.transform.rotation = rotation;
            fx.transform.SetParent(transform);
            fx.transform.localPosition = Vector3.zero;
            _iceTeleportFx = fx.transform.GetComponentInChildren<IceTeleportFx>();            
            // Must run before `PlayFxTeleportAnimation`, which uses the cached `_iceTeleportFx`.
            _iceTeleportFx.AnimationEventObservable.Subscribe(subs =>
            {
                ShowIcePieceSprites(true);
            });
        }

        /// <summary>
        /// Unity calls the mouse handlers only for an object with a collider. The screen depth of
        /// the piece and the offset from the cursor's world point are stored here, so dragging
        /// moves the piece by the cursor's motion instead of snapping its centre to it.
        /// </summary>
        private void OnMouseDown()
        {
            if (!isDrag)
            {
                return;
            }
               

            _mouseDownSubject.OnNext(Unit.Default);
            
            screenPoint = Camera.main.WorldToScreenPoint(gameObject.transform.position);
            offset = transform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z));
        }

        private void OnMouseUp()
        {
            if (!isDrag)
            {
                return;
            }            

            _mouseUpSubject.OnNext(Unit.Default);
        }

        /// <summary>
        /// The cursor is converted to a world point at the stored depth, shifted by the grab
        /// offset, then projected back to the screen to clamp it. Width is limited to [0,
        /// `Screen.width`] and height to [50, `Screen.height` - 50]. Example: with height 1080, a
        /// projected y of 1100 becomes 1030. The projected z is kept, so the depth does not change.
        /// </summary>
        private void OnMouseDrag()
        {
            if (!isDrag)
            {
                return;
            }

            Vector3 curScreenPoint = new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z);
            Vector3 curPosition = Camera.main.ScreenToWorldPoint(curScreenPoint) + offset;
            
            Vector3 scrProjection = Camera.main.WorldToScreenPoint(curPosition);

            const int Offset = 50;

            if (scrProjection.x > Screen.width)              scrProjection.x = Screen.width;
            if (scrProjection.y > Screen.height - Offset)    scrProjection.y = Screen.height - Offset;
            if (scrProjection.x < 0)                         scrProjection.x = 0;
            if (scrProjection.y < Offset)                    scrProjection.y = Offset;

            curPosition = Camera.main.ScreenToWorldPoint(scrProjection);

            gameObject.transform.position = curPosition;
        }

        /// <summary>
        /// Any trigger contact is forwarded; the controller compares names to pick its target.
        /// </summary>
        private void OnTriggerEnter(Collider other)
        {
            _onTriggerEnter.OnNext(other.gameObject);
        }
    }
}
