/*
 * Drives KickSprite through Update alone, with no game running, to check how its modes finish. A
 * sprite is first set up with Init and then with one of the InitMode calls, and each Step passes
 * an elapsed time and a fixed screen rectangle. The first test reuses one sprite, as a pool would,
 * to show that Init clears what the earlier use left behind.
 */
using System;
using System.Collections.Generic;
using BezierCurves;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace IxsaNia.Tests
{
    public class KickSpriteTests
    {
        static readonly Rectangle screen = new Rectangle(0, 0, 1280, 720);

        /// <summary>
        /// Each update carries the given elapsed time and a total time of zero, so only the elapsed
        /// time moves the sprite on.
        /// </summary>
        static void Step(KickSprite ks, double seconds, int times = 1)
        {
            for (int i = 0; i < times; i++)
                ks.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds)), screen);
        }

        // As TransientSprites adds a text sprite (a floating score).
        static KickSprite TextSprite(Vector2 pos)
        {
            KickSprite ks = new KickSprite();
            ks.Init(null, pos, new Point(0, 0), 0, new Point(0, 0), new Point(1, 2), Vector2.Zero, 0, "", 0, false);
            ks.Text = "100";
            return ks;
        }

        [Fact]
        public void InitResetsAPooledSpriteAndAnExplosionFinishesAfterItsFrames()
        {
            KickSprite ks = TextSprite(Vector2.Zero);
            // An empty font that is not null, so the test can tell whether the later Init clears
            // it.
            ks.SpriteFont = new SpriteFont(null, new List<Rectangle>(), new List<Rectangle>(), new List<char>(), 0, 0, new List<Vector3>(), null);
            ks.InitModeFadeToFinish(255, 0f, 0f);
            // A single 0.02 s step takes the full 255 off the alpha, so the fade finishes at once.
            Step(ks, 0.02);
            Assert.True(ks.IsFinished);

            // Taken from the pool again as a small explosion (5x5 sheet, 25 frames).
            ks.Init(null, Vector2.Zero, new Point(10, 10), 0, new Point(0, 0), new Point(5, 5), Vector2.Zero, 16, "", 0, false);
            ks.NumFramesToAnimate = 25;
            Assert.False(ks.IsFinished);
            // Init puts the mode, alpha, font and text back to their defaults, so nothing from the
            // floating score carries over into the explosion.
            Assert.Equal(KickSprite.mode.animateToFinish, ks.Mode);
            Assert.Equal(255, ks.Colour.A);
            Assert.Null(ks.SpriteFont);
            Assert.Null(ks.Text);

            // At 0.02 s a step, 24 updates leave the explosion running and the 25th ends it,
            // matching the 25 frames set above.
            Step(ks, 0.02, 24);
            Assert.False(ks.IsFinished);
            Step(ks, 0.02);
            Assert.True(ks.IsFinished);
        }

        [Fact]
        public void FadeWaitsForItsDelayThenDropsByTheIncrementAndFinishesAtZero()
        {
            KickSprite ks = TextSprite(Vector2.Zero);
            ks.InitModeFadeToFinish(100, 0.05f, 0.1f);

            // After two 0.06 s steps the alpha is still 255. Each later step takes 100 off, giving
            // 155 and then 55, and the next step ends at 0 instead of going negative, which
            // finishes the fade.
            Step(ks, 0.06, 2);
            Assert.Equal(255, ks.Colour.A);
            Step(ks, 0.06);
            Assert.Equal(155, ks.Colour.A);
            Step(ks, 0.06);
            Assert.Equal(55, ks.Colour.A);
            Assert.False(ks.IsFinished);
            Step(ks, 0.06);
            Assert.Equal(0, ks.Colour.A);
            Assert.True(ks.IsFinished);
        }

        [Fact]
        public void MoveAndFadeMovesAfterItsDelayStopsAtTheDistanceThenFades()
        {
            KickSprite ks = TextSprite(new Vector2(100, 100));
            ks.InitModeMoveAndFadeToFinish(new Vector2(0, -100), new Vector2(0, -20), 255, 0f, 0.35f, 0.1f);

            // The first 0.1 s step does not move the sprite.
            Step(ks, 0.1);
            Assert.Equal(new Vector2(100, 100), ks.Position);
            // After three more steps the sprite is 20 pixels above its start and has stopped
            // there, still fully opaque.
            Step(ks, 0.1, 3);
            Assert.Equal(new Vector2(100, 80), ks.Position);
            Assert.Equal(255, ks.Colour.A);
            Assert.False(ks.IsFinished);
            // The next step finishes the sprite without moving it any further.
            Step(ks, 0.1);
            Assert.True(ks.IsFinished);
            Assert.Equal(new Vector2(100, 80), ks.Position);
        }

        [Fact]
        public void MoveToFinishFinishesWhenItsMoveControllerDoes()
        {
            // As PowerUpBalls sets up a ball: a looping 32-frame sheet on a curve.
            CurveMoveController mc = (CurveMoveController)Activator.CreateInstance(
                typeof(CurveMoveController).Assembly.GetType("BezierCurves.QuadBezierCurveController"));
            // Three waypoints give one quadratic curve from (0, 0) up through (50, -50) and down
            // to (100, 0).
            mc.Init(500f, false);
            mc.AddWayPoint(new Vector2(0, 0));
            mc.AddWayPoint(new Vector2(50, -50));
            mc.AddWayPoint(new Vector2(100, 0));

            KickSprite ks = new KickSprite();
            ks.Init(null, Vector2.Zero, new Point(10, 10), 0, new Point(0, 0), new Point(4, 8), Vector2.Zero, 16, "", 0, false);
            ks.NumFramesToAnimate = 1;
            ks.MoveController = mc;
            ks.Mode = KickSprite.mode.moveToFinish;
            ks.InitModeMoveToFinish(Vector2.Zero, Vector2.Zero, 0f);

            int steps = 0;
            // The cap of 100 steps stops the loop from spinning forever if the controller never
            // finishes.
            while (!mc.Finished && steps < 100)
            {
                Step(ks, 0.02);
                // On every step the sprite's finished state matches the controller's, so the
                // sprite finishes on the same update as the curve.
                Assert.Equal(mc.Finished, ks.IsFinished);
                steps++;
            }
            Assert.True(ks.IsFinished);
            // More than two steps means the matching check also ran while both were still
            // unfinished.
            Assert.True(steps > 2);
        }
    }
}
