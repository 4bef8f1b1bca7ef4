/*
 * Spawns short star bursts at random points of the viewport, using four particle effects loaded
 * from content. Each Update advances the base transient sprites, steps all four effects by the
 * elapsed seconds, then, while fewer than MaxStars sprites are active, spawns at a random position
 * with a StarCreateProbability-in-1000 chance. Add picks one of the four effects at random and
 * triggers it there, returning no sprite. Draw renders the effects through the game's Mercury
 * renderer before the base sprites. LoadContent must run before Update or Draw, because the effect
 * fields stay null until then.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using ProjectMercury;

namespace IxsaNia
{
    /// <summary>
    /// Manages the creation and updating of TwinklingStar transient sprites
    /// </summary>
    public class TwinklingStars : TransientSprites
    {
        /// <summary>
        /// Sprite sheet
        /// </summary>
        Point sheetDimensions = new Point(6, 6);

        /// <summary>
        /// Size of each sprite frame
        /// </summary>
        Point frameDimensions = new Point(15, 25);

        /// <summary>
        /// How often to animate the sprite
        /// </summary>
        private const int animateSpeed = 12;

        /// <summary>
        /// Number of frames to play
        /// </summary>
        private const int numFramesToAnimate = 36;

        /// <summary>
        /// Number of different star colours
        /// </summary>
        private const int numStarTypes = 4;

        /// <summary>
        /// Random number for position
        /// </summary>
        private static Random rnd = new Random();

        /// <summary>
        /// Star textures
        /// </summary>
        private static Texture2D yellowStarTexture;
        private static Texture2D redStarTexture;
        private static Texture2D blueStarTexture;
        private static Texture2D greenStarTexture;

        /// <summary>
        /// Probability of stars being created (out of max rand).
        /// </summary>
        private int starCreateProbability = 40;
        /// <summary>
        /// Compared against rnd.Next(maxRand) once per Update, so the default 40 gives a 4% chance
        /// per frame; 0 or less never spawns, and 1000 or more spawns on every frame while under
        /// MaxStars.
        /// </summary>
        public int StarCreateProbability
        {
            get
            {
                return starCreateProbability;
            }
            set
            {
                starCreateProbability = value;
            }
        }

        /// <summary>
        /// Maximum number of stars
        /// </summary>
        private int maxStars = 20;
        /// <summary>
        /// Spawning stops while NumActiveSprites is at or above this value; it does not remove
        /// stars already shown.
        /// </summary>
        public int MaxStars
        {
            get
            {
                return maxStars;
            }
            set
            {
                maxStars = value;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="clientRect"></param>
        /// <param name="theGame"></param>
        /// <param name="gameLevelManager"></param>
        public TwinklingStars(Rectangle clientRect, Game theGame, GameLevelManager gameLevelManager)
            : base(clientRect, theGame, gameLevelManager)
        {
        }

        /// <summary>
        /// When the levels change, the properties for the stars might change, so
        /// we need to allow that.
        /// </summary>
        /// <param name="isRandom"></param>
        public void SetRandomSize(bool isRandom)
        {
            // Only one earlier value is kept, so two calls in a row lose the first setting and
            // ResetRandomSize restores the second.
            prevRandomSize = randomSize;
            randomSize = isRandom;
        }

        /// <summary>
        /// Return previous size
        /// </summary>
        public void ResetRandomSize()
        {
            // Both fields start true, so resetting before any SetRandomSize call leaves random
            // sizing on.
            randomSize = prevRandomSize;
        }

        /// <summary>
        /// Random size of stars.
        /// </summary>
        private bool randomSize = true;

        /// <summary>
        /// Previous random size setting, restored by ResetRandomSize.
        /// </summary>
        private bool prevRandomSize = true;

        /// <summary>
        /// Shared range for the spawn roll in Update and the size roll in AddOLD; the three size
        /// thresholds are cumulative, so each band covers 100 of the 1000 values.
        /// </summary>
        private const int maxRand = 1000;
        private const int starlargeProb = 100;
        private const int starMedProb = 200;
        private const int starSmallProb = 300;

        #region Standard Content members

        /// <summary>
        /// Standard LoadContent
        /// </summary>
        public override void LoadContent()
        {
            // These textures are static, so every instance shares whatever the last LoadContent
            // call loaded.
            yellowStarTexture = theGame.Content.Load<Texture2D>(@"images\staryellow");
            redStarTexture = theGame.Content.Load<Texture2D>(@"images\starred");
            greenStarTexture = theGame.Content.Load<Texture2D>(@"images\stargreen");
            blueStarTexture = theGame.Content.Load<Texture2D>(@"images\starblue");

            // Each effect is loaded, given the content manager for its own assets, then
            // initialised; Trigger, Update and RenderEffect are called on it only after these
            // steps.
            effectStarOY = theGame.Content.Load<ParticleEffect>("Emitters/StarOY");
            effectStarOY.LoadContent(theGame.Content);
            effectStarOY.Initialise();

            effectStarPB = theGame.Content.Load<ParticleEffect>("Emitters/StarPB");
            effectStarPB.LoadContent(theGame.Content);
            effectStarPB.Initialise();

            effectStarWR = theGame.Content.Load<ParticleEffect>("Emitters/StarWR");
            effectStarWR.LoadContent(theGame.Content);
            effectStarWR.Initialise();

            effectStarYG = theGame.Content.Load<ParticleEffect>("Emitters/StarYG");
            effectStarYG.LoadContent(theGame.Content);
            effectStarYG.Initialise();
        }

        /// <summary>
        /// Mappings of sprites to their sprite sheets
        /// </summary>
        public override Texture2D Texture
        {
            get
            {
                // Chosen again on every read, so two reads can return different colours; values 0
                // to 2 map to red, green and blue, and 3 falls to yellow.
                switch (rnd.Next(numStarTypes))
                {
                    case 0:
                        return redStarTexture;
                    case 1:
                        return greenStarTexture;
                    case 2:
                        return blueStarTexture;
                    default:
                        return yellowStarTexture;
                }
            }
        }

        /// <summary>
        /// No sprite font used.
        /// </summary>
        public override SpriteFont SpriteFont
        {
            get { return null; }
        }

        /// <summary>
        /// Capacity of the pool
        /// </summary>
        public override int PoolCapacity
        {
            get { return PoolConstants.twinklingStarsCapacity; }
        }

        #endregion

        #region Add

        public override KickSprite Add(Vector2 pos, float layerDepth, string id)
        {
            // One of four equally likely effects fires at pos; layerDepth and id are not used by
            // this path.
            switch (rnd.Next(4))
            {
                case 0:
                    this.effectStarOY.Trigger(pos);
                    break;
                case 1:
                    this.effectStarPB.Trigger(pos);
                    break;
                case 2:
                    this.effectStarWR.Trigger(pos);
                    break;
                case 3:
                    this.effectStarYG.Trigger(pos);
                    break;
            }

            // Callers get null, so any code that uses the returned sprite must check for it.
            return null;
        }

        /// <summary>
        /// Takes a pooled KickSprite from the base class and gives it a random scale when
        /// randomSize is set.
        /// </summary>
        public KickSprite AddOLD(Vector2 pos, float layerDepth, string id)
        {
            KickSprite ks;

            ks = base.Add(pos, layerDepth, id);
            
            // The scale is reset first so that ModifyScale starts from the base size and not from
            // a value left by the sprite's earlier use in the pool.
            ks.ResetScale();

            // With randOne from 0 to 999, for example 150 fails the large test (under 100) but
            // passes the medium test (under 200), giving scale 1.5; 250 gives 0.5 and 700 gives
            // 1.0.
            if (randomSize)
            {
                // Random number from 0 to maxRand - 1
                int randOne = rnd.Next(maxRand);
                // 10% large stars
                if (randOne < starlargeProb)
                    ks.ModifyScale(2.0f);
                // 10% med stars
                else if (randOne < starMedProb)
                    ks.ModifyScale(1.5f);
                // 10% small stars
                else if (randOne < starSmallProb)
                    ks.ModifyScale(0.5f);
                else
                    ks.ModifyScale(1.0f);
            }
            
            return ks;
        }

        #endregion  // Add

        #region Fixed Virtual Properties

        public override int AnimateSpeed
        {
            get { return TwinklingStars.animateSpeed; }
        }

        public override int NumFramesToAnimate
        {
            get { return TwinklingStars.numFramesToAnimate; }
        }

        public override Point FrameDimensions
        {
            get { return frameDimensions; }
        }

        public override Point SheetDimensions
        {
            get { return sheetDimensions; }
        }

        #endregion

        /// <summary>
        /// Deliberately empty: no cleanup or follow-up action is needed when a star finishes
        /// animating.
        /// </summary>
        protected override void IsFinishedCallback(KickSprite ks)
        {
            
        }

        #region Update & Draw

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // The particle effects take elapsed time in seconds as a float, and all four are
            // stepped every frame so bursts already running keep fading out even when no new star
            // is spawned.
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
            effectStarOY.Update(dt);
            effectStarPB.Update(dt);
            effectStarWR.Update(dt);
            effectStarYG.Update(dt);

            // Create semi-random stars
            if (this.NumActiveSprites < maxStars && rnd.Next(maxRand) < starCreateProbability)
            {
                // Random.Next excludes its upper bound, so x runs from 0 to Width - 1 and y from 0
                // to Height - 1 of the current viewport.
                Vector2 pos = new Vector2(rnd.Next(theGame.GraphicsDevice.Viewport.Width), rnd.Next(theGame.GraphicsDevice.Viewport.Height));
                Add(pos, SpriteConstants.starLayerDepth, "TwinklingStar");
            }
        }

        /// <summary>
        /// Assumes theGame is a Game1; the as cast gives null otherwise and the first RenderEffect
        /// call would then throw.
        /// </summary>
        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            Game1 game;
            game = theGame as Game1;

            // The particle effects are rendered first, before the base sprites are drawn, so the
            // sprites appear on top when both overlap.
            game.MercuryRenderer.RenderEffect(effectStarOY);
            game.MercuryRenderer.RenderEffect(effectStarPB);
            game.MercuryRenderer.RenderEffect(effectStarWR);
            game.MercuryRenderer.RenderEffect(effectStarYG);
            base.Draw(gameTime, spriteBatch);
        }

        #endregion

        #region Particle System

        /// <summary>
        /// Created and initialised in LoadContent; each one can show several bursts at once, since
        /// Trigger adds to an already running effect.
        /// </summary>
        private ParticleEffect effectStarOY;
        private ParticleEffect effectStarPB;
        private ParticleEffect effectStarWR;
        private ParticleEffect effectStarYG;

        #endregion


    }
}
