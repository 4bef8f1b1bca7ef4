/*
 * Runs a one-shot brightness flash through the brighten effect. Start arms it at brightness 0;
 * each Update then steps brightness up by BrightnessInc until it reaches at least 1, back down
 * until it reaches at most 0, and then disables the flash. Draw renders a whole render target
 * through the effect at the origin, while DrawClient draws the same target offset and scaled by
 * the game's client placement. Both draw methods draw nothing while the flash is inactive.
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
    public class ShaderBrighten : Shader
    {
        /// <summary>
        /// Tint passed to the effect as finalColour; white by default.
        /// </summary>
        private Vector3 finalColour = new Vector3(1, 1, 1);
        private float brightness;

        public Vector3 FinalColour
        {
            set { finalColour = value; }
        }

        /// <summary>
        /// This is a step per Update call, not per second, so the flash length depends on the
        /// update rate. With 0.2 it takes roughly five steps up and five steps down.
        /// </summary>
        private float brightnessInc = 0.2f;
        private bool brightenUp = true;

        public float BrightnessInc
        {
            set { brightnessInc = value; }
        }

        public ShaderBrighten(Game1 theGame, GameLevelManager gameLevelManager) :
            base(theGame, gameLevelManager)
        {
        }

        public void Start()
        {
            // Start is ignored while a flash is running, so that flash is not restarted from 0.
            if (isEnabled)
                return;

            brightenUp = true;
            brightness = 0.0f;
            isEnabled = true;

        }

        public override string GetEffectPath()
        {
            return @"effects\brighten";
        }

        public override void Update(GameTime gameTime)
        {
            if (!isEnabled)
                return;

            if (brightenUp)
            {
                brightness += brightnessInc;
            }
            else
            {
                brightness -= brightnessInc;
            }

            // The direction check comes after the step, so brightness can pass 1, or drop below 0,
            // by up to one increment before the direction changes.
            if (brightenUp)
            {
                if (brightness >= 1.0f)
                    brightenUp = false;
            }
            else
            {
                if (brightness <= 0f)
                {
                    brightenUp = true;
                    // Reaching 0 on the way down ends the flash, and brightenUp is reset so the
                    // next Start begins by brightening.
                    isEnabled = false;
                }
            }
        }

        public override void Draw(GameTime gameTime,
            SpriteBatch spriteBatch, RenderTarget2D renderTarget)
        {


            if (!isEnabled)
                return;


            // The technique and parameter names must match those declared in the brighten effect
            // file.
            effect.CurrentTechnique = effect.Techniques["Technique1"];
            effect.Parameters["brightness"].SetValue(brightness);
            effect.Parameters["finalColour"].SetValue(finalColour);


            // Passing the effect to Begin runs every pixel of the render target through it, using
            // non-premultiplied alpha blending.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, effect);

            spriteBatch.Draw(renderTarget, Vector2.Zero, Color.White);

            spriteBatch.End();
        }

        public void DrawClient(GameTime gameTime,
          SpriteBatch spriteBatch, RenderTarget2D renderTarget)
        {

          if (!isEnabled)
            return;


          effect.CurrentTechnique = effect.Techniques["Technique1"];
          effect.Parameters["brightness"].SetValue(brightness);
          effect.Parameters["finalColour"].SetValue(finalColour);


          spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, effect);

          // The target is placed at the client offset and scaled uniformly by ClientScale, whereas
          // Draw places it at the origin at 1:1.
          spriteBatch.Draw(renderTarget,
            new Vector2(theGame.ClientLeftOffset,theGame.ClientTopOffset), null,
                 Color.White, 0, Vector2.Zero,
                 theGame.ClientScale, SpriteEffects.None, 0);

          spriteBatch.End();
        }

    }


}
