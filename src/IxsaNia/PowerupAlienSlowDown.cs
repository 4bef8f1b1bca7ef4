#region File Description
//-----------------------------------------------------------------------------
//
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace IxsaNia
{
    /// <summary>
    /// Powerup which temporarily slows the invaders down
    /// </summary>
    class PowerupAlienSlowDown : PowerUpDown
    {
        /// <summary>
        /// The base constructor receives the manager and colour; the type is recorded in Init.
        /// </summary>
        public PowerupAlienSlowDown(PowerUpDownManager manager, Color colour)
            : base(manager, colour)
        {
            // Do stuff in Init
        }

        public override void Init(PowerUpDownManager manager, Color colour)
        {
            base.Init(manager, colour);

            // base.Init runs first; the manager's current power-up type is then set to
            // AlienSlowdown.
            manager.CurrentPowerupType = PowerUpDownManager.PowerupTypes.AlienSlowdown;
        }

        /// <summary>
        /// Base clean-up runs first. Invader speed is then recalculated through the grid, and
        /// invader bullet speed through the bullets collection, so the slowdown stops affecting
        /// both.
        /// </summary>
        public override void CleanUp()
        {
            base.CleanUp();

            // Reset the invaders speed
            manager.GameLevelManager.InvadersGrid.UpdateInvadersSpeed();
            // The bullet collection may be null, so bullet speed is updated only when it exists.
            // The grid call above has no such check.
            if (manager.GameLevelManager.InvaderBullets != null)
            {
                manager.GameLevelManager.InvaderBullets.UpdateBulletsSpeed();
            }
        }

        protected override float Duration
        {
            // The slowdown length is read from PowerupConstants.
            get { return PowerupConstants.alienSlowdownDuration; }
        }

        public override string PowerupString
        {
            get
            {
                return "SLOOOW!";
            }
        }
    }
}
