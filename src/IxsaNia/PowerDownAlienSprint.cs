/*
 * A power-down that records itself as the manager's current power-down type, lasts for a duration
 * taken from PowerupConstants, and shows the label SPRINT!. CleanUp returns the music to normal
 * speed, using the invader bonus music on the bonus invaders level and the gameplay music
 * otherwise, and then has the invader grid recompute its speed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace IxsaNia
{
    class PowerDownAlienSprint : PowerUpDown
    {
        public PowerDownAlienSprint(PowerUpDownManager manager, Color colour)
            : base(manager, colour)
        {
        }

        public override void Init(PowerUpDownManager manager, Color colour)
        {
            base.Init(manager, colour);
            manager.CurrentPowerdownType = PowerUpDownManager.PowerdownTypes.AlienSprint;
        }

        protected override float Duration
        {
            get { return PowerupConstants.alienSprintDuration; }
        }

        public override string PowerupString
        {
            get { return "SPRINT!"; }
        }

        public override void CleanUp()
        {
            base.CleanUp();
            if (manager.Game.GameplayStateManager.CurrentLevelType ==
                GameplayStateManager.EnumLevelType.LevelBonusInvaders)
            {
                manager.Game.SoundManager.SetInvaderBonusMusicSpeedNormal();
            }
            else
            {
                manager.Game.SoundManager.SetGameplayMusicSpeedNormal();
            }
            // Runs after base.CleanUp and after the music reset, so the grid's speed is recomputed
            // last.
            manager.GameLevelManager.InvadersGrid.UpdateInvadersSpeed();
        }
    }
}
