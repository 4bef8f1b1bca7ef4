/*
 * Holds shared compile-time values: the player limit, bonus pattern count, game title, difficulty
 * labels, background scroll speeds and controller icon scale.
 */
using Microsoft.Xna.Framework;

namespace IxsaNia
{
    class GameConstants
    {
        public const int MaxPlayers = 4;

        public const int NumBonusInvaderPatterns = 21;

        public const string GameName = "Krazy Alienz";

        public const string DifficultyNormal = "NORMAL";
        public const string DifficultyEasy = "EASY";
        public const string DifficultyHard = "HARD";

        public const float scrollingBackgroundSpeedMainGame = -20f;
        public const float scrollingBackgroundSpeedMenu = -100f;

        public const float ButtonScale = 0.65f;

    }
}
