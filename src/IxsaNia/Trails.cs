/*
 * Creates pooled, fading trail sprites for invaders, the player, several bullet types and power-up
 * balls. Each Add method sets nextTexture, nextWidth and nextHeight, calls base.Add, then clears
 * them, so the Texture and FrameDimensions overrides report the chosen texture and frame size only
 * while base.Add runs. After base.Add, the method sets the sprite's origin and starts its
 * fade-to-finish mode with a per-type fade increment. LoadContent must run first: it loads the one
 * texture shared by every colour and invader, and fills the static invader origins.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace IxsaNia
{
    public class Trails : TransientSprites
    {
        /// <summary>
        /// Size of the static invader texture and origin arrays; AddInvaderTrail indexes them with
        /// NumID - 1, so NumID must be 1 to 3.
        /// </summary>
        const int numInvaders = 3;
        const int bulletTrailWidth = 3;
        const int bulletTrailHeight = 24;
        const int sideRocketTrailWidth = 24;
        const int sideRocketTrailHeight = 3;
        const int ballTrailWidth = 28;
        const int ballTrailHeight = 27;
        const int invaderWidth = 65;
        const int invaderHeight = 55;
        const int animateSpeed = 0;
        const int numFramesToAnimate = 0;
        const int multiBulletFadeIncrement = 16;
        const int normalBulletFadeIncrement = 32;
        const int rocketBulletFadeIncrement = 16;
        const int bounceBulletFadeIncrement = 16;
        const int randomBulletFadeIncrement = 8;
        const int playerFadeIncrement = 4;
        const int fadeIncrement = 5;
        const float fadeDelay = 0.0001f;
        const float initialFadeDelay = 0;
        const int invaderFadeIncrement = 2;
        const float invaderFadeDelay = 0.0001f;
        const float invaderInitialFadeDelay = 0;
        /// <summary>
        /// Static, so all Trails instances share the textures and origins that LoadContent sets.
        /// </summary>
        static Texture2D trailTextureYellow;
        static Texture2D trailTextureRed;
        static Texture2D trailTextureLightBlue;
        static Texture2D trailTextureDarkBlue;
        static Texture2D trailTextureOrange;
        static Texture2D trailTexturePurple;
        static Texture2D trailTexturePink;
        static Texture2D trailTextureGreen;
        static Texture2D[] arrTrailInvaders = new Texture2D[numInvaders];
        static Point[] arrOrigins = new Point[numInvaders];
        /// <summary>
        /// Chooses the result of the Origin override; it is never reset by the Add methods, so it
        /// stays at the last value assigned.
        /// </summary>
        PowerUpBalls.eColours nextColour;
        public PowerUpBalls.eColours NextColour { set { nextColour = value; } }
        Texture2D nextTexture;
        public Texture2D NextTexture { set { nextTexture = value; } }
        /// <summary>
        /// -1 in either field means no per-call frame size, and FrameDimensions falls back to
        /// frameDimensions.
        /// </summary>
        int nextWidth = -1;
        int nextHeight = -1;

        Point sheetDimensions = new Point(1, 1);
        Point frameDimensions = new Point(ballTrailWidth, ballTrailHeight);

        public Trails(Rectangle clientRect, Game theGame, GameLevelManager gameLevelManager) : base(clientRect, theGame, gameLevelManager) { }

        public override int PoolCapacity
        {
            get { return PoolConstants.trailPoolCapacity; }
        }
        /// <summary>
        /// Uses the invader's own texture and origin and starts the trail at alpha 200 with the
        /// invader's scale.
        /// </summary>
        public KickSprite AddInvaderTrail(InvaderSprite invader)
        {
            nextTexture = arrTrailInvaders[invader.NumID - 1];
            nextWidth = invaderWidth;
            nextHeight = invaderHeight;
            KickSprite kickSprite = base.Add(invader.Position, 0, "invtrail");
            kickSprite.origin.X = arrOrigins[invader.NumID - 1].X;
            kickSprite.origin.Y = arrOrigins[invader.NumID - 1].Y;
            // Cleared straight after base.Add so a later plain Add doesn't reuse the invader
            // texture and size.
            nextTexture = null;
            nextWidth = -1;
            nextHeight = -1;
            kickSprite.InitModeFadeToFinish(invaderFadeIncrement, invaderFadeDelay, invaderInitialFadeDelay);
            kickSprite.Alpha = 200;
            kickSprite.Scale = invader.Scale;
            return kickSprite;
        }
        /// <summary>
        /// The bullet and player Add methods differ only in frame size and fade increment: multi
        /// 16, normal 32, rocket 16, random 8, bounce 16, all in 3 by 24 frames; side rocket uses
        /// 24 by 3 with the rocket increment, and player uses the 28 by 27 ball frame with
        /// increment 4.
        /// </summary>
        public KickSprite AddMultiBulletTrail(Vector2 pos, float layerDepth, string id, Texture2D texture, int ox, int oy)
        {
            nextTexture = texture;
            nextWidth = bulletTrailWidth;
            nextHeight = bulletTrailHeight;
            KickSprite kickSprite = base.Add(pos, layerDepth, id);
            kickSprite.origin.X = ox;
            kickSprite.origin.Y = oy;
            nextTexture = null;
            nextWidth = -1;
            nextHeight = -1;
            kickSprite.InitModeFadeToFinish(multiBulletFadeIncrement, fadeDelay, initialFadeDelay);
            return kickSprite;
        }

        public KickSprite AddPlayerTrail(Vector2 pos, float layerDepth, string id, Texture2D texture, int ox, int oy)
        {
            nextTexture = texture;
            nextWidth = ballTrailWidth;
            nextHeight = ballTrailHeight;
            KickSprite kickSprite = base.Add(pos, layerDepth, id);
            kickSprite.origin.X = ox;
            kickSprite.origin.Y = oy;
            nextTexture = null;
            nextWidth = -1;
            nextHeight = -1;
            kickSprite.InitModeFadeToFinish(playerFadeIncrement, fadeDelay, initialFadeDelay);
            return kickSprite;
        }
        public KickSprite AddNormalBulletTrail(Vector2 pos, float layerDepth, string id, Texture2D texture, int ox, int oy)
        {
            nextTexture = texture;
            nextWidth = bulletTrailWidth;
            nextHeight = bulletTrailHeight;
            KickSprite kickSprite = base.Add(pos, layerDepth, id);
            kickSprite.origin.X = ox;
            kickSprite.origin.Y = oy;
            nextTexture = null;
            nextWidth = -1;
            nextHeight = -1;
            kickSprite.InitModeFadeToFinish(normalBulletFadeIncrement, fadeDelay, initialFadeDelay);
            return kickSprite;
        }
        public KickSprite AddRandomBulletTrail(Vector2 pos, float layerDepth, string id, Texture2D texture, int ox, int oy)
        {
            nextTexture = texture;
            nextWidth = bulletTrailWidth;
            nextHeight = bulletTrailHeight;
            KickSprite kickSprite = base.Add(pos, layerDepth, id);
            kickSprite.origin.X = ox;
            kickSprite.origin.Y = oy;
            nextTexture = null;
            nextWidth = -1;
            nextHeight = -1;
            kickSprite.InitModeFadeToFinish(randomBulletFadeIncrement, fadeDelay, initialFadeDelay);
            return kickSprite;
        }
        public KickSprite AddRocketBulletTrail(Vector2 pos, float layerDepth, string id, Texture2D texture, int ox, int oy)
        {
            nextTexture = texture;
            nextWidth = bulletTrailWidth;
            nextHeight = bulletTrailHeight;
            KickSprite kickSprite = base.Add(pos, layerDepth, id);
            kickSprite.origin.X = ox;
            kickSprite.origin.Y = oy;
            nextTexture = null;
            nextWidth = -1;
            nextHeight = -1;
            kickSprite.InitModeFadeToFinish(rocketBulletFadeIncrement, fadeDelay, initialFadeDelay);
            return kickSprite;
        }
        public KickSprite AddSideRocketBulletTrail(Vector2 pos, float layerDepth, string id, Texture2D texture, int ox, int oy)
        {
            nextTexture = texture;
            nextWidth = sideRocketTrailWidth;
            nextHeight = sideRocketTrailHeight;
            KickSprite kickSprite = base.Add(pos, layerDepth, id);
            kickSprite.origin.X = ox;
            kickSprite.origin.Y = oy;
            nextTexture = null;
            nextWidth = -1;
            nextHeight = -1;
            kickSprite.InitModeFadeToFinish(rocketBulletFadeIncrement, fadeDelay, initialFadeDelay);
            return kickSprite;
        }
        public KickSprite AddBounceBulletTrail(Vector2 pos, float layerDepth, string id, Texture2D texture, int ox, int oy)
        {
            nextTexture = texture;
            nextWidth = bulletTrailWidth;
            nextHeight = bulletTrailHeight;
            KickSprite kickSprite = base.Add(pos, layerDepth, id);
            kickSprite.origin.X = ox;
            kickSprite.origin.Y = oy;
            nextTexture = null;
            nextWidth = -1;
            nextHeight = -1;
            kickSprite.InitModeFadeToFinish(bounceBulletFadeIncrement, fadeDelay, initialFadeDelay);
            return kickSprite;
        }
        /// <summary>
        /// Sets only the frame size, not nextTexture, so Texture returns whatever was last assigned
        /// through NextTexture, or trailTextureDarkBlue when nothing is set. A texture assigned
        /// through NextTexture stays in effect for every later plain Add until one of the typed Add
        /// methods resets nextTexture to null.
        /// </summary>
        public override KickSprite Add(Vector2 pos, float layerDepth, string id)
        {
            nextWidth = ballTrailWidth;
            nextHeight = ballTrailHeight;
            KickSprite kickSprite = base.Add(pos, layerDepth, id);
            nextWidth = -1;
            nextHeight = -1;
            kickSprite.InitModeFadeToFinish(fadeIncrement, fadeDelay, initialFadeDelay);
            return kickSprite;
        }
        /// <summary>
        /// Passes straight through, so the sprite gets the default ball-sized frame and no fade
        /// mode is started here.
        /// </summary>
        public override KickSprite Add(Vector2 pos, float layerDepth, int animateSpeed, string id)
        {
            return base.Add(pos, layerDepth, animateSpeed, id);
        }
        public override Point Origin
        {
            get
            {
                Point outPoint = Point.Zero;
                // Each power-up colour maps to its own pair of SpriteOrigins values; yellow and
                // any value not listed fall to the default pair.
                switch (nextColour)
                {
                    case PowerUpBalls.eColours.darkBlue:
                        {
                            outPoint.X = SpriteOrigins.ox_poweruptrailblue;
                            outPoint.Y = SpriteOrigins.oy_poweruptrailblue;
                            break;
                        }
                    case PowerUpBalls.eColours.green:
                        {
                            outPoint.X = SpriteOrigins.ox_poweruptrailgreen;
                            outPoint.Y = SpriteOrigins.oy_poweruptrailgreen;
                            break;
                        }
                    case PowerUpBalls.eColours.lightBlue:
                        {
                            outPoint.X = SpriteOrigins.ox_poweruptraillightblue;
                            outPoint.Y = SpriteOrigins.oy_poweruptraillightblue;
                            break;
                        }
                    case PowerUpBalls.eColours.orange:
                        {
                            outPoint.X = SpriteOrigins.ox_poweruptrailorange;
                            outPoint.Y = SpriteOrigins.oy_poweruptrailorange;
                            break;
                        }
                    case PowerUpBalls.eColours.pink:
                        {
                            outPoint.X = SpriteOrigins.ox_poweruptrailpink;
                            outPoint.Y = SpriteOrigins.oy_poweruptrailpink;
                            break;
                        }
                    case PowerUpBalls.eColours.purple:
                        {
                            outPoint.X = SpriteOrigins.ox_poweruptrailpurple;
                            outPoint.Y = SpriteOrigins.oy_poweruptrailpurple;
                            break;
                        }
                    case PowerUpBalls.eColours.red:
                        {
                            outPoint.X = SpriteOrigins.ox_poweruptrailred;
                            outPoint.Y = SpriteOrigins.oy_poweruptrailred;
                            break;
                        }
                    case PowerUpBalls.eColours.yellow:
                    default:
                        {
                            outPoint.X = SpriteOrigins.ox_poweruptrail;
                            outPoint.Y = SpriteOrigins.oy_poweruptrail;
                            break;
                        }
                }
                return outPoint;
            }
        }

        /// <summary>
        /// Non-null only inside an Add call or after NextTexture is set; otherwise every colour
        /// uses the shared dark-blue reference, which LoadContent points at the same texture as the
        /// others.
        /// </summary>
        public override Texture2D Texture
        {
            get
            {
                if (nextTexture != null)
                {
                    return nextTexture;
                }
                return trailTextureDarkBlue;
            }
        }

        public override SpriteFont SpriteFont
        {
            get { return null; }
        }

        public override Point FrameDimensions
        {
            get
            {
                // Both fields must be set; the typed Add methods always set them together and
                // reset both to -1.
                if (nextWidth != -1 && nextHeight != -1)
                    return new Point(nextWidth, nextHeight);
                return frameDimensions;
            }
        }

        public override int NumFramesToAnimate
        {
            get { return numFramesToAnimate; }
        }

        public override Point SheetDimensions
        {
            get { return sheetDimensions; }
        }

        /// <summary>
        /// Every colour and invader trail points at one loaded texture. The three invader origins
        /// share y 812 and step x by 65 (0, invaderWidth, 130), one invader frame width apart.
        /// </summary>
        public override void LoadContent()
        {
            trailTextureYellow =
                theGame.Content.Load<Texture2D>(@"images\bigtexture1");
            trailTextureRed = trailTextureYellow;
            trailTextureLightBlue = trailTextureYellow;
            trailTextureDarkBlue = trailTextureYellow;
            trailTextureOrange = trailTextureYellow;
            trailTexturePurple = trailTextureYellow;
            trailTexturePink = trailTextureYellow;
            trailTextureGreen = trailTextureYellow;
            arrTrailInvaders[0] = trailTextureYellow;
            arrTrailInvaders[1] = trailTextureYellow;
            arrTrailInvaders[2] = trailTextureYellow;
            arrOrigins[0] = new Point(0, 812);
            arrOrigins[1] = new Point(invaderWidth, 812);
            arrOrigins[2] = new Point(130, 812);
        }

        /// <summary>
        /// Nothing to do when a trail finishes its fade.
        /// </summary>
        protected override void IsFinishedCallback(KickSprite ks)
        {
        }

        public override int AnimateSpeed
        {
            get { return animateSpeed; }
        }

    }
}
