/*
 * A UI graphic that shows one or more handles along a horizontal bar. Each handle places a fill
 * rect and a handle rect by anchors taken from its value, normalized between the bar's minimum and
 * maximum. Handles sit in a serialized list wrapper. OnEnable pushes the bar's range into every
 * handle and re-clamps its value. Callers address handles by string ID; IDs need not be unique, so
 * there are calls for the first match and for all matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using DRARITEC.PatrolQuest.Assets.Scripts.Utilities;
using DRARITEC.Generic.Monads;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Common
{
    [AddComponentMenu("UI/MultiProgressBar", 100)]
    [RequireComponent(typeof(RectTransform))]
    public class MultiProgressBar : Graphic, ICanvasElement
    {
        #region Public Methods

        /// <summary>
        /// Set value in Progress Bar.
        /// </summary>
        public void SetValue(string handleID, float value)
        {
            // With no handle list this is a silent no-op, as is an unknown ID.
            if(_handles == null)
                return;

            // Only the first handle with this ID, in list order, is changed.
            Handle targetHandle = _handles.FirstOrDefault(handle => handle.HandleID == handleID);

            if(targetHandle != null)
                targetHandle.Value = value;
        }

        /// <summary>
        /// Set value in several(all) progress bars. Since handles can be overlayed.
        /// </summary>
        public void SetValueForAll(string handleID, float value)
        {
            if(_handles == null)
                return;

            _handles.Where(handle => handle.HandleID == handleID).ForEach(handle => handle.Value = value);
        }

        /// <summary>
        /// Get first handle by id.
        /// </summary>
        public Handle GetHandle(string handleID)
        {
            if(_handles == null)
                return null;

            return _handles.FirstOrDefault(handle => handle.HandleID == handleID);
        }

        /// <summary>
        /// Get all handles by id.
        /// </summary>
        public IEnumerable<Handle> GetHandles(string handleID)
        {
            // With no handle list this returns null rather than an empty sequence, and the filter
            // runs lazily on each enumeration.
            if(_handles == null)
                return null;

            return _handles.Where(handle => handle.HandleID == handleID);
        }

        #endregion // Public Methods

        #region Unity Methods

        protected override void OnEnable()
        {
            base.OnEnable();

            // The range has to be pushed in here because a handle's MinValue and MaxValue are
            // auto-properties that Unity does not serialize; until then both are 0, and setting
            // Value to 0.7 would clamp it to 0.
            UpdateHandles();
        }

        #endregion // Unity Methods

        #region Private Methods

        private void UpdateHandles()
        {
            foreach(var handle in _handles)
            {
                handle.MinValue = _minValue;
                handle.MaxValue = _maxValue;
                // The stored value is re-clamped to the new range and the rects are repositioned.
                handle.OnValidate();
            }
        }

        #endregion // Private Methods

        #region Private Variables
        
        [ItemHeader("{0}", new string[] { "_handleID" })]
        [BackgroundColor("#aaff7a")]
        [Offset(20)]
        [SerializeField] private HandlesWrapper _handles;

        /// <summary>
        /// This is the range copied into every handle by UpdateHandles.
        /// </summary>
        [SerializeField] private float _minValue = 0;
        [SerializeField] private float _maxValue = 1;

        #endregion // Private Variables

        [Serializable]
        private class HandlesWrapper : AbstractListWrapper<Handle> { }

        #region Public Classes

        /// <summary>
        /// Data object, that handles rectables transform and value.
        /// </summary>
        [Serializable]
        public class Handle
        {
            #region Constructor

            /// <summary>
            /// Each handle built in code gets a new GUID as its ID, while serialized handles keep
            /// their stored _handleID.
            /// </summary>
            public Handle(RectTransform fillImageRect, RectTransform handleRect)
            {
                _fillImageRect = fillImageRect;
                _handleRect = handleRect;

                _handleID = Guid.NewGuid().ToString();
            }

            #endregion // Constructor


            #region Public Properties
            
            public string HandleID { get { return _handleID; } }
            
            /// <summary>
            /// Rect transform that handles visualization of progress visualization.
            /// </summary>
            public RectTransform FillImageRect { get { return _fillImageRect; } }

            /// <summary>
            /// Rect transform that handles visualization of handle visualization.
            /// </summary>
            public RectTransform HandleRect { get { return _handleRect; } }

            /// <summary>
            /// Minimum possible value.
            /// </summary>
            public float MinValue { private get; set; }

            /// <summary>
            /// Maximum possible value.
            /// </summary>
            public float MaxValue { private get; set; }

            /// <summary>
            /// Handle's value.
            /// </summary>
            public float Value
            {
                get { return _value; }
                set
                {
                    // The value is clamped to [MinValue, MaxValue] before the rects move, so
                    // out-of-range input sits at the nearest end.
                    _value = Mathf.Clamp(value, MinValue, MaxValue);

                    UpdateHandlePosition();
                }
            }
            #endregion // Public Properties

            #region Private Properties

            /// <summary>
            /// Normalized value, in [0,1] range.
            /// </summary>
            private float NormalizedValue { get { return (this.Value - this.MinValue) / (this.MaxValue - this.MinValue); } }

            #endregion // Private Properties



            #region Public Methods

            /// <summary>
            /// The stored value is clamped directly and the rects are moved, which gives the same
            /// result as the Value setter after a range change.
            /// </summary>
            public void OnValidate()
            {
                this._value = Mathf.Clamp(this._value, this.MinValue, this.MaxValue);

                this.UpdateHandlePosition();
            }

            #endregion // Public Methods

            #region Private Methods

            private void UpdateHandlePosition()
            {
                // Progress animation
                if(this._fillImageRect)
                {
                    // The fill stretches horizontally from anchor 0 to the normalized value and is
                    // pinned to the vertical center. With range 0..10 and value 2.5, the
                    // normalized value is 0.25, so the anchors run from (0, 0.5) to (0.25, 0.5).
                    Vector2 anchorMin = Vector2.zero;
                    Vector2 anchorMax = Vector2.one;

                    // y axis
                    anchorMin[1] = 0.5f;
                    anchorMax[1] = 0.5f;

                    // value by x axis
                    anchorMax[0] = NormalizedValue;

                    this._fillImageRect.anchorMin = anchorMin;
                    this._fillImageRect.anchorMax = anchorMax;
                }

                // Handle animation
                if(this._handleRect)
                {
                    // The handle's anchors collapse to one point at (normalized value, 0.5), so
                    // its pivot follows the fill's right edge.
                    Vector2 anchorMin = 0.5f * Vector2.one;
                    Vector2 anchorMax = 0.5f * Vector2.one;

                    // value by x axis
                    anchorMin[0] = NormalizedValue;
                    anchorMax[0] = NormalizedValue;

                    this._handleRect.anchorMin = anchorMin;
                    this._handleRect.anchorMax = anchorMax;
                }
            }

            #endregion // Private Methods

            #region Private Variables

            /// <summary>
            /// Unity serializes this ID, so handles set up in the editor keep their IDs between
            /// loads.
            /// </summary>
            [SerializeField] private string _handleID;
            [SerializeField] private RectTransform _fillImageRect;
            [SerializeField] private RectTransform _handleRect;
            [SerializeField] private float _value;

            #endregion // Private Variables
        }

        #endregion // Public Classes
    }
}
