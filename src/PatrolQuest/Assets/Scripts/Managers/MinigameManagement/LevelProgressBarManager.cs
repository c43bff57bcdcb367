/*
 * Tracks how far the character has moved toward each minigame stage and drives the HUD progress
 * bar. For each stage, AddMarker measures the road distance from the character to the next
 * minigame placeholder. It then attaches a RoadSegmentMarker to the segment under the character
 * and gives it the bar range for that stage. RemoveMarker closes the stage and adds its share to
 * the starting progress. Item positions on the bar start evenly spaced and are re-spaced over the
 * remaining stages as stages pass. OnTargetReached and SetTargetOffsetX read _marker, so they need
 * a marker that has been added and not yet removed.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement
{
    using System.Collections.Generic;
    using System.Linq;
    using Configs;
    using Locations;
    using UIManagement;
    using UIManagement.Controllers.GameUI.HUD.Common;
    using UniRx;
    using global::UnityDI;
    using UnityEngine;

    public class LevelProgressBarManager
    {
        [Dependency]
        public GlobalConfig GlobalConfig { private get; set; }

        [Dependency]
        public LocationManagement.LocationManager LocationManager { private get; set; }

        [Dependency]
        public UIManager UIManager { private get; set; }
        
        /// <summary>
        /// Added to the current road segment by AddMarker and destroyed by RemoveMarker; it is null
        /// between the two calls.
        /// </summary>
        private RoadSegmentMarker _marker;

        /// <summary>
        /// _startProgress is the bar fraction already earned by passed stages; _additionalProgress
        /// is the share the current stage adds, kept so RemoveMarker can add it to the start.
        /// </summary>
        private float _startProgress;
        private float _additionalProgress;

        private int _passedStages;

        private GameHUD _hud;
        /// <summary>
        /// Bar positions of stage items as fractions of the bar; entries from _passedStages onward
        /// are re-spaced in AddMarker.
        /// </summary>
        private List<float> _itemPositions;
        /// <summary>
        /// Stage numbers whose items have icons, mapped to _itemPositions[index - 1] for the HUD.
        /// </summary>
        private List<int> _rewardItemIndices;

        /// <summary>
        /// Throws while no marker is active, since it reads through _marker.
        /// </summary>
        public IObservable<Unit> OnTargetReached => this._marker.OnTargetReached;

        /// <summary>
        /// Keeps the reward indices and fills _itemPositions with multiples of 1/totalStages,
        /// starting one step in.
        /// </summary>
        public void InitItemPositions(List<int> rewardItemIndices, int totalStages)
        {
            this._rewardItemIndices = rewardItemIndices;
            this._itemPositions = new List<float>();
            var stages = (float)totalStages;
            var stageStep = 1f / stages;

            for (var i = stageStep; i < stages; i += stageStep)
            {
                this._itemPositions.Add(i);
            }
        }

        public void SetItemIcons(List<Sprite> icons)
        {
            // The HUD window is looked up once and cached; AddMarker uses the same lazy lookup.
            if (this._hud == null)
            {
                this._hud = this.UIManager.GetWindow<GameHUD>();
            }

            this._hud.SetItemIcons(icons);
        }

        public void AddMarker(Vector3 characterSlotsHolderPosition, int totalStages)
        {
            var stagesLeft = totalStages - this._passedStages;

            if (stagesLeft <= 0)
            {
                return;
            }

            // The unfilled part of the bar is split evenly over the remaining stages. For example,
            // _startProgress 0.25 with 3 stages left gives 0.25 per stage.
            var additionalProgress = (1f - this._startProgress) / stagesLeft;
            this._additionalProgress = additionalProgress;
            
            var currentSegment = this.GetCurrentRoadSegment(characterSlotsHolderPosition);
            var totalTargetLength = this.CalculateTotalLength(characterSlotsHolderPosition, out var offsetDelta);
            // The marker lives on the segment under the character and receives the character's x,
            // the road distance to the target, the width of the whole road and the stage's
            // progress range.
            this._marker = currentSegment.gameObject.AddComponent<RoadSegmentMarker>();
            this._marker.Init(characterSlotsHolderPosition.x, totalTargetLength, offsetDelta, this._startProgress, additionalProgress);

            if (this._itemPositions != null && this._itemPositions.Count > 0)
            {
                // Once stages have passed, later items are re-spaced from the last passed item's
                // position. Example: base 0.25 with 3 stages left gives a step of 0.25, so items 1
                // and 2 move to 0.5 and 0.75.
                if (this._passedStages > 0)
                {
                    var basePosition = this._itemPositions[this._passedStages - 1];
                    var progressLeft = 1f - basePosition;
                    var stageStep = progressLeft / stagesLeft;

                    for (var i = this._passedStages; i < this._itemPositions.Count; i++)
                    {
                        this._itemPositions[i] = basePosition + stageStep * (i - this._passedStages + 1);
                    }
                }

                if (this._hud == null)
                {
                    this._hud = this.UIManager.GetWindow<GameHUD>();
                }

                // Reward indices are 1-based stage numbers, hence index - 1.
                this._hud.SetItemPositionsOnBar(this._rewardItemIndices.Select(index => this._itemPositions[index - 1]).ToList());
            }
        }
        
        public void RemoveMarker()
        {
            // Adding this stage's share to the start makes the next AddMarker split only what is
            // left of the bar.
            this._startProgress += this._additionalProgress;
            this._passedStages++;
            // Only the marker component is destroyed; the road segment's object stays.
            Object.Destroy(this._marker);
            this._marker = null;
        }

        public void SetTargetOffsetX(float offsetX)
        {
            this._marker.SetTargetOffsetX(offsetX);
        }

        /// <summary>
        /// Walks the sorted segments rightward from the character's segment, wrapping to the
        /// leftmost when the list ends, so the road acts as a loop. It sums the full widths of
        /// crossed segments until the trigger segment has been passed SegmentsBetweenMinigames
        /// times and the target segment is then reached. For the start and end segments, only the
        /// partial distances inside them are added. offsetDelta receives the combined width of all
        /// segments.
        /// </summary>
        private float CalculateTotalLength(Vector3 characterSlotsHolderPosition, out float offsetDelta)
        {
            var segments = this.GetAllRoadSegments();
            var targetSegment = this.GetTargetRoadSegment();
            var triggerSegment = this.GetTriggerRoadSegment();
            var currentSegment = this.GetCurrentRoadSegment(characterSlotsHolderPosition);

            var targetTransform = targetSegment.GetComponentInChildren<MinigameContainer>(true).MinigamePlaceholder;
            var segmentsBeforeTarget = this.GlobalConfig.SegmentsBetweenMinigames;

            offsetDelta = segments.Sum(segm => segm.bounds.size.x);

            var targetDistance = 0f;

            // Distance from the character to the right edge of its segment.
            var currentSegmentDistance = currentSegment.bounds.extents.x + currentSegment.bounds.center.x - characterSlotsHolderPosition.x;
            // Distance from the target segment's left edge to the minigame placeholder.
            var targetSegmentDistance = targetTransform.position.x - (targetSegment.bounds.center.x - targetSegment.bounds.extents.x);

            var enumerator = segments.GetEnumerator();

            while (enumerator.MoveNext())
            {
                if (enumerator.Current == currentSegment)
                {
                    targetDistance += currentSegmentDistance;
                    break;
                }
            }

            var success = false;

            while (!success)
            {
                if (!enumerator.MoveNext())
                {
                    // Wrapping restarts the walk at the leftmost segment.
                    enumerator.Reset();
                    enumerator.MoveNext();
                }

                var current = enumerator.Current;

                if (segmentsBeforeTarget > 0)
                {
                    if (current == triggerSegment)
                    {
                        segmentsBeforeTarget--;
                    }
                }
                else if (current == targetSegment)
                {
                    targetDistance += targetSegmentDistance;
                    success = true;
                }

                if (!success)
                {
                    targetDistance += current.bounds.size.x;
                }
            }

            return targetDistance;
        }

        /// <summary>
        /// Returns the last segment whose horizontal span contains x, so on a shared edge the
        /// right-hand one wins because segments are sorted by center. Returns null if no segment
        /// contains x.
        /// </summary>
        private SpriteRenderer GetCurrentRoadSegment(Vector3 characterSlotsHolderPosition)
        {
            SpriteRenderer segment = null;

            foreach (var c in this.GetAllRoadSegments())
            {
                var bounds = c.bounds;
                var leftBound = bounds.center.x - bounds.extents.x;
                var rightBound = bounds.center.x + bounds.extents.x;

                if (leftBound <= characterSlotsHolderPosition.x && characterSlotsHolderPosition.x <= rightBound)
                {
                    segment = c;
                }
            }

            return segment;
        }

        /// <summary>
        /// The first segment from the left with a MinigameContainer among its children, inactive
        /// ones included.
        /// </summary>
        private SpriteRenderer GetTargetRoadSegment()
        {
            return this.GetAllRoadSegments().First(segment => segment.GetComponentInChildren<MinigameContainer>(true) != null);
        }

        private SpriteRenderer GetTriggerRoadSegment()
        {
            return this.GetAllRoadSegments().First(segment => segment.GetComponentInChildren<EmptySegmentTrigger>(true) != null);
        }
        
        private IEnumerable<SpriteRenderer> GetAllRoadSegments()
        {
            // Sorting by center x gives left-to-right order, which the walk in
            // CalculateTotalLength relies on.
            return this.LocationManager.GetAllRoadSegments().OrderBy(segment => segment.bounds.center.x).ToList();
        }
    }
}
