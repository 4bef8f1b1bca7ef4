using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace IxsaNia
{
    public static class PlayerIndexExtensions
    {
        /// <summary>
        /// Can player buy full game?
        /// </summary>
        /// <param name="player">The player.</param>
        /// <returns>false if null signed in</returns>
        public static bool CanBuyGame(this PlayerIndex player)
        {
            // The gamer list is indexed by controller; the result is null when no one is signed in
            // on that controller.
            SignedInGamer g = Gamer.SignedInGamers[player];

            if (g == null) 
                return (false);

            // True only when the signed-in profile is allowed to buy content.
            return (g.Privileges.AllowPurchaseContent);
        }
    }
}
