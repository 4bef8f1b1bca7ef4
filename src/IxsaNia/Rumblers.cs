/*
 * Drives timed gamepad vibrations. Each Add method takes a Rumble from a pool and resets it with
 * Init. It then starts a vibration of fixed strength and duration on the given pad and tracks the
 * Rumble in rumbleList. Update counts down each enabled rumble, and once a rumble is disabled it
 * is removed and returned to the pool. StopAndRemoveAll silences and releases every tracked
 * rumble. Removals are collected in rumblesToRemoveList first because a List cannot be changed
 * while it is being enumerated.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace IxsaNia
{
    public class Rumblers
    {
        #region Fields
        //Actual rumbles ,stored in list for easy nulling when necessary, and pool for-rumble handling.
        private List<Rumble> rumbleList = new List<Rumble>(20);
        private List<Rumble> rumblesToRemoveList = new List<Rumble>(20);
        /// <summary>
        /// The pool capacity comes from PoolConstants, and New hands out reused Rumble instances.
        /// </summary>
        private ResourcePool.Pool<Rumble> rumblePool = new ResourcePool.Pool<Rumble>(null, PoolConstants.rumblersCapacity, true);
        #endregion

        #region Constructor
        public Rumblers()
        {
        }
        #endregion

        #region Methods
        /// <summary>
        /// Stop all rumbles, and remove them
        /// </summary>
        public void StopAndRemoveAll()
        {
            //Add to list
            foreach (Rumble rumble in rumbleList)
            {
                // Stop zeroes the vibration only when the rumble recorded a pad. A rumble that
                // never started has a null index and is just released.
                rumble.IsEnabled = false;
                rumble.Stop();
                rumblesToRemoveList.Add(rumble);
            }

            //Remove
            foreach (Rumble rumble in rumblesToRemoveList)
            {
                rumbleList.Remove(rumble);
                rumblePool.Return(rumble);
            }
            // Clearing here leaves the removal list empty for the next Update.
            rumblesToRemoveList.Clear();
        }
        
        public void AddRumbleKilled(PlayerIndex playerIndex)
        {
            Rumble newRumble = rumblePool.New("rumble");
            // Init clears the state left over from the instance's previous use, since pooled
            // objects are reused.
            newRumble.Init();
            newRumble.RumbleKilled(playerIndex);
            // The rumble is tracked even if the pad was not connected. It then stays disabled, and
            // the next Update returns it to the pool.
            rumbleList.Add(newRumble);

        }

        public void AddRumblePowerdown(PlayerIndex playerIndex)
        {
            Rumble newRumble = rumblePool.New("rumble");
            newRumble.Init();
            newRumble.RumblePowerdown(playerIndex);
            rumbleList.Add(newRumble);
        }

        public void AddRumbleInvaderBonusFailed(PlayerIndex playerIndex)
        {
            Rumble newRumble = rumblePool.New("rumble");
            newRumble.Init();
            newRumble.RumbleInvaderBonusFailed(playerIndex);
            rumbleList.Add(newRumble);
        }

        public void AddRumbleInvaderBulletBounce(PlayerIndex playerIndex)
        {
            Rumble newRumble = rumblePool.New("rumble");
            newRumble.Init();
            newRumble.RumbleInvaderBulletBounce(playerIndex);
            rumbleList.Add(newRumble);
        }

        public void AddRumblePlayerJoinGame(PlayerIndex playerIndex)
        {
            Rumble newRumble = rumblePool.New("rumble");
            newRumble.Init();
            newRumble.RumblePlayerJoinGame(playerIndex);
            rumbleList.Add(newRumble);
        }

        public void Update(GameTime gameTime)
        {
            foreach (Rumble rumble in rumbleList)
            {
                // A rumble whose timer runs out disables itself during one Update and is removed
                // on the following one. For example, RumbleKilled lasts 1.1 s, which at 60 fps
                // (about 0.0167 s per frame) is roughly 66 countdown frames before the stop.
                if (rumble.IsEnabled == true)
                    rumble.Update(gameTime);
                else
                    rumblesToRemoveList.Add(rumble);
            }

            //Remove
            foreach (Rumble rumble in rumblesToRemoveList)
            {
                rumbleList.Remove(rumble);
                rumblePool.Return(rumble);
            }
            rumblesToRemoveList.Clear();
        }
        #endregion

        #region Rumble Class
        /// <summary>
        /// One vibration on one pad, with its own countdown.
        /// </summary>
        private class Rumble
        {
            private float rumbleTimer;
            private bool isEnabled;

            public bool IsEnabled { get { return isEnabled; } set { isEnabled = value; } }
            /// <summary>
            /// Null until a Rumble method finds a connected pad. Update and Stop skip SetVibration
            /// while it is null.
            /// </summary>
            public PlayerIndex? playerIndex;

            public Rumble()
            {
                // Calling Init here means a freshly created pool instance starts disabled.
                Init();
            }

            public void Init()
            {
                // Init does not reset rumbleTimer. Each Rumble method sets the timer itself before
                // enabling.
                isEnabled = false;
                playerIndex = null;
            }

            /// <summary>
             /// Updates the rumble, stopping the vibration when its time runs out
             /// </summary>
             public void Update(GameTime gameTime)
             {
                 float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

                 if (isEnabled == true)
                 {
                     // The timer can drop below zero on its last step. The next Update then takes
                     // the stop branch.
                     if (rumbleTimer > 0)
                     {
                         rumbleTimer -= elapsedTime;
                     }
                     else
                     {
                         // Rumble finished.
                         isEnabled = false;
                         rumbleTimer = 0;

                         if(playerIndex!=null)GamePad.SetVibration(playerIndex.Value, 0.0f, 0.0f);
                     }
                 }
             }

            private bool IsGamepadConnected(PlayerIndex playerIndex)
            {
                GamePadState gpState = GamePad.GetState(playerIndex);
                return (gpState.IsConnected);
            }
            public void Stop()
            {
                if (playerIndex != null) GamePad.SetVibration((PlayerIndex)playerIndex, 0.0f, 0.0f);
            }
            /// <summary>
            /// Every Rumble method follows the same pattern: check the pad, record it, set the
            /// duration, enable, then start both motors. This one runs both motors at 0.8 for 0.25
            /// s.
            /// </summary>
            public void RumblePowerdown(PlayerIndex playerIndex)
            {
                if (!IsGamepadConnected(playerIndex))
                    return;

                this.playerIndex = playerIndex;
                rumbleTimer = 0.25f;
                this.isEnabled = true;
                GamePad.SetVibration(playerIndex, 0.8f, 0.8f);
            }            
            
            public void RumbleKilled(PlayerIndex playerIndex)
            {
                if (!IsGamepadConnected(playerIndex))
                    return;

                this.playerIndex = playerIndex;
                // Full strength for 1.1 s, the longest rumble apart from the 2 s one for a failed
                // bonus.
                rumbleTimer = 1.1f;
                this.isEnabled = true;
                GamePad.SetVibration(playerIndex, 1.0f, 1.0f);
            }

            public void RumbleInvaderBonusFailed(PlayerIndex playerIndex)
            {
                if (!IsGamepadConnected(playerIndex))
                    return;

                this.playerIndex = playerIndex;
                rumbleTimer = 2.0f;
                this.isEnabled = true;
                GamePad.SetVibration(playerIndex, 1.0f, 1.0f);
            }

            public void RumbleInvaderBulletBounce(PlayerIndex playerIndex)
            {
                if (!IsGamepadConnected(playerIndex))
                    return;

                this.playerIndex = playerIndex;
                rumbleTimer = 0.2f;
                this.isEnabled = true;
                // Both motors run at 0.325 for 0.2 s, the weakest and shortest rumble here.
                GamePad.SetVibration(playerIndex, 0.25f+0.075f, 0.25f+0.075f);
            }

            public void RumblePlayerJoinGame(PlayerIndex playerIndex)
            {
                if (!IsGamepadConnected(playerIndex))
                    return;

                this.playerIndex = playerIndex;
                rumbleTimer = 0.25f;
                this.isEnabled = true;
                // Both motors run at 0.7 for 0.25 s when a player joins.
                GamePad.SetVibration(playerIndex, 0.70f, 0.70f);
            }
        }
        #endregion
    }
}
