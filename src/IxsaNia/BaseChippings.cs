/*
 * Spawns four small debris sprites at a point and flies each along a three-waypoint quadratic
 * Bezier path: out from the spawn point, through a raised middle waypoint, down to the bottom edge
 * of the client rectangle. Add takes a curve controller and a sprite from two pools and links them
 * through MoveController. Update advances each sprite until its controller reports Finished, then
 * drops the pair from the live list and returns both objects to their pools. Draw renders whatever
 * is still live. LoadContent has to run before Add so the sprites are initialised with the loaded
 * texture rather than an unset one.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BezierCurves;
using ResourcePool;

namespace IxsaNia
{
    public class BaseChippings
    {
        private List<AutomatedSprite> chippings = new List<AutomatedSprite>(64);
        private Pool<AutomatedSprite> chippingsPool = new Pool<AutomatedSprite>(null, PoolConstants.chippingsCapacity, true);
        /// <summary>
        /// Scratch list reused every frame so that finished sprites are collected during the loop
        /// and removed only afterwards.
        /// </summary>
        private List<AutomatedSprite> chippingsToRemove = new List<AutomatedSprite>(20);
        private Pool<QuadBezierCurveController> curvePool = new Pool<QuadBezierCurveController>(null, PoolConstants.curveControllerCapacity, true);
        /// <summary>
        /// Base path speed for the two wide, low chips; the two high-arcing chips use 100 less.
        /// </summary>
        private float speed = 800f;
        private Point dimensions = new Point(6, 6);
        private Rectangle clientRect;
        private Game theGame;
        /// <summary>
        /// Static, so one LoadContent call serves every instance, and any later call replaces the
        /// texture for all of them.
        /// </summary>
        private static Texture2D texture;
        private Random rnd = new Random();
        public BaseChippings(Rectangle clientRect, Game theGame)
        {
            this.clientRect = clientRect;
            this.theGame = theGame;
        }

        public void Add(Vector2 pos)
        {
            QuadBezierCurveController curveController = curvePool.New("BaseChipping");
            curveController.Init(speed, false);
            // A random 0 to 99 that widens the horizontal spread, for example pos.X = 400 and val
            // = 30 give waypoints at x = 400, 530 and 630.
            int val = rnd.Next(100);
            curveController.AddWayPoint(new Vector2(pos.X, pos.Y));
            curveController.AddWayPoint(new Vector2(pos.X + 100 + val, pos.Y - 50));
            // The end waypoint's y is the client height, so the chip finishes at the bottom of the
            // play area.
            curveController.AddWayPoint(new Vector2(pos.X + 200 + val, clientRect.Height));
            AutomatedSprite sprite = chippingsPool.New("BaseChipping");
            sprite.Init(texture, pos, dimensions, 0, new Point(0, 0), new Point(1, 1), Vector2.Zero, 0, "", 0);
            sprite.LayerDepth = SpriteConstants.chippingsLayerDepth;
            sprite.MoveController = curveController;
            chippings.Add(sprite);

            // Mirror of the first chip: the same shape with its x offsets negated so it flies
            // left.
            curveController = curvePool.New("BaseChipping MC");
            curveController.Init(speed, false);
            val = rnd.Next(100);
            curveController.AddWayPoint(new Vector2(pos.X, pos.Y));
            curveController.AddWayPoint(new Vector2(pos.X - 100 - val, pos.Y - 50));
            curveController.AddWayPoint(new Vector2(pos.X - 200 - val, clientRect.Height));
            sprite = chippingsPool.New("BaseChipping");
            sprite.Init(texture, pos, dimensions, 0, new Point(0, 0), new Point(1, 1), Vector2.Zero, 0, "", 0);
            sprite.LayerDepth = SpriteConstants.chippingsLayerDepth;
            sprite.MoveController = curveController;
            chippings.Add(sprite);

            // Higher arc (300 up instead of 50), a narrower spread and a slower speed than the
            // first pair.
            curveController = curvePool.New("BaseChipping MC");
            curveController.Init(speed - 100, false);
            val = rnd.Next(100);
            curveController.AddWayPoint(new Vector2(pos.X, pos.Y));
            curveController.AddWayPoint(new Vector2(pos.X + 50 + val, pos.Y - 300));
            curveController.AddWayPoint(new Vector2(pos.X + 160 + val, clientRect.Height));
            sprite = chippingsPool.New("BaseChipping");
            sprite.Init(texture, pos, dimensions, 0, new Point(0, 0), new Point(1, 1), Vector2.Zero, 0, "", 0);
            sprite.LayerDepth = SpriteConstants.chippingsLayerDepth;
            sprite.MoveController = curveController;
            chippings.Add(sprite);

            // Mirror of the third chip, flying left.
            curveController = curvePool.New("BaseChipping MC");
            curveController.Init(speed - 100, false);
            val = rnd.Next(100);
            curveController.AddWayPoint(new Vector2(pos.X, pos.Y));
            curveController.AddWayPoint(new Vector2(pos.X - 50 - val, pos.Y - 300));
            curveController.AddWayPoint(new Vector2(pos.X - 160 - val, clientRect.Height));
            sprite = chippingsPool.New("BaseChipping");
            sprite.Init(texture, pos, dimensions, 0, new Point(0, 0), new Point(1, 1), Vector2.Zero, 0, "", 0);
            sprite.LayerDepth = SpriteConstants.chippingsLayerDepth;
            sprite.MoveController = curveController;
            chippings.Add(sprite);

        }
        public void LoadContent()
        {
            texture = theGame.Content.Load<Texture2D>("images\\basechipping");
        }

        public virtual void Update(GameTime gameTime)
        {
            // Cleared here rather than after the removal loop, so it only ever holds this frame's
            // finished sprites.
            chippingsToRemove.Clear();

            foreach (AutomatedSprite chipping in chippings)
            {
                // A finished chip is not updated again; it is queued for removal and is gone
                // before the next Draw.
                if (chipping.MoveController.Finished)
                {
                    chippingsToRemove.Add(chipping);
                }
                else
                {
                    chipping.Update(gameTime, clientRect);
                }

            }

            // Removal waits until enumeration of chippings is over, because changing a List while
            // a foreach walks it throws InvalidOperationException.
            foreach (AutomatedSprite removeChipping in chippingsToRemove)
            {
                chippings.Remove(removeChipping);
                chippingsPool.Return(removeChipping);
                // The cast holds because Add only ever assigns QuadBezierCurveController instances
                // as MoveController.
                curvePool.Return((QuadBezierCurveController)removeChipping.MoveController);
            }

        }

        public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            foreach (AutomatedSprite chipping in chippings)
            {
                chipping.Draw(gameTime, spriteBatch);
            }
        }

    }
}
