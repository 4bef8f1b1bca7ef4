/*
 * Equality comparer for PlayerIndex that compares and hashes the enum values directly. Default
 * hands out one shared instance, created the first time it is read.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace IxsaNia
{
    public class PlayerIndexEqualityComparer : IEqualityComparer<PlayerIndex>
    {
        private static PlayerIndexEqualityComparer defaultInstance;
        public static PlayerIndexEqualityComparer Default
        {
            get
            {
                // Created on the first read of Default and reused on every read after that.
                if (defaultInstance == null)
                {
                    defaultInstance = new PlayerIndexEqualityComparer();
                }
                return defaultInstance;
            }
        }

        //interface IEqualityComparer<PlayerIndex>  members
        public bool Equals(PlayerIndex x, PlayerIndex y)
        {
            return (x == y);
        }
        public int GetHashCode(PlayerIndex obj)
        {
            return obj.GetHashCode();
        }
    }
}
