/*
 * A power-down that sets the manager's current power-down type to dive bombers when initialised,
 * and stops the dive bombers after the base cleanup runs. Its duration comes from the power-up
 * constants and its label reads "KAMIKAZE!".
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace IxsaNia
{
    class PowerDownDiveBombers : PowerUpDown
    {
        public PowerDownDiveBombers(
            PowerUpDownManager manager,
            Color colour)
            : base(manager, colour)
        {
        }

        public override void Init(PowerUpDownManager manager, Color colour)
        {
            base.Init(manager, colour);
            manager.CurrentPowerdownType =
                PowerUpDownManager.PowerdownTypes.DiveBombers;
        }

        public override void CleanUp()
        {
            base.CleanUp();
            manager.GameLevelManager.DiveBombers.Stop();
        }

        protected override float Duration
        {
            get { return PowerupConstants.diveBombersDuration; }
        }

        public override string PowerupString
        {
            get { return "KAMIKAZE!"; }
        }
    }
}
