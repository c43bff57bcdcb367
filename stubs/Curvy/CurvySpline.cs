// Stand-in for Curvy (FluffyUnderware.Curvy, DevTools.Extensions): a spline through its child transforms, a controller moving along it, ForEach.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace FluffyUnderware.Curvy
{
    // The control points are the child transforms, in order; the curve is a Catmull-Rom through them, in world space.
    public class CurvySpline : MonoBehaviour
    {
        private const int StepsPerSegment = 10;

        /// <summary>
        /// The length is worked out again from the current child positions on every read, by adding
        /// up the chords of the sampled polyline. Moving a child therefore changes it at once.
        /// Curvy instead caches the spline's length and updates it when the spline is refreshed.
        /// </summary>
        public float Length
        {
            get
            {
                List<Vector3> line = Polyline();
                float length = 0f;
                for (int i = 1; i < line.Count; i++)
                {
                    length += Vector3.Distance(line[i - 1], line[i]);
                }
                return length;
            }
        }

        /// <summary>
        /// The point returned is in world space, built from the children's world positions. Curvy's
        /// interpolation methods give positions local to the spline by default. Here a distance
        /// past the length gives the last sampled point, and a spline with no children gives its
        /// own position.
        /// </summary>
        public Vector3 InterpolateByDistance(float distance)
        {
            List<Vector3> line = Polyline();
            if (line.Count == 0)
            {
                return transform.position;
            }
            for (int i = 1; i < line.Count; i++)
            {
                float step = Vector3.Distance(line[i - 1], line[i]);
                if (distance <= step)
                {
                    return step > 0f ? Vector3.LerpUnclamped(line[i - 1], line[i], distance / step) : line[i];
                }
                distance -= step;
            }
            return line[line.Count - 1];
        }

        private List<Vector3> Polyline()
        {
            var points = new List<Vector3>();
            for (int i = 0; i < transform.childCount; i++)
            {
                points.Add(transform.GetChild(i).position);
            }
            var line = new List<Vector3>();
            if (points.Count > 0)
            {
                line.Add(points[0]);
            }
            for (int i = 0; i + 1 < points.Count; i++)
            {
                Vector3 p0 = points[Mathf.Max(i - 1, 0)];
                Vector3 p1 = points[i];
                Vector3 p2 = points[i + 1];
                Vector3 p3 = points[Mathf.Min(i + 2, points.Count - 1)];
                for (int s = 1; s <= StepsPerSegment; s++)
                {
                    float t = s / (float)StepsPerSegment;
                    line.Add(0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (t * t)
                                     + (3f * p1 - p0 - 3f * p2 + p3) * (t * t * t)));
                }
            }
            return line;
        }
    }

    public class CurvySplineMoveEventArgs : System.EventArgs
    {
        public readonly CurvySpline Spline;
        public readonly float Position;

        public CurvySplineMoveEventArgs(CurvySpline spline, float position)
        {
            Spline = spline;
            Position = position;
        }
    }

    public class CurvySplineMoveEvent : UnityEvent<CurvySplineMoveEventArgs>
    {
    }

    public interface ICurvyMetadata
    {
    }
}

namespace FluffyUnderware.Curvy.Controllers
{
    public abstract class CurvyController : MonoBehaviour
    {
        // The stand-in's controllers only move their transform and never turn it.
        public enum OrientationModeEnum
        {
            None
        }
    }

    // Plays from Start when PlayAutomatically is set, moves Speed world units per second from the spline's start,
    // and at the end (a positive Speed reaching the spline's length) stops and raises OnEndReached once.
    public class SplineController : CurvyController
    {
        public CurvySpline Spline;
        public float Speed;
        public OrientationModeEnum OrientationMode;
        public bool PlayAutomatically = true;
        private float _position;
        private bool _playing;

        public CurvySplineMoveEvent OnEndReached { get; } = new CurvySplineMoveEvent();

        public void Play() => _playing = true;

        public void Stop() => _playing = false;

        private void Start()
        {
            if (PlayAutomatically)
            {
                Play();
            }
        }

        private void Update()
        {
            if (!_playing || Spline == null)
            {
                return;
            }
            float length = Spline.Length;
            _position = Mathf.Clamp(_position + Speed * Time.deltaTime, 0f, length);
            transform.position = Spline.InterpolateByDistance(_position);
            if (Speed > 0f && _position >= length)
            {
                Stop();
                OnEndReached.Invoke(new CurvySplineMoveEventArgs(Spline, _position));
            }
        }
    }
}

namespace FluffyUnderware.DevTools.Extensions
{
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, System.Action<T> action)
        {
            foreach (T item in source)
            {
                action(item);
            }
        }
    }
}
