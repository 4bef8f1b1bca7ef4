/*
 * Fills in the two hooks CurveMoveController overrides: two points per curve, and a position that
 * lerps between them by the curve time.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace BezierCurves
{
    class LinearBezierCurveController : CurveMoveController
    {
        const int NUM_POINTS = 2;

        public LinearBezierCurveController() : base()
        {
        }

        public LinearBezierCurveController(float speed, bool repeat)
            : base(speed, repeat)
        {
        }

        public LinearBezierCurveController(float speed, bool repeat, Vector2 startingPoint)
            : base(speed, repeat, startingPoint)
        {
        }


        protected override int NumPointsPerCurve
        {
            get { return NUM_POINTS; }
        }


        protected override Vector2 GetNextCurvePosition(float time, List<Vector2> currentPoints)
        {
            // Reads only the first two points, so the list must hold at least two.
            return LinearBezierCurve(currentPoints[0], currentPoints[1], time);
        }

        Vector2 LinearBezierCurve(Vector2 pos1,
                                Vector2 pos2,
                                    float t)
        {
            //LERP stuff!
            //np = p1 + (p2 - p1) * displacement


            return pos1 + (pos2 - pos1) * t;

        }

    }
}
