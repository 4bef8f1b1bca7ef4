/*
 * A power-down that records TeenyWeeny as the manager's current power-down type on Init and lasts
 * for PowerupConstants.teenyWeenyDuration. On CleanUp it switches the invaders grid to scaling up
 * instead of down.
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
    class PowerDownTeenyWeeny : PowerUpDown
    {
        public PowerDownTeenyWeeny(PowerUpDownManager manager, Color colour) : base(manager, colour)
        {

        }


        public override void Init(PowerUpDownManager manager, Color colour)
        {
            base.Init(manager, colour);
            this.manager.CurrentPowerdownType = PowerUpDownManager.PowerdownTypes.TeenyWeeny;
        }



        protected override float Duration
        {
            get { return PowerupConstants.teenyWeenyDuration; }
        }

        public override string PowerupString
        {
            get { return "TEENY-WEENY!"; }
        }

        public override void CleanUp()
        {
            base.CleanUp();

            // Both flags are written, so after cleanup the grid is scaling up only, whatever state
            // it was in before.
            this.manager.GameLevelManager.InvadersGrid.IsScalingUp = true;
            this.manager.GameLevelManager.InvadersGrid.IsScalingDown = false;

        }


        
    }
}
