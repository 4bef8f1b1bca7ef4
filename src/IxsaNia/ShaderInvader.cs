/*
 * Pulsing coloured shader pass for the highlighted invader, particles and exploding invaders.
 * Start enables it with brightness at zero and a random colour. Each Update moves brightness by
 * brightnessInc, rising until it reaches at least 1, then falling until it is at most 0, where a
 * new colour is picked. Draw feeds brightness and finalColour to the effect loaded from
 * GetEffectPath and draws those three things through it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace IxsaNia
{
    public class ShaderInvader : Shader
    {
        public Vector3 FinalColour
        {
            get { return finalColour; }
            set { finalColour = value; }
        }

        private float brightness = 0;
        private float brightnessInc = 0.08f;
        /// <summary>
        /// Direction of the ramp: true while rising.
        /// </summary>
        private bool brightenUp = true;

        private Vector3 finalColour = new Vector3(1, 1, 1);
        System.Random rnd = new System.Random();

        public float BrightnessInc
        {
            // Write-only step size; a new value takes effect on the next Update, even mid-ramp.
            set { brightnessInc = value; }
        }

        public ShaderInvader(Game1 theGame, GameLevelManager gameLevelManager)
            : base(theGame, gameLevelManager)
        {

        }

        public void Start()
        {
            // A second Start while enabled leaves the current ramp and colour running.
            if(isEnabled)
                return;

            brightenUp = true;
            brightness = 0.0f;
            isEnabled = true;
            SetNextColour();
        }

        public override string GetEffectPath()
        {
            return "effects\\brighten";
        }

        private void SetNextColour()
        {
            // Next(10) returns 0 to 9 and every value has a case, so the White default is always
            // replaced.
            int num = rnd.Next(10);
            Color colour = Color.White;

            switch (num)
            {
                case 0:
                    colour = Color.Red;
                    break;
                case 1:
                    colour = Color.Gold;
                    break;
                case 2:
                    colour = Color.Aqua;
                    break;
                case 3:
                    colour = Color.DeepPink;
                    break;
                case 4:
                    colour = Color.OrangeRed;
                    break;
                case 5:
                    colour = Color.Yellow;
                    break;
                case 6:
                    colour = Color.Blue;
                    break;
                case 7:
                    colour = Color.DarkViolet;
                    break;
                case 8:
                    colour = Color.Orchid;
                    break;
                case 9:
                    colour = Color.DarkOrange;
                    break;
            }

            finalColour = colour.ToVector3();
        }

        public override void Update(GameTime gameTime)
        {
            if(!isEnabled)
                return;

            // Brightness is not clamped, so it overshoots: with a step of 0.08 it reaches about
            // 1.04 after 13 updates before falling, and the effect receives that value.
            if (brightenUp)
                brightness += brightnessInc;
            else
                brightness -= brightnessInc;

            if(brightenUp && brightness >= 1.0f)
            {
                brightenUp = false;
            }
            else if(!brightenUp && brightness <= 0.0f)
            {
                brightenUp = true;
                // A new colour is chosen only at the bottom of the pulse, when brightness is at or
                // below zero, so the change is not seen at full strength.
                SetNextColour();
            }
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, RenderTarget2D renderTarget)
        {
            if (!isEnabled)
                return;

            // Parameters must be set before the batch begins with the effect so the sprite batch
            // draws below use this frame's brightness and colour.
            effect.CurrentTechnique = effect.Techniques["Technique1"];
            effect.Parameters["brightness"].SetValue(brightness);
            effect.Parameters["finalColour"].SetValue(finalColour);

            // Deferred mode draws in call order at End, and the effect applies to every sprite in
            // this batch.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, effect);

            gameLevelManager.InvadersGrid.DrawHighlightedInvader(gameTime, spriteBatch);
            gameLevelManager.ParticlesManager.Draw(gameTime, spriteBatch);
            gameLevelManager.ExplodingInvaders.Draw(gameTime, spriteBatch);

            spriteBatch.End();
        }
    }
}
