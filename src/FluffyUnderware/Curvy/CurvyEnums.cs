using System;
using UnityEngine;

namespace FluffyUnderware.Curvy
{
    /// <summary>
    /// The untyped form returns object, so callers can interpolate metadata without knowing its
    /// value type.
    /// </summary>
    public interface ICurvyInterpolatableMetadata : ICurvyMetadata
    {
        /// <summary>
        /// Get the Value
        /// </summary>
        object Value { get; }

        /// <summary>
        /// Interpolate between this and another metadata
        /// </summary>
        object InterpolateObject(ICurvyMetadata b, float f);

    }

    /// <summary>
    /// The typed variant inherits the untyped one, so implementers provide both Interpolate and
    /// InterpolateObject.
    /// </summary>
    public interface ICurvyInterpolatableMetadata<U> : ICurvyMetadata, ICurvyInterpolatableMetadata
    {
        /// <summary>
        /// Interpolate between this and another metadata
        /// </summary>
        U Interpolate(ICurvyMetadata b, float f);
    }

    /// <summary>
    /// How a spline's end should be handled
    /// </summary>
    public enum CurvyClamping
    {
        Clamp,
        Loop,
        PingPong
    }

    /// <summary>
    /// How a segment or spline is interpolated
    /// </summary>
    public enum CurvyInterpolation
    {
        Linear,
        CatmullRom,
        TCB,
        Bezier
    }

    /// <summary>
    /// How to orientate a spline
    /// </summary>
    public enum CurvyOrientation
    {
        None,
        Dynamic,
        Static
    }

    /// <summary>
    /// How to swirl the orientations
    /// </summary>
    public enum CurvyOrientationSwirl
    {
        None,
        Segment,
        AnchorGroup,
        AnchorGroupAbs
    }

    /// <summary>
    /// The curve's plane
    /// </summary>
    public enum CurvyPlane
    {
        XY,
        XZ,
        YZ
    }

    /// <summary>
    /// Specify how to interpret a position value
    /// </summary>
    public enum CurvyPositionMode
    {
        Relative,
        WorldUnits
    }

    public enum CurvyRepeatingOrderEnum
    {
        Random,
        Row
    }

    /// <summary>
    /// When to calculate the spline
    /// </summary>
    public enum CurvyUpdateMethod
    {
        Update,
        LateUpdate,
        FixedUpdate
    }

    /// <summary>
    /// Handle a segment's connection heading
    /// </summary>
    public enum ConnectionHeadingEnum
    {
        /// <summary>
        /// Minus, Sharp and Plus map to -1, 0 and 1, which can serve as a sign. Auto is 2, outside
        /// that range.
        /// </summary>
        Minus = -1,
        Sharp = 0,
        Plus = 1,
        Auto = 2
    }

    /// <summary>
    /// Determine linear/length based bezier mode
    /// </summary>
    public enum CurvyBezierModeEnum{None=0, Direction=1, Length=2, Connections=4}
}
