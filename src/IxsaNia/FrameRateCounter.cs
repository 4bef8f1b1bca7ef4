/*
 * Counts the frames drawn and, once per second of game time, publishes that count as the rate
 * drawn at a fixed screen position. Update adds up elapsed time and Draw counts frames, so the
 * figure measures Draw calls. LoadContent has to run before Draw.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using System.Text;

namespace IxsaNia
{
    public class FrameRateCounter {

        ContentManager content;
        SpriteBatch spriteBatch;
        SpriteFont spriteFont;

        int frameRate = 0;
        int frameCounter = 0;
        TimeSpan elapsedTime = TimeSpan.Zero;

        Game theGame;

        public FrameRateCounter(Game game) {
            theGame = game;
        }

        public virtual void LoadContent()
        {
            spriteBatch = new SpriteBatch(theGame.GraphicsDevice);
            spriteFont = theGame.Content.Load<SpriteFont>("Fonts\\Arial");
        }

        public virtual void Update(GameTime gameTime) {
            elapsedTime += gameTime.ElapsedGameTime;

            // Strictly greater, so exactly one second waits one more update. Subtracting a second
            // instead of resetting keeps the remainder: 1.016 s leaves 0.016 s.
            if (elapsedTime > TimeSpan.FromSeconds(1)) {
                elapsedTime -= TimeSpan.FromSeconds(1);
                frameRate = frameCounter;
                frameCounter = 0;
            }
        }

        /// <summary>
        /// Shared builder emptied on every Draw rather than building a new string each frame.
        /// </summary>
        static System.Text.StringBuilder sbFPS = new System.Text.StringBuilder(20);

        public virtual void Draw(GameTime gameTime) {
            frameCounter++;

            sbFPS.Remove(0, sbFPS.Length);
            sbFPS.ConcatFormat("fps: {0}", frameRate);

            spriteBatch.Begin();
            // Fixed pixel position, independent of the viewport size.
            spriteBatch.DrawString(spriteFont, sbFPS, new Vector2(700, 20), Color.White);
            spriteBatch.End();
        }
    }
}
