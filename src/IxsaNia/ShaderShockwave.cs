/*
 * Plays a one-shot shockwave distortion over a rendered frame. Start sets the centre and rewinds
 * the time value to -0.2, and each Update advances time by a fixed 0.029 until it reaches 1.3 and
 * the wave disables itself. Draw always copies the render target to the screen: through the
 * shockwave effect while a wave is active, and plainly otherwise.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using IxsaNia; using GameStateManagement;

namespace IxsaNia
{
    public class ShaderShockwave : Shader
    {
        /// <summary>
        /// The default centre is (0.5, 0.5); Start replaces it with the given point.
        /// </summary>
        private Vector2 shockcenter = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// Sent unchanged to the effect as shockParams on every draw.
        /// </summary>
        private Vector3 shockParams = new Vector3(0.1f, 0.8f, 0.1f);
        private float shocktime;
        /// <summary>
        /// Starting below zero delays the visible wave. Since (1.3 - (-0.2)) / 0.029 ≈ 51.7, one
        /// wave lasts about 52 updates.
        /// </summary>
        private const float shockWaveInit = -0.2f;
        private const float shockWaveMax = 1.3f;
        private float shockInc = 0.029f;
        private ScrollingBackground scrollingBackground;

        public ShaderShockwave(ScrollingBackground scrollingBackground,
            Game1 theGame, GameLevelManager gameLevelManager):
            base(theGame, gameLevelManager)
        {
            this.scrollingBackground = scrollingBackground;
        }

        public void Start(Vector2 shockcenter)
        {
          // Start does nothing while a wave is running, so that wave keeps its original centre and
          // time.
          if (isEnabled)
            return;

          this.shockcenter = shockcenter;
          shocktime = shockWaveInit;
          isEnabled = true;
        }

        public override string GetEffectPath()
        {
            return @"effects\shockwave";
        }

        public override void Update(GameTime gameTime)
        {
            if (!isEnabled)
              return;

            // The step is a fixed amount per call, so the wave's speed depends on the update rate.
            shocktime += shockInc;
            if (shocktime >= shockWaveMax)
              isEnabled = false;
        }

        public override void Draw(GameTime gameTime,
            SpriteBatch spriteBatch, RenderTarget2D renderTarget)
        {
          // Draw the game
   
          if (isEnabled)
          {
              effect.CurrentTechnique = effect.Techniques["Technique1"];
              effect.Parameters["center"].SetValue(shockcenter);
              effect.Parameters["time"].SetValue(shocktime);
              effect.Parameters["shockParams"].SetValue(shockParams);

              spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, effect);
 
              spriteBatch.Draw(renderTarget, Vector2.Zero, Color.White);

          }
          else
          {
              // Without the effect the target is still drawn, so the frame still appears when no
              // wave is running.
              spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

              spriteBatch.Draw(renderTarget, Vector2.Zero, Color.White);
          }

          // This single End closes whichever Begin ran in the branch above.
          spriteBatch.End();

        }
    }


}
