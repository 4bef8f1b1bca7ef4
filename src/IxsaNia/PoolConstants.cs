#region File Description
//-----------------------------------------------------------------------------
//
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using Microsoft.Xna.Framework;

#endregion

namespace IxsaNia
{
	/// <summary>
	/// Holds the capacities of the resource pools
	/// </summary>
	internal class PoolConstants
	{
        #region Constants
        /// <summary>
        /// Shared multiplier. Every capacity written with it scales together when it changes.
        /// </summary>
        const int modifier = 2;

        public const int chippingsCapacity = 200;
        public const int curveControllerCapacity = 200;
        /// <summary>
        /// With modifier 2 this is 200 * 2 * 20 = 8000 trail sprites, the largest pool here.
        /// </summary>
        public const int trailPoolCapacity = 200 * modifier * 20;
         public const int smallExplosionsCapacity = 200 * 3;
         public const int playerExplosionsCapacity = 10;
         public const int twinklingStarsCapacity = 2000;
         /// <summary>
         /// With modifier 2 this is 20 * 2 * 10 = 400 invader bullets.
         /// </summary>
         public const int invaderBulletsCapacity = 20 * modifier*10;
         public const int playerBulletsCapacity = 40;
         public const int sideRocketsCapacity = 40;
         public const int explodingInvadersCapacity = 100;
         /// <summary>
         /// Multiplication binds first, so this is (50 * 2) + 20 = 120, not 50 * 22.
         /// </summary>
         public const int floatingScoresCapacity = 50 * modifier+20;
         public const int powerUpBallsCapacity = 200;
         public const int ufoEmittersPoolCapacity = 30;
         /// <summary>
         /// With modifier 2 this is 120 emitters. The emitter pools below scale the same way,
         /// giving 60, 80, 40 and 20.
         /// </summary>
         public const int invaderEmittersPoolCapacity = 60 * modifier;
         public const int powerupEmittersPoolCapacity = 30 * modifier;
         public const int baseEmittersPoolCapacity = 40 * modifier;
         public const int splitEmittersPoolCapacity = 20 * modifier;
         public const int playerEmittersPoolCapacity = 10 * modifier;
         public const int powerupPoolCapacity = 20;
         /// <summary>
         /// 15 * 8 = 120 invaders.
         /// </summary>
         public const int invadersCapacity = 15 * 8;
         public const int diveBombersCapacity = 24;
         /// <summary>
         /// 3 * 8 = 24 rumblers.
         /// </summary>
         public const int rumblersCapacity = 3 * 8;

         #endregion

        #region Constructors

        #endregion
    }
}
