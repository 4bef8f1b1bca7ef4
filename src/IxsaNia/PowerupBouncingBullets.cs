/*
 * A power-up that sets the manager's current power-up type to bouncing bullets after the base
 * initialisation. It lasts for the duration defined in the power-up constants and shows "BOUNCE!"
 * as its label.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace IxsaNia
{
    class PowerupBouncingBullets: PowerUpDown
    {
        public PowerupBouncingBullets(
            PowerUpDownManager manager,
            Color colour)
            : base(manager, colour)
        {
        }

        public override void Init(PowerUpDownManager manager, Color colour)
        {
            base.Init(manager, colour);
            manager.CurrentPowerupType = 
                PowerUpDownManager.PowerupTypes.BouncingBullets;
        }

        protected override float Duration
        {
            get { return PowerupConstants.bouncingBulletsDuration; }
        }

        public override string PowerupString
        {
            get { return "BOUNCE!"; }
        }
    }
}
