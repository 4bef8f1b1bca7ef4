/*
 * Keeps four destructible shields, each drawn from its own copy of one loaded image, and wears
 * them away pixel by pixel as bullets and invaders touch them. A hit test first checks sprite
 * bounds, then scans the overlapping pixels for one with nonzero alpha. On a hit, that base's
 * pixels are read into the shared baseData buffer, a ragged channel plus random 2x2 specks are set
 * to transparent, and the buffer is written back. LoadContent must run before any hit test or
 * draw, since it makes the textures, sprites and buffer. The powerup state decides whether bases
 * block, erode, are drawn, or are replaced by translucent wobble sprites, and RebuildBaseTextures
 * restores the saved undamaged pixels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics.PackedVector;

namespace IxsaNia
{
    public class Bases : IDisposable
    {
        /// <summary>
        /// One sprite per base, left to right; these are the ones hit-tested and, outside
        /// RebuildBases, drawn.
        /// </summary>
        List<Sprite> baseList = new List<Sprite>();
        /// <summary>
        /// Wobble animation sprites at the same positions as baseList, updated and drawn only while
        /// the RebuildBases powerup is active.
        /// </summary>
        List<Sprite> baseWobbleList = new List<Sprite>();
        Game theGame;

        /// <summary>
        /// Separate texture copies per base, so erosion on one base never shows on another; this
        /// class disposes them.
        /// </summary>
        List<Texture2D> baseTextures = new List<Texture2D>(numBases);
        /// <summary>
        /// Distance in pixels from the client bottom up to the top of every base.
        /// </summary>
        const int yOffset = 190;
        Rectangle clientRect;

        Random rnd = new Random();

        const int numBases = 4;
        int baseWidth;
        int baseHeight;
        int baseColumns;
        int baseRows;

        /// <summary>
        /// The H values set channel width, numH+1 pixels cleared per row (5 for player bullets, 13
        /// for invader bullets); the V values bound the random extra depth added in ErodeDown and
        /// ErodeUp.
        /// </summary>
        const int playerErodeH = 4;
        const int playerErodeV = 30;
        const int invaderErodeH = 12;
        const int invaderErodeV = 30;
        /// <summary>
        /// Upper bound, before multiplying by the invader's Scale, of the random ragged border
        /// cleared around an invader's overlap.
        /// </summary>
        const int rndInvaderErode = 24;

        /// <summary>
        /// Number of 2x2 specks cleared by each ErodeRandom call.
        /// </summary>
        const int numErodeRandom = 40;

        const int baseWobbleColumns = 2;        // normal and greyed stages
        const int baseWobbleRows = 11;      // frame animation
        const int baseWobbleAnimateSpeed = 4;      // frame animation

        Texture2D baseTexture;
        Texture2D baseWobbleTexture;

        /// <summary>
        /// Scratch pixel buffer shared by all bases; each hit method fills it from one base's
        /// texture with GetData before editing and writes it back with SetData, so it carries
        /// nothing between calls. Sized in LoadContent; every base copy has base1's dimensions.
        /// </summary>
        Color[] baseData;

        /// <summary>
        /// Besides throttling CheckInvaderHitBase, this value is added to the random depth in
        /// ErodeDown and ErodeUp, so a bullet channel always reaches at least ten rows past the hit
        /// row (unless the texture edge comes first).
        /// </summary>
        const int numFramesBetweenBaseChecks = 10;      // checks how often a base is damaged by an invader (when sitting over base)

        GameLevelManager gameLevelManager;

        public float ActualStartY
        {
            get { return actualStartY; }
        }

        /// <summary>
        /// Screen y of the top of every base, set once in LoadContent.
        /// </summary>
        float actualStartY;
        /// <summary>
        /// Nine points per base, filled in LoadContent and passed to the star field each time the
        /// bases are rebuilt.
        /// </summary>
        List<Vector2> starPositions = new List<Vector2>(20);

        public List<Sprite> BaseList
        {
            get { return baseList; }
        }

        /// <summary>
        /// Only stores settings; nothing is loaded or built until LoadContent.
        /// </summary>
        public Bases(Rectangle clientRect, Game theGame, int baseWidth, int baseHeight, int baseColumns, int baseRows,
            GameLevelManager gameLevelManager)
        {
            this.clientRect = clientRect;
            this.theGame = theGame;
            this.baseHeight = baseHeight;
            this.baseWidth = baseWidth;
            this.baseColumns = baseColumns;
            this.baseRows = baseRows;
            this.gameLevelManager = gameLevelManager;
        }

        public void CreateBaseTextures()
        {
            // create our base textures - we save these so we can do some rebuilding if we want to
            baseTexture = theGame.Content.Load<Texture2D>(@"images\base1");
            baseWobbleTexture = theGame.Content.Load<Texture2D>(@"images\basewobble");

            // data keeps the undamaged base1 pixels for RebuildBaseTextures; each base then gets a
            // new texture of the same size filled from it.
            data = new Color[baseTexture.Width * baseTexture.Height];
            baseTexture.GetData<Color>(data);

            for (int i = 0; i < numBases; i++)
            {
                Texture2D texture = new Texture2D(theGame.GraphicsDevice, baseTexture.Width, baseTexture.Height);
                texture.SetData<Color>(data);

                baseTextures.Add(texture);
            }    
        }

        /// <summary>
        /// Puts the saved pixels back into every base, undoing all erosion, then adds stars beside
        /// the bases. Needs CreateBaseTextures first, which fills data and baseTextures.
        /// </summary>
        public void RebuildBaseTextures()
        {
            for (int i = 0; i < numBases; i++)
            {
                baseTextures[i].SetData<Color>(data);
            }

            PlaceStars();
        }

        //=============================================
        // twinkle some stars near the base positions
        private void PlaceStars()
        {
            // Random sizing is switched off while the base stars are added, and ResetRandomSize is
            // called once they are in.
            gameLevelManager.TwinklingStars.SetRandomSize(false);

            foreach (Vector2 starVector in starPositions)
            {
                gameLevelManager.TwinklingStars.Add(starVector, 0.92f, "TwinklingStar");
            }

            gameLevelManager.TwinklingStars.ResetRandomSize();
        }

        public void LoadContent()
        {
            // create the base textures
            CreateBaseTextures();

            // The gap is computed in integer arithmetic, and half a gap is left at each side. E.g.
            // width 800, baseWidth 100: gap = (800 - 400) / 4 = 100, so bases start at Left + 50,
            // 250, 450 and 650, the last ending 50 pixels from the right edge.
            float gap = (clientRect.Width - (baseWidth * numBases)) / numBases;

            float x = clientRect.Left + (gap / 2);
            float y = clientRect.Bottom - yOffset;
            actualStartY = y;

            for (int i = 0; i < numBases; i++)
            {
                // Reuses the baseTexture field for the current copy, so after the loop it refers
                // to the last base's texture, whose size is used for baseData below.
                baseTexture = baseTextures[i];
                Vector2 position = new Vector2(x, y);
                AutomatedSprite anim = new AutomatedSprite(baseTexture, position, new Point(baseWidth, baseHeight), 
                    0, new Point(0, 0), new Point(baseColumns, baseRows), Vector2.Zero, null, 0);
                
                anim.LayerDepth = 0.91f;

                baseList.Add(anim);

                // The wobble sprite shares the base's position and frame size and is tinted to
                // alpha 64 of 255, so it shows as a translucent overlay.
                anim = new AutomatedSprite(baseWobbleTexture, position, new Point(baseWidth, baseHeight),
                    0, new Point(0, 0), new Point(baseWobbleColumns, baseWobbleRows), Vector2.Zero,
                    baseWobbleAnimateSpeed, null, 0);

                anim.LayerDepth = 0.91f;
                anim.Colour = new Color(255, 255, 255, 64);

                baseWobbleList.Add(anim);

                // little stars
                starPositions.Add(new Vector2(position.X - 20, position.Y + baseHeight - 10));
                starPositions.Add(new Vector2(position.X - 20, position.Y + (baseHeight/2) - 10));
                starPositions.Add(new Vector2(position.X - 20, position.Y - 10)); 

                starPositions.Add(new Vector2(position.X + baseWidth + 10, position.Y + baseHeight - 10));
                starPositions.Add(new Vector2(position.X + baseWidth + 10, position.Y + (baseHeight / 2) - 10));
                starPositions.Add(new Vector2(position.X + baseWidth + 10, position.Y - 10));

                // These three sit 30 pixels above the base top at a quarter, half and three
                // quarters of its width, giving nine stars per base, 36 in all.
                starPositions.Add(new Vector2(position.X + (baseWidth / 4) - 4, position.Y - 30));
                starPositions.Add(new Vector2(position.X + (baseWidth / 2) - 4, position.Y - 30));
                starPositions.Add(new Vector2(position.X + (baseWidth - (baseWidth / 4)) - 4, position.Y - 30));

                // Next base starts one base width plus one gap further right.
                x += baseWidth + gap;
            }

            baseData = new Color[baseTexture.Width * baseTexture.Height];
        }

        /// <summary>
        /// Under Exposed, bases neither stop nor take hits. Under BouncingBullets or RebuildBases,
        /// any box overlap stops the bullet with no pixel test and no erosion. Otherwise the first
        /// base whose box overlaps decides, through the pixel test that also erodes it.
        /// </summary>
        public bool HasInvaderBulletHitBase(Sprite bullet)
        {
            if (gameLevelManager.PowerupManager.CurrentPowerdownType 
                == PowerUpDownManager.PowerdownTypes.Exposed)
            {
            return false;
            }

            foreach (Sprite theBase in baseList)
            {
                if (theBase.HasCollided(bullet))
                {
                    if (gameLevelManager.PowerupManager.CurrentPowerupType == PowerUpDownManager.PowerupTypes.BouncingBullets)
                        return true;
                    else if (gameLevelManager.PowerupManager.CurrentPowerupType == PowerUpDownManager.PowerupTypes.RebuildBases)
                        return true;
                    else
                        return HasInvaderBulletHitBasePixels(bullet, theBase);
                }
            }

            return false;
        }

        //================================================================
        // erode random pixels
        private void ErodeRandom(int row, int col, int maxHeight, int maxWidth, int numH, int rndV, Texture2D texture,
            bool reverseY)
        {
            // Each speck lands either just right of the channel (col + numH plus 0-9) or just left
            // of it (col minus 0-9); Next(1000) above 500 picks right, 499 times in 1000.
            // Vertically it lies up to 19 rows before row + rndV, or with reverseY up to 19 rows
            // beyond row - rndV.
            Color nullColour = new Color(0, 0, 0, 0);

            for (int i = 0; i < numErodeRandom; i++)
            {
                int x;
                int chance = rnd.Next(1000);
                if (chance > 500)
                {
                    x = col + numH + rnd.Next(10);
                    x = (int)MathHelper.Clamp(x, 0, (maxWidth - 2));
                }
                else
                {
                    x = col - rnd.Next(10);
                    x = (int)MathHelper.Clamp(x, 0, (maxWidth - 2));
                }

                int y;
                if (reverseY)
                {
                    y = row - rndV - rnd.Next(20);
                }
                else
                {
                    y = row + rndV - rnd.Next(20);
                }

                // Clamping x and y to two less than the size keeps the whole 2x2 block, including
                // the +1 column and the +maxWidth row, inside the buffer.
                y = (int)MathHelper.Clamp(y, 0, (maxHeight - 2));

                // Only baseData is changed here; the calling erode method uploads it.
                int indexTopLeft = (y * maxWidth) + x;

                baseData[indexTopLeft] = nullColour;
                baseData[indexTopLeft + 1] = nullColour;
                baseData[indexTopLeft + maxWidth] = nullColour;
                baseData[indexTopLeft + maxWidth + 1] = nullColour;
            }
        }

        /// <summary>
        /// For invader bullets: row and col are the hit pixel in texture coordinates, and a channel
        /// is cleared from the texture's top row down past it. Depth y = hit row + 10 + Next(numV),
        /// and rows 0 to y are cleared, capped at the texture height. E.g. hit row 5, Next(30)
        /// giving 20: y = 35, so rows 0 to 35 are cleared.
        /// </summary>
        private void ErodeDown(int row, int col, int maxHeight, int maxWidth, int numH, int numV, Texture2D texture,
            Rectangle collisionRect)
        {
            Color nullColour = new Color(0, 0, 0, 0);

            int x;
            int y = rnd.Next(numV) + numFramesBetweenBaseChecks;       // rnd erode vertically
            int count = 0;
            int numHErode = 0;

            int localRow = row;
            row = 0;

            y += localRow;

            // Here x walks rows and yy walks columns; count makes the loop run y+1 times. Each
            // row's start column jitters by -4 to +3 around col, clamped, and numH+1 pixels are
            // cleared rightwards, stopping at the texture edge.
            for (x = row; (x < maxHeight) && (count <= y); x++)
            {
                count++;
                numHErode = 0;
                int localCol = col;

                localCol += rnd.Next(4);
                localCol -= rnd.Next(5);
                localCol = (int)MathHelper.Clamp(localCol, 0, (maxWidth - 1));

                for (int yy = localCol; ((yy < maxWidth) && (numHErode <= numH)); yy++)
                {
                    numHErode++;

                    baseData[(x * maxWidth) + yy] = nullColour;
                }                
            }

            // row is 0 by now, so the specks fall around row y, the far end of the channel.
            ErodeRandom(row, col, maxHeight, maxWidth, numH, y, texture, false);

            // Uploads the whole buffer, so the caller must have filled baseData from this same
            // texture first, or other pixels would be overwritten.
            texture.SetData<Color>(baseData);
        }

        /// <summary>
        /// Mirror of ErodeDown for player bullets: the channel starts at the bottom row and climbs
        /// past the hit. localRow is the hit's distance from the bottom; e.g. height 60, hit row 40
        /// gives localRow 19, and Next(30) giving 5 makes y = 34, so rows 59 up to 25 are cleared.
        /// </summary>
        private void ErodeUp(int row, int col, int maxHeight, int maxWidth, int numH, int numV, Texture2D texture,
            Rectangle collisionRect)
        {
            Color nullColour = new Color(0, 0, 0, 0);

            int x;
            int y = rnd.Next(numV) + numFramesBetweenBaseChecks;       // rnd erode vertically
            int count = 0;
            int numHErode = 0;

            int localRow = (maxHeight - 1) - row;
            row = (maxHeight - 1);

            y += localRow;

            for (x = row; (x >= 0) && (count <= y); x--)
            {
                count++;
                int localCol = col;

                localCol += rnd.Next(4);
                localCol -= rnd.Next(5);
                localCol = (int)MathHelper.Clamp(localCol, 0, (maxWidth - 1));

                numHErode = 0;
                for (int yy = localCol; ((yy < maxWidth) && (numHErode <= numH)); yy++)
                {
                    numHErode++;

                    baseData[(x * maxWidth) + yy] = nullColour;
                }                
            }

            // With row at the bottom and reverseY set, the specks land around row (maxHeight - 1)
            // - y, the top end of the channel.
            ErodeRandom(row, col, maxHeight, maxWidth, numH, y, texture, true);

            texture.SetData<Color>(baseData);
        }

        /// <summary>
        /// Player bullets pass through bases that are exposed or being rebuilt; otherwise the first
        /// base whose box overlaps decides through the pixel test, which also erodes it.
        /// </summary>
        public bool HasPlayerBulletHitBase(Sprite bullet)
        {
            if (gameLevelManager.PowerupManager.CurrentPowerdownType 
                == PowerUpDownManager.PowerdownTypes.Exposed)
            {
                return false;
            }

            if (gameLevelManager.PowerupManager.CurrentPowerupType == PowerUpDownManager.PowerupTypes.RebuildBases)
            {
                return false;
            }

            foreach (Sprite theBase in baseList)
            {
                if (theBase.HasCollided(bullet))
                {
                    return HasPlayerBulletHitBasePixels(bullet, theBase);
                }
            }

            return false;
        }

        //====================================================
        // this will erode some pixels in the base at the middle-row points of intersect
        public void CheckInvaderHitBase(InvaderSprite invader)
        {
            if (gameLevelManager.PowerupManager.CurrentPowerdownType 
                == PowerUpDownManager.PowerdownTypes.Exposed)
            {
                return;
            }
            
            // Throttle: the invader is skipped until its NumFramesSinceBaseCheck reaches 10, and
            // the counter is reset to 0 whenever it overlaps a base.
            if (invader.NumFramesSinceBaseCheck < numFramesBetweenBaseChecks)
                return;
 
            // Every base the invader overlaps is eroded, not just the first, each with its own
            // GetData and SetData on the shared buffer.
            foreach (Sprite theBase in baseList)
            {
                if (theBase.HasCollided(invader))
                {
                    invader.NumFramesSinceBaseCheck = 0;

                    Color nullColour = new Color(0, 0, 0, 0);

                    // The invader's size is scaled and the base's is not. The intersection is in
                    // screen coordinates and becomes a texture index by subtracting the base's
                    // top-left, which relies on the base sprite's Width matching its texture
                    // width.
                    Rectangle invaderRect = new Rectangle((int)invader.Position.X, (int)invader.Position.Y, (int)(invader.Width * invader.Scale), (int)(invader.Height * invader.Scale));
                    Rectangle baseRect = new Rectangle((int)theBase.Position.X, (int)theBase.Position.Y, (int)theBase.Width, (int)theBase.Height);

                    Rectangle intersection = Rectangle.Intersect(invaderRect, baseRect);

                    theBase.Texture.GetData<Color>(baseData);

                    // In this and the pixel-test loops, x is the screen row and y the screen
                    // column. Each overlap row is cleared, then widened by a random amount to the
                    // left and to the right, giving a ragged outline.
                    for (int x = intersection.Top; x < intersection.Bottom; x++)
                    {
                        for (int y = intersection.Left; y < intersection.Right; y++)
                        {
                            int realy = x - baseRect.Top;
                            int realx = y - baseRect.Left;

                            int arrayIndex = realy * baseRect.Width;
                            arrayIndex += realx;

                            baseData[arrayIndex] = nullColour;    // overwrite texture with null color
                        }

                        // E.g. Scale 1, overlap starting at screen x 300 and Next(24) giving 10:
                        // pixels 290 to 299 on this row are cleared too. Clamping to the base
                        // edges, with the loops stopping below the upper bound, keeps every column
                        // inside the texture.
                        int ix = intersection.Left - rnd.Next((int)(rndInvaderErode * invader.Scale));
                        ix = (int)MathHelper.Clamp(ix, baseRect.Left, baseRect.Right);

                        for (int y = ix; y < intersection.Left; y++)
                        {
                            int realy = x - baseRect.Top;
                            int realx = y - baseRect.Left;

                            int arrayIndex = realy * baseRect.Width;
                            arrayIndex += realx;

                            baseData[arrayIndex] = nullColour;    // overwrite texture with null color
                        }

                        int xr = intersection.Right;
                        int ir = intersection.Right + rnd.Next((int)(rndInvaderErode * invader.Scale));
                        ir = (int)MathHelper.Clamp(ir, baseRect.Left, baseRect.Right);

                        for (int y = xr; y < ir; y++)
                        {
                            int realy = x - baseRect.Top;
                            int realx = y - baseRect.Left;

                            int arrayIndex = realy * baseRect.Width;
                            arrayIndex += realx;

                            baseData[arrayIndex] = nullColour;    // overwrite texture with null color
                        }
                    }

                    // Below the overlap, each column is also cut downward from the overlap's last
                    // row by a random 0 to (24 * Scale - 1) rows, clamped to the base bottom.
                    for (int y = intersection.Left; y < intersection.Right; y++)
                    {
                        int realx = y - baseRect.Left;

                        int xb = intersection.Bottom - 1;
                        int ib = xb + rnd.Next((int)(rndInvaderErode * invader.Scale));
                        ib = (int)MathHelper.Clamp(ib, baseRect.Top, baseRect.Bottom);

                        for (int x = xb; x < ib; x++)
                        {
                            int realy = x - baseRect.Top;

                            int arrayIndex = realy * baseRect.Width;
                            arrayIndex += realx;

                            baseData[arrayIndex] = nullColour;    // overwrite texture with null color
                        }
                    }

                    // One upload per overlapped base, after all three clearing passes.
                    theBase.Texture.SetData<Color>(baseData);

                }
            }
        }

        /// <summary>
        /// Scans the overlap from the top row down, left to right, so the topmost opaque pixel is
        /// found first. An empty intersection skips the loops and returns false. On a hit,
        /// ErodeDown cuts the channel, chippings and particles are spawned at the bullet's
        /// position, and true is returned.
        /// </summary>
        private bool HasInvaderBulletHitBasePixels(Sprite bullet, Sprite theBase)
        {
            Rectangle bulletRect = new Rectangle((int)bullet.Position.X, (int)bullet.Position.Y, (int)bullet.Width, (int)bullet.Height);
            Rectangle baseRect = new Rectangle((int)theBase.Position.X, (int)theBase.Position.Y, (int)theBase.Width, (int)theBase.Height);

            Rectangle intersection = Rectangle.Intersect(bulletRect, baseRect);
          
                theBase.Texture.GetData<Color>(baseData);

                for (int x = intersection.Top; x < intersection.Bottom; x++)
                {
                    for (int y = intersection.Left; y < intersection.Right; y++)
                    {
                        int realy = x - baseRect.Top;
                        int realx = y - baseRect.Left;

                        int arrayIndex = realy * baseRect.Width;
                        arrayIndex += realx;

                        Color colour = baseData[arrayIndex];

                        if (colour.A != 0)
                        {
                            ErodeDown(realy, realx, theBase.Texture.Height, theBase.Texture.Width, invaderErodeH,
                                invaderErodeV, theBase.Texture, intersection);

                            gameLevelManager.BaseChippings.Add(bullet.Position);
                            gameLevelManager.ParticlesManager.AddBaseParticles(bullet.Position);

                            return true;
                        }
                    }
                }

                return false;
        }

        /// <summary>
        /// Same as the invader test, but rows are scanned from the bottom up so the lowest opaque
        /// pixel is found first, and ErodeUp cuts the narrower player channel.
        /// </summary>
        private bool HasPlayerBulletHitBasePixels(Sprite bullet, Sprite theBase)
        {
            Rectangle bulletRect = new Rectangle((int)bullet.Position.X, (int)bullet.Position.Y, (int)bullet.Width, (int)bullet.Height);
            Rectangle baseRect = new Rectangle((int)theBase.Position.X, (int)theBase.Position.Y, (int)theBase.Width, (int)theBase.Height);

            Rectangle intersection = Rectangle.Intersect(bulletRect, baseRect);

            theBase.Texture.GetData<Color>(baseData);

            for (int x = intersection.Bottom - 1; x >= intersection.Top; x--)
            {
                for (int y = intersection.Left; y < intersection.Right; y++)
                {
                    int realy = x - baseRect.Top;
                    int realx = y - baseRect.Left;

                    int arrayIndex = realy * baseRect.Width;
                    arrayIndex += realx;

                    Color colour = baseData[arrayIndex];

                    if (colour.A != 0)
                    {
                        ErodeUp(realy, realx, theBase.Texture.Height, theBase.Texture.Width, playerErodeH,
                            playerErodeV, theBase.Texture, intersection);

                        gameLevelManager.BaseChippings.Add(bullet.Position);
                        gameLevelManager.ParticlesManager.AddBaseParticles(bullet.Position);

                        return true;
                    }
                }
            }

            return false;
        }

        #region IDisposable Members

        /// <summary>
        /// The finalizer passes false, so textures are not touched and only the disposed flag is
        /// set; they are released through Dispose().
        /// </summary>
        ~Bases()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases only the per-base copies; base1 and basewobble were loaded through the
        /// ContentManager, which owns them. The disposed flag makes repeat calls do nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    foreach (Texture2D texture in baseTextures)
                    {
                        texture.Dispose();
                    }
                }

                disposed = true;
            }
        }

        #endregion

        /// <summary>
        /// Only the wobble sprites animate, and only during RebuildBases; base sprites change look
        /// solely through texture edits.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
            if (gameLevelManager.PowerupManager.CurrentPowerupType == PowerUpDownManager.PowerupTypes.RebuildBases)
            {
                foreach (Sprite theBase in baseWobbleList)
                {
                    theBase.Update(gameTime, clientRect);
                }
            }
        }

        /// <summary>
        /// Draws nothing while Exposed; during RebuildBases the wobble overlays replace the bases,
        /// otherwise the current eroded base textures are drawn.
        /// </summary>
        public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (gameLevelManager.PowerupManager.CurrentPowerdownType 
                == PowerUpDownManager.PowerdownTypes.Exposed)
            {
                return;
            }
            
            if (gameLevelManager.PowerupManager.CurrentPowerupType == PowerUpDownManager.PowerupTypes.RebuildBases)
            {
                foreach (Sprite theBase in baseWobbleList)
                {
                    theBase.Draw(gameTime, spriteBatch);
                }
            }
            else
            {
                foreach (Sprite theBase in baseList)
                {
                    theBase.Draw(gameTime, spriteBatch);

                }
            }
        }

        /// <summary>
        /// Undamaged base1 pixels saved by CreateBaseTextures and copied back into every base by
        /// RebuildBaseTextures.
        /// </summary>
        Color[] data;

        /// <summary>
        /// Set by Dispose(bool) so the textures are released only once.
        /// </summary>
        bool disposed = false;
    }

}
