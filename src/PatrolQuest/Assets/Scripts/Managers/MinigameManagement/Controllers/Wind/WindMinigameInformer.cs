/*
 * Base for wind stage informers. It supplies the anchor position the controller uses for the
 * symbol and as the shot target, and it plays the wind shot. Shoot moves the shot effect to the
 * start point and shows it. Update then polls the effect's particle system every frame and emits
 * ShotExplosionObservable once the system has stopped.
 */
using UniRx;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement.Controllers.Wind
{
    public abstract class WindMinigameInformer : AbstractMinigameInformer
    {
        [SerializeField] Transform _windShotFX;
        public Transform WindShotFX => _windShotFX;

        [SerializeField] Transform _symbolPositionObject;
        public Vector3 ObjectPosition => _symbolPositionObject.position;

        Subject<Unit> _shotExplosionSubject = new Subject<Unit>();
        public IObservable<Unit> ShotExplosionObservable => _shotExplosionSubject;

        bool _isShotProcessing;
        ParticleSystem _windShotPS;

        public override void Awake() {
            _windShotPS = WindShotFX.GetComponent<ParticleSystem>();
            base.Awake();
        }

        public override void Init() {
            // Creates fresh subjects on each run, since subclasses complete the finished subject
            // and a completed subject delivers no further values.
            _shotExplosionSubject = new Subject<Unit>();
            _animationFinishedSubject = new Subject<Unit>();

            WindShotFX.gameObject.SetActive(false);
        }

        public virtual void SetMinigameObjectWindAnimation() { }

        public void Shoot(Vector3 from, Vector3 to) {
            WindShotFX.position = from;
            WindShotFX.gameObject.SetActive(true);

            _isShotProcessing = true;
        }

        void Update() {
            if (!_isShotProcessing) {
                return;
            }

            if (_windShotPS.isStopped) {
                _isShotProcessing = false;
                _shotExplosionSubject.OnNext(Unit.Default);
            }
        }
    }
}
