/*
 * Makes the curve controller follow quadratic Bézier curves: each curve takes three consecutive
 * waypoints, and positions come from the quadratic Bézier formula over them.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace BezierCurves
{
    class QuadBezierCurveController : CurveMoveController
    {
        const int NUM_POINTS = 3;

        public QuadBezierCurveController()
        {
        }
        public QuadBezierCurveController(float speed, bool repeat)
            : base(speed, repeat)
        {
        }
        public QuadBezierCurveController(float speed, bool repeat, Vector2 startingPoint)
            : base(speed, repeat, startingPoint)
        {
        }

        protected override int NumPointsPerCurve
        {
            get { return NUM_POINTS; }
        }

        protected override Vector2 GetNextCurvePosition(float time, List<Vector2> currentPoints)
        {
            return QuadBezierCurve(currentPoints[0], currentPoints[1], currentPoints[2], time);
        }

        private Vector2 QuadBezierCurve(Vector2 position1, Vector2 position2, Vector2 position3, float t)
        {
            // At t = 0 this gives position1 and at t = 1 position3; at t = 0.5 the weights are
            // 0.25, 0.5 and 0.25, so the middle point pulls the curve toward itself without it
            // passing through that point.
            return (1f - t) * (1f - t) * position1 + 2f * t * (1f - t) * position2 + t * t * position3;
        }
    }
}
