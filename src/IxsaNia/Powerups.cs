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
    #region Rockets
    /// <summary>
    /// Rockets lasts the shared player-bullet bonus duration.
    /// </summary>
    class PowerupRockets : PowerUpDown
    {
        public PowerupRockets(PowerUpDownManager manager, Color colour)
            : base(manager, colour)
        {
        }

        public override void Init(PowerUpDownManager manager, Color colour)
        {
            base.Init(manager, colour);
            
            // Uses this.manager, which base.Init has just set. This runs during construction as
            // well as on each pickup.
            this.manager.CurrentPowerupType = PowerUpDownManager.PowerupTypes.Rockets;
        }

        protected override float Duration
        {
            get
            {
                return PlayerBullet.PowerupDownDuration;
            }
        }

        public override string PowerupString
        {
            get
            {
                return "ROCKETS!";
            }
        }

        public override void CleanUp()
        {
            base.CleanUp();
        }
    }
    #endregion


    #region GreaseLightning
    class PowerupGreaseLightning : PowerUpDown
    {
        public PowerupGreaseLightning(PowerUpDownManager manager, Color colour)
            : base(manager, colour)
        {
        }

        public override void Init(PowerUpDownManager manager, Color colour)
        {
            base.Init(manager, colour);

            // Set after base.Init, so the type is applied after the timer has been reset.
            manager.CurrentPowerupType = PowerUpDownManager.PowerupTypes.GreasedLightning;
        }

        protected override float Duration
        {
            get
            {
                return PlayerBullet.PowerupDownDuration;
            }
        }

        public override string PowerupString
        {
            get
            {
                return "GREASED LIGHTNING!";
            }
        }

        public override void CleanUp()
        {
            base.CleanUp();
        }
    }
    #endregion


    #region Reign Of Fire
    /// <summary>
    /// Unlike the bonuses, this penalty has a fixed 10-second duration, and the bar scales to 10.
    /// </summary>
    class PowerDownReignOfFire : PowerUpDown
    {
        public PowerDownReignOfFire(PowerUpDownManager manager, Color colour)
            : base(manager, colour)
        {
        }

        public override void Init(PowerUpDownManager manager, Color colour)
        {
            base.Init(manager, colour);
            
            // Marks Reign of Fire as the active penalty. Other code checks this type while the
            // effect runs.
            manager.CurrentPowerdownType = PowerUpDownManager.PowerdownTypes.ReignOfFire;
        }

        protected override float Duration
        {
            get
            {
                return 10.0f;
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
