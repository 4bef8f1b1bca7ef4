/*
 * Drives a quadratic Bezier path controller, made by reflection from its type name, along a
 * straight curve of three waypoints on y = 0, in steps of 0.1 s, to check repeating and pace.
 */
using System;
using BezierCurves;
using Microsoft.Xna.Framework;
using Xunit;

namespace IxsaNia.Tests
{
    public class BezierCurvesTests
    {
        /// <summary>
        /// Activator picks the constructor whose parameters match the types of args, so a wrong
        /// count or type throws MissingMethodException.
        /// </summary>
        static CurveMoveController QuadCurve(params object[] args)
        {
            return (CurveMoveController)Activator.CreateInstance(
                typeof(CurveMoveController).Assembly.GetType("BezierCurves.QuadBezierCurveController"), args);
        }

        // A straight curve: the control point halfway gives an even pace.
        static void AddLine(CurveMoveController mc, float fromX, float length)
        {
            mc.AddWayPoint(new Vector2(fromX, 0));
            mc.AddWayPoint(new Vector2(fromX + length / 2, 0));
            mc.AddWayPoint(new Vector2(fromX + length, 0));
        }

        /// <summary>
        /// Only X is returned, as every waypoint lies on y = 0; pos is passed by ref, so each call
        /// moves it on.
        /// </summary>
        static float Move(CurveMoveController mc, int times)
        {
            Vector2 pos = Vector2.Zero;
            for (int i = 0; i < times; i++)
                mc.GetNextPositionRotation(0.1f, ref pos);
            return pos.X;
        }

        [Fact]
        public void ARepeatingPathKeepsRepeatingWhenNoCountIsSet()
        {
            CurveMoveController mc = QuadCurve(100f, true);
            AddLine(mc, 0, 100);

            // 40 steps of 0.1 s at speed 100 cover 400, four times the 100-long line, so at least
            // three repeats.
            Move(mc, 40);
            Assert.False(mc.Finished);
            Assert.True(mc.NumTimesRepeated >= 3);
        }

        /// <summary>
        /// At speed 100, a sampled curve moves 10 a step of 0.1 s, from a starting point too.
        /// </summary>
        [Fact]
        public void SampledCurvesAreCrossedAtTheirSpeed()
        {
            CurveMoveController mc = QuadCurve(100f, false, new Vector2(1000, 0));
            AddLine(mc, 0, 100);
            mc.SampleCurves(10);
            float x = Move(mc, 3);
            // One step is measured after three; 0.1 s at 100 gives 10, with 0.5 either way for
            // sampling.
            Assert.InRange(Move(mc, 1) - x, 9.5f, 10.5f);
        }
    }
}
