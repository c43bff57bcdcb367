/*
 * Turns this object's horizontal movement into level progress on the game HUD. Init records the
 * character's x position, the segment length and the progress range, and fetches the HUD. Until
 * Init runs, _hud is null and Update only tracks position. Each frame the current progress is
 * recomputed and clamped into that range. Once the remaining distance drops below the target
 * offset, OnTargetReached emits once and completes.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.GameUI.HUD.Common;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using UnityDI;
using UnityDI.SceneObjectBinding;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Locations
{
	public class RoadSegmentMarker : ExtendedSceneObject
	{
		private float _characterPositionX = 0;
		private float _startPositionOffset = 0;
		private float _totalLength = 0;

		private float _startNormalizedProgress = 0;
		private float _progressFactor = 0;

		private float _offsetDelta;
		private float _targetOffsetX = 0;

		private Vector3 _cachedPosition;
		private Vector3 _currentPosition;

	    Color _triggerColor;
        Subject<Unit> _onTargetReachedSubject = new Subject<Unit>();

        GameHUD _hud;

		#region DI

		[Dependency]
		public UIManager UIManager { private get; set; }

	    #endregion


	    public IObservable<Unit> OnTargetReached
	    {
	        get { return _onTargetReachedSubject; }
	    }

	    //==============================================

	    private void OnDrawGizmos()
		{
			// Editor-only drawing: a red line with end spheres marks the segment, and a wire
			// sphere marks the character position. That sphere is blue after Init and magenta once
			// the target fires. While a target offset is set, a green sphere marks the target
			// point.
			Gizmos.color = Color.red;

			Vector3 startPosition = transform.position + new Vector3(_startPositionOffset, 0f, 0f);
			Vector3 endPosition = startPosition + new Vector3(_totalLength, 0f, 0f);
			Gizmos.DrawLine(startPosition, endPosition);
			Gizmos.DrawSphere(startPosition, 2f);
			Gizmos.DrawSphere(endPosition, 2f);

		    Gizmos.color = _triggerColor;
            Gizmos.DrawWireSphere(new Vector3(_characterPositionX, transform.position.y, transform.position.z), 3f);

		    if (_targetOffsetX > 0f)
		    {
                Gizmos.color = Color.green;
                Gizmos.DrawSphere(endPosition - new Vector3(_targetOffsetX, 0), 2f);
		    }
		}

		void Update()
		{
			_currentPosition = transform.position;
			
			// The offset shrinks by a fixed _offsetDelta for each frame in which x increased,
			// whatever the distance actually moved.
			if (_currentPosition.x > _cachedPosition.x)
			{
				_startPositionOffset -= _offsetDelta;
			}

			_cachedPosition = _currentPosition;

		    if(_hud != null)
                UpdateHUD();
		}

	    private void OnDisable()
	    {
	        // Reports the segment's full end progress when the marker is disabled.
	        if (_hud != null)
	            _hud.SetLevelProgress(_startNormalizedProgress + _progressFactor);
	    }

	    //==============================================

		public void Init(float startPositionX, float totalLength, float offsetDelta, float startNormalizedProgress, float progressFactor)
		{
            _characterPositionX = startPositionX;
			// Stored relative to this object's position, so the segment start moves along with the
			// object.
			_startPositionOffset = startPositionX - transform.position.x;
			_totalLength = totalLength;

			_offsetDelta = offsetDelta;

			_startNormalizedProgress = startNormalizedProgress;
			_progressFactor = progressFactor;

			_currentPosition = transform.position;
			_cachedPosition = _currentPosition;

            _triggerColor = Color.blue;
            _hud = UIManager.GetWindow<GameHUD>();
        }

		public void SetTargetOffsetX(float offsetX)
		{
			_targetOffsetX = offsetX;
		}

	    //==============================================

	    private void UpdateHUD()
		{
			// Example: with characterX 0, transform x −10, offset 0, totalLength 100, start 0.2
			// and factor 0.3, delta is 10 and progress is 0.2 + 0.3 × 0.1 = 0.23. Init needs a
			// non-zero totalLength.
			float delta = _characterPositionX - (transform.position.x + _startPositionOffset);
            float normalizedProgress = _startNormalizedProgress + _progressFactor * (delta / _totalLength);
			float targetFinishProgres = _startNormalizedProgress + _progressFactor;

			// With totalLength 100 and target offset 5, this fires once delta exceeds 95. Setting
			// _targetOffsetX to 0 disables the check, and completing the subject means subscribers
			// get at most one notification.
			if (_totalLength - delta < _targetOffsetX)
			{
				_triggerColor = Color.magenta;
				_onTargetReachedSubject.OnNext(Unit.Default);
				_onTargetReachedSubject.OnCompleted();

				_targetOffsetX = 0f;
			}

			// A delta of 120 would give 0.56, which is clamped to 0.5, the segment's finish.
			float hudProgress = Mathf.Clamp(normalizedProgress, _startNormalizedProgress, targetFinishProgres);

			_hud.SetLevelProgress(hudProgress);
		}
	}
}
