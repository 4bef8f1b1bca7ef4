#region File Description
//-----------------------------------------------------------------------------
// 
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace IxsaNia
{
    /// <summary>
    /// A powerdown that marks itself as the DieHard type when initialised. On clean-up it puts the
    /// invader grid's alpha, hits-to-destroy and hit counts back to their reset values.
    /// </summary>
    class PowerDownDieHard : PowerUpDown
    {
        public PowerDownDieHard(PowerUpDownManager manager, Color colour)
            : base(manager, colour)
        {
            // Do stuff in Init
        }

        public override void Init(PowerUpDownManager manager, Color colour)
        {
            base.Init(manager, colour);

            // base.Init runs first; the manager's current powerdown type is then set to DieHard.
            manager.CurrentPowerdownType = PowerUpDownManager.PowerdownTypes.DieHard;
        }

        protected override float Duration
        {
            get
            {
                // The active time comes from PowerupConstants, so it is tuned there rather than
                // here.
                return PowerupConstants.dieHardDuration;
            }
        }

        public override string PowerupString
        {
            get
            {
                return "Die-Hard!";

            }
        }

        public override void CleanUp()
        {
            // Base clean-up runs before the invader grid is reset.
            base.CleanUp();

            // Reset the invader to full intensity
            manager.GameLevelManager.InvadersGrid.ResetInvadersAlpha();
            // Hits-to-destroy is reset before the per-invader hit counts are cleared.
            manager.GameLevelManager.InvadersGrid.ResetInvadersNumHitsToDestroy();
            manager.GameLevelManager.InvadersGrid.ResetInvadersNumHits();
        }
    }
}
