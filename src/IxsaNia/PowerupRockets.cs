/*
 * A timed power-up that sets the manager's current powerup type to Rockets on Init. On CleanUp it
 * resets that type to None and sets the manager's rocketsPlayerIndex to -1. Its duration comes
 * from PowerupConstants and its label is "ROCKETS!", while loading, updating and drawing are left
 * entirely to the base PowerUpDown.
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
    public class PowerupRockets : PowerUpDown
    {
        public PowerupRockets(PowerUpDownManager manager, Color colour)
            : base(manager, colour)
        {
            
        }

        public override void Init(PowerUpDownManager manager, Color colour)
        {
            base.Init(manager, colour);
            // base.Init runs first, and only then is the type recorded on the manager.
            manager.CurrentPowerupType = PowerUpDownManager.PowerupTypes.Rockets;

        }

        protected override float Duration
        {
            get { return PowerupConstants.rocketsDuration; }

        }

        public override string PowerupString
        {
            get { return "ROCKETS!"; }
        }




        public override void CleanUp()
        {
            base.CleanUp();
            // Writes -1 to rocketsPlayerIndex right before clearing the type, so both manager
            // fields are reset together when the rockets end.
            manager.rocketsPlayerIndex = -1;
            manager.CurrentPowerupType = PowerUpDownManager.PowerupTypes.None;
        }

        public override void LoadContent()
        {
            base.LoadContent();

        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            base.Draw(gameTime, spriteBatch);



        }
    }
}
