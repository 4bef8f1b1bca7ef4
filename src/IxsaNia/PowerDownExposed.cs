/*
 * A power-down that, when initialised, sets the manager's current power-down type to Exposed after
 * the base initialisation, lasts PowerupConstants.exposedDuration and is labelled "EXPOSED!". When
 * it is cleaned up, it plays the rebuild-bases-finished sound and then runs the base clean-up.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using ResourcePool;
namespace IxsaNia
{
    class PowerDownExposed : PowerUpDown
    {
        public PowerDownExposed(PowerUpDownManager manager, Color colour)
            : base(manager, colour)
        {
        }

        public override void Init(PowerUpDownManager manager, Color colour)
        {
            base.Init(manager, colour);

            // Set the current powerdown type to exposed
            manager.CurrentPowerdownType = PowerUpDownManager.PowerdownTypes.Exposed;
        }

        protected override float Duration
        {
            get { return PowerupConstants.exposedDuration; }
        }

        public override string PowerupString
        {
            get { return "EXPOSED!"; }
        }

        public override void CleanUp()
        {
            manager.Game.SoundManager.PlayRebuildBasesFinishedSound();

            base.CleanUp();
        }
    }
}
