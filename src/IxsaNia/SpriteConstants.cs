/*
 * Depth values that sprites assign to LayerDepth, giving each kind of sprite a fixed order against
 * the others when a SpriteBatch sorts by depth. Related kinds sit in close bands, such as the four
 * players at 0.601 to 0.604. Explosions and floating scores get a min and max pair instead of a
 * single value, which gives each of them a range of depths.
 */
namespace IxsaNia
{
    class SpriteConstants
    {
        #region Layer Depths

        public const float countDownLayerDepth = 0.903f;
        public const float particlesLayerDepth = 0.902f;
        public const float chippingsLayerDepth = 0.901f;
        public const float baseLayerDepth = 0.91f;
        public const float starLayerDepth = 0.92f;
        /// <summary>
        /// Bounds of a range of depths rather than one fixed depth.
        /// </summary>
        public const float explosionLayerDepthMin = 0.9f;
        public const float explosionLayerDepthMax = 0.9099f;
        public const float explodingInvaderLayerDepth = 0.8f;
        public const float ufoLayerDepth = 0.71f;
        public const float invaderLayerDepth = 0.7f;
        public const float diveBomberLayerDepth = 0.67f;
        public const float powerUpLayerDepth = 0.65f;
        public const float powerUpStarsDepth = 0.66f;
        public const float playerTrailLayerDepth = 0.61f;
        /// <summary>
        /// A separate depth for each player keeps the order fixed when player sprites overlap.
        /// </summary>
        public const float player1LayerDepth = 0.601f;
        public const float player2LayerDepth = 0.602f;
        public const float player3LayerDepth = 0.603f;
        public const float player4LayerDepth = 0.604f;
        public const float bulletLayerDepth = 0.5f;
        public const float bulletTrailLayerDepth = 0.51f;
        public const float floatingScoreLayerDepthMin = 0.3f;
        public const float floatingScoreLayerDepthMax = 0.3999f;
        public const float popOutAlienLayerDepth = 0.2f;
        public const float scoresLayerDepth = 0.22f;
        #endregion
    }
}
