using ResourcePool;

namespace IxsaNia
{
    /// <summary>
    /// Powerup that reverses their invader grid movement.
    /// </summary>
    class PowerupRewind : PowerUpDown
    {
        public PowerupRewind(PowerUpDownManager manager, Microsoft.Xna.Framework.Color colour)
            : base(manager,colour)
        {

        }

        /// <summary>
        /// Records Rewind as the manager's current powerup type.
        /// </summary>
        public override void Init(PowerUpDownManager manager, Microsoft.Xna.Framework.Color colour)
        {
            base.Init(manager, colour);
            manager.CurrentPowerupType = PowerUpDownManager.PowerupTypes.Rewind;
        }

        public override void CleanUp()
        {
            //Multiple powerups active can reverse the grids movement, wasting time. Artifically stop them here.
            base.CleanUp();
            // EndRewind runs after the base cleanup, on every expiry of this powerup.
            manager.GameLevelManager.InvadersGrid.EndRewind();
        }

        protected override float Duration
        {
            // Lasts 5.
            get { return PowerupConstants.rewindDuration; }
        }

        public override string PowerupString
        {
            get { return "RE-WIND!"; }
        }
    }
}
