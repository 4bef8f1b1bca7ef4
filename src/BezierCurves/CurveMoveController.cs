/*
 * Moves a point along a chain of curves built from waypoints, returning one position per frame.
 * Callers add waypoints with AddWayPoint, may call SampleCurves to measure each curve, then call
 * GetNextPositionRotation each frame with the elapsed time. The step in the curve parameter per
 * frame is Speed times elapsed time divided by the curve's length, so the distance covered per
 * second tracks Speed whatever the curve's size. When the parameter passes 1 the controller loads
 * the next group of NumPointsPerCurve waypoints, wrapping to the first when Repeat is set, until
 * Finished. Subclasses supply the curve formula through GetNextCurvePosition.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace BezierCurves
{
    public abstract class CurveMoveController
    {
        private float currentDistance;
        private Vector2 nextPos;
        private float stepCount;
        private float stepSize;
        private bool finished;

        protected abstract int NumPointsPerCurve { get; }
        /// <summary>
        /// Waypoints in the order added; 40 is only the starting capacity. Each consecutive run of
        /// NumPointsPerCurve points forms one curve, and no point is shared between curves.
        /// </summary>
        private List<Vector2> points = new List<Vector2>(40);
        private List<Vector2> currentPoints = new List<Vector2>(40);
        /// <summary>
        /// One measured length per curve, filled by SampleCurves; while it is empty, a curve's
        /// length falls back to the straight distance from its first to its last point.
        /// </summary>
        private List<float> curveLengths = new List<float>(40);
        /// <summary>
        /// Index in points of the current curve's first waypoint; -1 means movement hasn't started,
        /// and the next GetNextPositionRotation call loads curve 0.
        /// </summary>
        private int currentPointIndex = -1;
        bool isWaypointReached = false;
        public bool IsWaypointReached { get { return isWaypointReached; } }

        public CurveMoveController()
        {
            Init();
        }
        public void Init()
        {
            finished = false;
            currentPointIndex = -1;
            currentDistance = 0;
            // -1: a repeating path repeats forever unless NumTimesToRepeat is set after Init.
            NumTimesToRepeat = -1;
            nextPos = Vector2.Zero;
            stepCount = 0;
            stepSize = 0;
            repeat = false;
            numTimesRepeated = 0;
            speed = 0;
            startingPoint = Vector2.Zero;
            time = 0;
            isWaypointReached = false;

            points.Clear();
            currentPoints.Clear();
            curveLengths.Clear();
        }
        public CurveMoveController(float speed, bool repeat)
        {
            Init(speed, repeat);
        }
        public void Init(float speed, bool repeat)
        {
            Init();
            this.speed = speed;
            this.repeat = repeat;
        }

        public CurveMoveController(float speed, bool repeat, Vector2 startingPoint)
            : this(speed, repeat)
        {
            Init(speed, repeat, startingPoint);
        }
        public void Init(float speed, bool repeat, Vector2 startingPoint)
        {
            Init(speed, repeat);
            this.startingPoint = startingPoint;
        }

        private bool GetNextSetOfSamplePoints()
        {
            currentPointIndex += NumPointsPerCurve;

            if (!ValidateCurrentPoint())
            {
                return false;
            }

            SetCurrentPoints();

            return true;
        }


        /// <summary>
        /// Measures each curve by summing numSamples chords, e.g. numSamples 4 goes from the first
        /// waypoint through times 0.25, 0.5, 0.75 and 1. It walks currentPointIndex through the
        /// curves itself, so position is reset before and after; call it once all waypoints are
        /// added.
        /// </summary>
        public void SampleCurves(int numSamples)
        {
            float time = 0;
            float curveLength = 0;
            float sampleLength = 0;
            Vector2 prevPosition = Vector2.Zero;
            Vector2 newPosition = Vector2.Zero;

            ResetPosition();
            curveLengths.Clear();

            currentPointIndex = 0;
            if (!ValidateCurrentPoint())
            {
                ResetPosition();
                return;
            }

            do
            {
                SetCurrentPoints();
                sampleLength = 0;
                time = 0;
                // The first chord starts at the curve's first waypoint, offset by StartingPoint
                // like the sampled points.
                prevPosition = GetWayPoint(currentPointIndex);
                for (int i = 0; i < numSamples; i++)
                {
                    time += 1f / numSamples;

                    newPosition = GetNextCurvePosition(time, currentPoints);

                    curveLength = Vector2.Distance(newPosition, prevPosition);

                    sampleLength += curveLength;
                    prevPosition = newPosition;
                }
                curveLengths.Add(sampleLength);
            }
            while (GetNextSetOfSamplePoints());

            ResetPosition();
        }
        private Vector2 GetWayPoint(int n)
        {
            return points[n] + StartingPoint;
        }
        /// <summary>
        /// CurrentSampleIndex turns the first-point index into a curve number, e.g. with three
        /// points per curve, index 6 reads curveLengths[2].
        /// </summary>
        private void SetCurrentDistance()
        {
            if (isSampled)
                currentDistance = curveLengths[CurrentSampleIndex];
            else
                currentDistance = Vector2.Distance(currentPoints[0], currentPoints[NumPointsPerCurve - 1]);
        }

        private void SetCurrentPoints()
        {
            currentPoints.Clear();
            for (int i = 0; i < NumPointsPerCurve; i++)
            {
                currentPoints.Add(GetWayPoint(currentPointIndex + i));
            }
        }

        /// <summary>
        /// True when the curve starting at currentPointIndex has all its points. With three points
        /// per curve and 7 waypoints, index 3 passes (5 &lt; 7) and index 6 fails, so a leftover
        /// seventh point is never used.
        /// </summary>
        private bool ValidateCurrentPoint()
        {
            return currentPointIndex + (NumPointsPerCurve - 1) < points.Count;
        }
        /// <summary>
        /// For a 200-unit curve, Speed 100 and 0.02 s elapsed, stepCount is 200 / 2 = 100 frames
        /// and stepSize 0.01.
        /// </summary>
        private void CalculateStepCountAndSize(float elapsedTime)
        {
            stepCount = currentDistance / (Speed * elapsedTime);
            stepSize = 1f / stepCount;
        }
        private void IncrementTime()
        {
            time += stepSize;
        }
        /// <summary>
        /// With NumTimesToRepeat 3 it wraps while numTimesRepeated is 0 and 1, so the path runs
        /// three times in all before finished is set; -1 wraps forever.
        /// </summary>
        private bool GetNextSetOfPoints()
        {
            currentPointIndex += NumPointsPerCurve;

            if (!ValidateCurrentPoint())
            {
                if (Repeat)
                {
                    if (NumTimesToRepeat == -1 || numTimesRepeated < NumTimesToRepeat - 1)
                    {
                        currentPointIndex = 0;
                        if (!ValidateCurrentPoint())
                            finished = true;
                        else
                        {
                            SetCurrentPoints();
                            SetCurrentDistance();
                            numTimesRepeated++;
                        }
                    }
                    else
                        finished = true;
                }
                else
                    finished = true;
            }
            else
            {
                SetCurrentPoints();
                SetCurrentDistance();
            }

            return finished;
        }

        /// <summary>
        /// Returns false only when the path finished on an earlier call; on the call that finishes
        /// it still returns true, with outPos repeating the previous position.
        /// </summary>
        public bool GetNextPositionRotation(float elapsedTime, ref Vector2 outPos)
        {
            if (finished)
                return false;

            if (currentPointIndex == -1)
            {
                currentPointIndex = 0;
                if (!ValidateCurrentPoint())
                {
                    finished = true;
                    return false;
                }
                SetCurrentPoints();
                SetCurrentDistance();
            }

            if (time >= 1)
            {
                // Subtracting 1 instead of zeroing carries the overshoot into the next curve, e.g.
                // time 1.03 starts it at 0.03. IsWaypointReached is true only for this call.
                time--;
                isWaypointReached = true;
                GetNextSetOfPoints();
            }
            else
            {
                isWaypointReached = false;
            }

            if (!finished)
            {
                CalculateStepCountAndSize(elapsedTime);
                IncrementTime();
                nextPos = GetNextCurvePosition(time, currentPoints);
            }

            outPos = nextPos;

            return true;
        }
        public bool Finished { get { return finished; } }

        private int CurrentSampleIndex { get { return currentPointIndex / NumPointsPerCurve; } }
        private bool isSampled { get { return curveLengths.Count > 0; } }
        /// <summary>
        /// Rewinds to the start of the path but keeps the waypoints and measured lengths, so
        /// sampling need not be repeated.
        /// </summary>
        public void ResetPosition()
        {
            finished = false;
            currentPointIndex = -1;
            time = 0;
            numTimesRepeated = 0;
        }

        bool repeat = false;
        public bool Repeat { get { return repeat; } set { repeat = value; } }

        int numTimesRepeated = 0;
        public int NumTimesRepeated { get { return numTimesRepeated; } }

        int numTimesToRepeat = -1;
        public int NumTimesToRepeat { get { return numTimesToRepeat; } set { numTimesToRepeat = value; } }


        float speed;
        public float Speed { get { return speed; } set { speed = value; } }

        Vector2 startingPoint;
        public Vector2 StartingPoint { get { return startingPoint; } set { startingPoint = value; } }


        public void AddWayPoint(Vector2 waypoint)
        {
            points.Add(waypoint);
        }

        protected virtual Vector2 GetNextCurvePosition(float time, List<Vector2> currentPoints)
        {
            return Vector2.Zero;
        }
        float time;

    }
}
