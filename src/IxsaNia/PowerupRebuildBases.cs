/*
 * A power-up that marks RebuildBases as the manager's current power-up type on Init and lasts for
 * PowerupConstants.rebuildBasesDuration. On CleanUp it rebuilds the base textures and plays the
 * finished sound. Its LoadContent, Draw and Update overrides only call the base versions.
 */
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using BezierCurves;
using Basic2DParticleSystem;

namespace IxsaNia
{
    class PowerupRebuildBases : PowerUpDown
    {
        public PowerupRebuildBases(PowerUpDownManager manager, Color colour) : base(manager, colour)
        {
            
        }

        public override void Init(PowerUpDownManager manager, Color colour)
        {
            base.Init(manager, colour);
            this.manager.CurrentPowerupType = PowerUpDownManager.PowerupTypes.RebuildBases;

            

        }

        protected override float Duration
        {
            get { return PowerupConstants.rebuildBasesDuration; }
        }

        public override string PowerupString
        {
            get { return "REBUILD!"; }
        }



        public override void  LoadContent()
        {
            base.LoadContent();
        }

        public override void Draw (GameTime gameTime, SpriteBatch spriteBatch)
        {
            base.Draw(gameTime, spriteBatch);
        }

        public override void  Update(GameTime gameTime )
        {
            base.Update(gameTime);

        }

        public override void CleanUp()
        {
            base.CleanUp();

            // The rebuild happens when CleanUp runs, after the base cleanup, not when the power-up
            // starts.
            this.manager.GameLevelManager.Bases.RebuildBaseTextures();

            this.manager.Game.SoundManager.PlayRebuildBasesFinishedSound();

        }



    }
}
