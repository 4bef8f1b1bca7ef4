/*
 * Defines the Reign of Fire penalty. It is a timed effect that takes its length from
 * PowerupConstants and its on-screen label from PowerupString, while the base class runs the
 * countdown and the cleanup.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Progress;




namespace IxsaNia
{
    #region Reign Of Fire
    class PowerDownReignOfFire : PowerUpDown
    {
        public PowerDownReignOfFire(PowerUpDownManager manager, Color colour)
            : base(manager, colour)
        {
        }

        public override void Init(PowerUpDownManager manager, Color colour)
        {
            base.Init(manager, colour);
            
            // The base constructor calls Init, so building this object already sets the manager to
            // this penalty type; the manager's LoadContent sets it back to None once every effect
            // is built.
            manager.CurrentPowerdownType = PowerUpDownManager.PowerdownTypes.ReignOfFire;
        }

        protected override float Duration
        {
            get
            {
                return PowerupConstants.reignOfFireDuration;
            }
        }

        public override string PowerupString
        {
            get
            {
                return "REIGN-OF-FIRE!";
            }
        }

        public override void CleanUp()
        {
            base.CleanUp();
        }

    }
    #endregion
}
