using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace IxsaNia
{
    /// <summary>
    /// The formation of invaders: 5 rows by 11 columns of cells. The whole grid moves sideways at
    /// the gameplay speed, steps down and turns at the client edges, and speeds up as it thins out.
    /// Shots that hit an invader score and explode it; clearing the grid ends the level and a grid
    /// reaching MaxYPos ends the game. On the invader bonus level the grid takes one of the bonus
    /// patterns and only the highlighted invader may be shot.
    /// </summary>
    public class InvadersGrid
    {
        #region Fields
        const int invaderWidth = 65;
        const int invaderHeight = 55;
        const int invaderCollisionOffset = 10;
        const float invaderLayerDepth = 0.7f;
        const int defaultNumHitsToDestroy = 1;

        const int numRows = 5;
        const int numColumns = 11;
        const int columnGap = 10;
        const int rowGap = 10;
        /// <summary>
        /// The grid turns this far inside the left and right client edges.
        /// </summary>
        const int screenMargin = 10;
        const int stepDown = 20;
        /// <summary>
        /// A heartbeat sounds every time the grid has marched this far sideways, so the beat
        /// quickens with the speed.
        /// </summary>
        const float marchStepDistance = 40.0f;

        const float minScale = 0.25f;
        const float maxScale = 1.0f;
        const float scaleInc = 0.01f;

        /// <summary>
        /// Each type has a 3 x 6 sheet of 65 x 55 frames on the shared texture; origins are
        /// indexed by NumID - 1.
        /// </summary>
        static readonly Point sheetSize = new Point(3, 6);
        static readonly Point[] invaderOrigins = 
        {
            new Point(0, 258),
            new Point(195, 258),
            new Point(390, 320)
        };

        static readonly Vector2 smallExplosionOffset = new Vector2(16, 16);

        /// <summary>
        /// Formations, top row first: '1', '2' and '3' place an invader of that NumID, '.' leaves
        /// the cell empty.
        /// </summary>
        static readonly string[] normalFormation =
        {
            "33333333333",
            "22222222222",
            "22222222222",
            "11111111111",
            "11111111111"
        };

        /// <summary>
        /// One per GameplayStateManager.GetAndIncInvaderBonusLevelPattern value (0 to 20); 7, the
        /// trial pattern, is the circles.
        /// </summary>
        static readonly string[][] bonusFormations =
        {
            new string[] { "3.3.3.3.3.3", ".2.2.2.2.2.", "2.2.2.2.2.2", ".1.1.1.1.1.", "1.1.1.1.1.1" },
            new string[] { "3.........3", ".2.......2.", "..2.....2..", "...1...1...", "....1.1...." },
            new string[] { ".....3.....", "....2.2....", "...2...2...", "..1.....1..", ".1.......1." },
            new string[] { "3.........3", "..2.....2..", ".....1.....", "..2.....2..", "3.........3" },
            new string[] { ".....3.....", "...2...2...", ".1.......1.", "...2...2...", ".....3....." },
            new string[] { "3.3.3.3.3.3", "2.2.2.2.2.2", "2.2.2.2.2.2", "1.1.1.1.1.1", "1.1.1.1.1.1" },
            new string[] { "333.....333", "222.....222", "222.....222", "111.....111", "111.....111" },
            new string[] { ".111...222.", "1...1.2...2", "1...1.2...2", "1...1.2...2", ".111...222." },
            new string[] { ".....3.....", "....222....", "...22222...", "..1111111..", ".111111111." },
            new string[] { ".333333333.", "..2222222..", "...22222...", "....111....", ".....1....." },
            new string[] { "33333333333", "2.........2", "2.........2", "1.........1", "11111111111" },
            new string[] { ".....3.....", ".....2.....", "22222222222", ".....1.....", ".....1....." },
            new string[] { "3...3...3..", ".2...2...2.", "..2...2...2", "...1...1...", "1...1...1.." },
            new string[] { ".333...333.", "33333.33333", ".222222222.", "...11111...", ".....1....." },
            new string[] { "..3.....3..", "..3.....3..", "...........", "2.........2", ".111111111." },
            new string[] { "1.......1..", ".1.....1.1.", "..2...2...2", "...2.2.....", "....3......" },
            new string[] { "33333333333", "...........", "...........", "...........", "11111111111" },
            new string[] { "2....3....2", "2....3....2", "2....3....2", "2....3....2", "1....1....1" },
            new string[] { ".....3.....", "....333....", "...3.2.3...", ".....2.....", ".....1....." },
            new string[] { "33..22..33.", "33..22..33.", "..11..11..1", "..11..11..1", "22..33..22." },
            new string[] { ".....3.....", "...22222...", ".111111111.", "...22222...", ".....3....." }
        };

        static Random rnd = new Random();

        private enum HitType { PlayerBullet, SideGun, Bounce }

        private Rectangle clientRect;
        private Game1 theGame;
        private GameLevelManager gameLevelManager;
        private ExplodingInvaders explodingInvaders;
        private SmallExplosions smallExplosions;

        Texture2D invaderTexture;

        /// <summary>
        /// Indexed [row, column]; null where there is no invader or it has been destroyed.
        /// </summary>
        private InvaderSprite[,] invaders = new InvaderSprite[numRows, numColumns];
        private int numInvadersRemaining;
        private InvaderSprite highlightedInvader;
        private bool allInvadersExploded;

        /// <summary>
        /// Top-left of the cell [0, 0]. topY is where the grid started; a rewind climbs no higher.
        /// </summary>
        private Vector2 gridPosition;
        private float topY;
        /// <summary>
        /// 1 marches right, -1 left. A rewind moves the other way.
        /// </summary>
        private int direction = 1;
        private float speed;
        private bool isMoving = true;
        private bool isRewinding;
        private float distanceSinceHeartbeat;
        private bool isHeartbeat2Next;

        private float scale = maxScale;
        private bool isScalingDown;
        private bool isScalingUp;

        private int maxYPos;
        private Vector2 currentTopLeft;
        private Vector2 currentBottomRight;
        #endregion

        #region Properties
        public GameLevelManager GameLevelManager
        {
            get { return gameLevelManager; }
        }

        public int MaxYPos
        {
            set { maxYPos = value; }
        }

        public int NumInvadersRemaining
        {
            get { return numInvadersRemaining; }
        }

        public bool AllInvadersExploded
        {
            get { return allInvadersExploded; }
        }

        public int InvaderWidth
        {
            get { return invaderWidth; }
        }

        public int InvaderHeight
        {
            get { return invaderHeight; }
        }

        /// <summary>
        /// Bounds of the live invaders as drawn (scaled), from the last update.
        /// </summary>
        public Vector2 CurrentTopLeft
        {
            get { return currentTopLeft; }
        }

        public Vector2 CurrentBottomRight
        {
            get { return currentBottomRight; }
        }

        public bool IsScalingDown
        {
            set { isScalingDown = value; }
        }

        public bool IsScalingUp
        {
            set { isScalingUp = value; }
        }
        #endregion

        #region Initialization
        public InvadersGrid(Rectangle clientRect, Game1 theGame, GameLevelManager gameLevelManager,
            ExplodingInvaders explodingInvaders, SmallExplosions smallExplosions)
        {
            this.clientRect = clientRect;
            this.theGame = theGame;
            this.gameLevelManager = gameLevelManager;
            this.explodingInvaders = explodingInvaders;
            this.smallExplosions = smallExplosions;
        }

        public void LoadContent(int left, int top)
        {
            invaderTexture = theGame.Content.Load<Texture2D>(@"images\bigtexture1");

            gridPosition = new Vector2(left + screenMargin, top);
            topY = top;

            string[] formation = normalFormation;
            if (gameLevelManager.IsBonusLevel)
            {
                formation = bonusFormations[GameplayStateManager.GetAndIncInvaderBonusLevelPattern()];
            }

            for (int row = 0; row < numRows; row++)
            {
                for (int column = 0; column < numColumns; column++)
                {
                    if (formation[row][column] == '.')
                    {
                        continue;
                    }

                    int id = formation[row][column] - '0';

                    // The grid places the invaders itself, so they get no speed of their own.
                    InvaderSprite invader = new InvaderSprite(invaderTexture, Vector2.Zero,
                        new Point(invaderWidth, invaderHeight), invaderCollisionOffset, Point.Zero,
                        sheetSize, Vector2.Zero, 0, "", 0);

                    // Init clears NumID and the origin, so both are set after construction.
                    invader.NumID = id;
                    invader.origin = invaderOrigins[id - 1];
                    invader.LayerDepth = invaderLayerDepth;
                    invader.InvadersGrid = this;

                    invaders[row, column] = invader;
                    numInvadersRemaining++;
                }
            }

            UpdateInvadersSpeed();
            PlaceInvaders();
        }
        #endregion

        #region Movement
        public void StartInvadersMoving()
        {
            isMoving = true;
        }

        public void StopInvadersMoving()
        {
            isMoving = false;
        }

        /// <summary>
        /// Re-reads the march speed and animation speed for the number of invaders left and the
        /// current power-up.
        /// </summary>
        public void UpdateInvadersSpeed()
        {
            speed = theGame.GameplayStateManager.GetInvadersSpeed(numInvadersRemaining);
            int animateSpeed = theGame.GameplayStateManager.GetInvadersAnimateSpeed(numInvadersRemaining);

            foreach (InvaderSprite invader in invaders)
            {
                if (invader != null)
                {
                    invader.AminateSpeed = animateSpeed;
                }
            }
        }

        /// <summary>
        /// The grid runs back the way it came, stepping up instead of down at the edges, until the
        /// rewind power-up ends or the grid is back at its starting height.
        /// </summary>
        public void BeginRewind()
        {
            isRewinding = true;
            UpdateInvadersSpeed();
        }

        public void EndRewind()
        {
            isRewinding = false;
            UpdateInvadersSpeed();
        }

        private void March(float elapsed)
        {
            int moveDirection = isRewinding ? -direction : direction;

            gridPosition.X += moveDirection * speed * elapsed;
            PlaceInvaders();

            // How far the leading invader has gone past the edge it is moving towards.
            float overshoot;
            if (moveDirection > 0)
            {
                overshoot = currentBottomRight.X - (clientRect.Right - screenMargin);
            }
            else
            {
                overshoot = (clientRect.Left + screenMargin) - currentTopLeft.X;
            }

            if (overshoot > 0)
            {
                gridPosition.X -= moveDirection * overshoot;

                if (!isRewinding)
                {
                    gridPosition.Y += stepDown;
                    direction = -direction;
                }
                else if (gridPosition.Y > topY)
                {
                    gridPosition.Y = Math.Max(topY, gridPosition.Y - stepDown);
                    direction = -direction;
                }
                else
                {
                    // Back at the top: the rewind has run its course. The grid waits at the edge
                    // until EndRewind, then marches on away from it.
                    gameLevelManager.PowerupManager.EndRewindPowerup();
                }
            }

            if (!isRewinding)
            {
                distanceSinceHeartbeat += speed * elapsed;
                if (distanceSinceHeartbeat >= marchStepDistance)
                {
                    distanceSinceHeartbeat = 0;

                    if (isHeartbeat2Next)
                    {
                        theGame.SoundManager.PlayHeartbeat2Sound();
                    }
                    else
                    {
                        theGame.SoundManager.PlayHeartbeat1Sound();
                    }

                    isHeartbeat2Next = !isHeartbeat2Next;
                }
            }
        }

        private void UpdateScale()
        {
            if (isScalingDown)
            {
                scale -= scaleInc;
                if (scale <= minScale)
                {
                    scale = minScale;
                    isScalingDown = false;
                }
                SetInvadersScale();
            }

            if (isScalingUp)
            {
                scale += scaleInc;
                if (scale >= maxScale)
                {
                    scale = maxScale;
                    isScalingUp = false;
                }
                SetInvadersScale();
            }
        }

        private void SetInvadersScale()
        {
            foreach (InvaderSprite invader in invaders)
            {
                if (invader != null)
                {
                    invader.Scale = scale;
                }
            }
        }

        /// <summary>
        /// Puts every invader in its cell, a scaled invader centred in it, and records the bounds
        /// of the live invaders.
        /// </summary>
        private void PlaceInvaders()
        {
            Vector2 size = new Vector2(invaderWidth, invaderHeight) * scale;
            Vector2 centring = (new Vector2(invaderWidth, invaderHeight) - size) / 2;
            bool isFirst = true;

            for (int row = 0; row < numRows; row++)
            {
                for (int column = 0; column < numColumns; column++)
                {
                    InvaderSprite invader = invaders[row, column];
                    if (invader == null)
                    {
                        continue;
                    }

                    Vector2 position = gridPosition + centring +
                        new Vector2(column * (invaderWidth + columnGap), row * (invaderHeight + rowGap));
                    invader.Position = position;

                    if (isFirst)
                    {
                        currentTopLeft = position;
                        currentBottomRight = position + size;
                        isFirst = false;
                    }
                    else
                    {
                        currentTopLeft = Vector2.Min(currentTopLeft, position);
                        currentBottomRight = Vector2.Max(currentBottomRight, position + size);
                    }
                }
            }
        }
        #endregion

        #region Power-ups
        public void SetInvadersNumHitsToDestroy(int numHits)
        {
            foreach (InvaderSprite invader in invaders)
            {
                if (invader != null)
                {
                    invader.NumHitsToDestroy = numHits;
                }
            }
        }

        public void ResetInvadersNumHitsToDestroy()
        {
            SetInvadersNumHitsToDestroy(defaultNumHitsToDestroy);
        }

        public void ResetInvadersNumHits()
        {
            foreach (InvaderSprite invader in invaders)
            {
                if (invader != null)
                {
                    invader.NumHits = 0;
                }
            }
        }

        public void ResetInvadersAlpha()
        {
            foreach (InvaderSprite invader in invaders)
            {
                if (invader != null)
                {
                    invader.SetAlpha(255);
                }
            }
        }
        #endregion

        #region Bonus level
        /// <summary>
        /// Picks one of the remaining invaders at random as the one to shoot next.
        /// </summary>
        public void HighlightNextInvader()
        {
            if (highlightedInvader != null)
            {
                highlightedInvader.IsHighlighted = false;
                highlightedInvader = null;
            }

            if (numInvadersRemaining == 0)
            {
                return;
            }

            int n = rnd.Next(numInvadersRemaining);

            foreach (InvaderSprite invader in invaders)
            {
                if (invader != null && n-- == 0)
                {
                    highlightedInvader = invader;
                    invader.IsHighlighted = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Blows up every invader left, without scoring.
        /// </summary>
        public void ExplodeRemainingInvaders()
        {
            for (int row = 0; row < numRows; row++)
            {
                for (int column = 0; column < numColumns; column++)
                {
                    if (invaders[row, column] != null)
                    {
                        ExplodeInvader(row, column);
                    }
                }
            }

            highlightedInvader = null;
            allInvadersExploded = true;
            theGame.SoundManager.PlayAllInvadersExplodeSound();
        }

        private void HitWrongInvader(int playerIndex)
        {
            gameLevelManager.FloatingScores.AddOopsMessage(playerIndex);
            gameLevelManager.Rumblers.AddRumbleInvaderBonusFailed((PlayerIndex)playerIndex);
            gameLevelManager.LetDownPlayerIndex = playerIndex;
            gameLevelManager.CurrentGameState = GameLevelManager.GameState.PlayerHitStart;
        }
        #endregion

        #region Hits
        private static Vector2 GetMiddle(InvaderSprite invader)
        {
            return invader.Position + new Vector2(invader.Width, invader.Height) * invader.Scale / 2;
        }

        /// <summary>
        /// Player shots, side-gun rockets and bounced invader shots (the only ones moving up) can
        /// hit an invader. Only plain player shots stop at the invader they hit.
        /// </summary>
        private void CheckBulletCollisions(PlayerBullets playerBullets)
        {
            for (int row = 0; row < numRows; row++)
            {
                for (int column = 0; column < numColumns; column++)
                {
                    // A wrong hit on the bonus level or the last invader leaves InGame; nothing
                    // more is hit after that.
                    if (gameLevelManager.CurrentGameState != GameLevelManager.GameState.InGame)
                    {
                        return;
                    }

                    InvaderSprite invader = invaders[row, column];
                    if (invader == null)
                    {
                        continue;
                    }

                    AutomatedSprite bullet = playerBullets.GetCollidedBullet(invader);
                    if (bullet != null)
                    {
                        theGame.Stats.IncNumHit(bullet.NumID);

                        // Rockets fly on through the invaders.
                        if (!gameLevelManager.PowerupManager.IsRocketsPowerup(bullet.NumID))
                        {
                            playerBullets.RemoveFromScreen(bullet);
                        }

                        HitInvader(row, column, bullet.NumID, HitType.PlayerBullet);
                        continue;
                    }

                    if (gameLevelManager.SideBullets != null)
                    {
                        bullet = gameLevelManager.SideBullets.GetCollidedBullet(invader);
                        if (bullet != null)
                        {
                            HitInvader(row, column, bullet.NumID, HitType.SideGun);
                            continue;
                        }
                    }

                    if (gameLevelManager.InvaderBullets != null)
                    {
                        bullet = gameLevelManager.InvaderBullets.GetCollidedBullet(invader);
                        if (bullet != null)
                        {
                            HitInvader(row, column, bullet.NumID, HitType.Bounce);
                        }
                    }
                }
            }
        }

        private void HitInvader(int row, int column, int playerIndex, HitType hitType)
        {
            InvaderSprite invader = invaders[row, column];
            FloatingScores floatingScores = gameLevelManager.FloatingScores;

            if (gameLevelManager.IsBonusLevel && !invader.IsHighlighted)
            {
                HitWrongInvader(playerIndex);
                return;
            }

            invader.NumHits++;

            if (!invader.IsDestroyed)
            {
                // Die-hard: the invader takes the hit and stays, drawn faded.
                theGame.SoundManager.PlayInvaderHitNotDestroyedSound();
                gameLevelManager.ParticlesManager.AddFewInvaderParticles(GetMiddle(invader));
                smallExplosions.Add(GetMiddle(invader) - smallExplosionOffset, SmallExplosions.NextLayerDepth, "Invader hit");
                return;
            }

            ExplodeInvader(row, column);
            theGame.SoundManager.PlayInvaderHitSound();

            Vector2 pos1 = invader.Position + new Vector2(20, -50);
            Vector2 pos2 = invader.Position + new Vector2(30, -20);

            if (gameLevelManager.IsBonusLevel)
            {
                floatingScores.AddHighlightedInvaderBonus(pos1, playerIndex);
                floatingScores.HighlightedInvaderChain++;
                theGame.SoundManager.PlayHighlightedInvaderHitSound();
                gameLevelManager.InvaderEffect.Trigger(GetMiddle(invader));
                HighlightNextInvader();
            }
            else
            {
                floatingScores.AddInvaderScore(invader.Position, invader.NumID, playerIndex);

                if (isRewinding)
                {
                    floatingScores.AddRewindHitBonus(pos1, pos2, playerIndex);
                }

                if (numInvadersRemaining == 0)
                {
                    if (hitType == HitType.SideGun)
                    {
                        floatingScores.AddSideGunFinish(pos1, pos2, playerIndex);
                    }
                    else if (hitType == HitType.Bounce)
                    {
                        floatingScores.AddBounceFinishBonus(pos1, pos2, playerIndex);
                    }
                }
            }

            if (numInvadersRemaining == 0)
            {
                gameLevelManager.CurrentGameState = GameLevelManager.GameState.NextLevelStart;
            }
        }

        /// <summary>
        /// Takes the invader out of the grid, shattering it into pieces and particles.
        /// </summary>
        private void ExplodeInvader(int row, int column)
        {
            InvaderSprite invader = invaders[row, column];

            explodingInvaders.Add(invader.Position, invader.Scale, invader.NumID);
            gameLevelManager.ParticlesManager.AddInvaderParticles(invader, GetMiddle(invader));

            // Hidden, so DiveBombers drops it from its candidates.
            invader.Hide();
            invader.IsHighlighted = false;

            invaders[row, column] = null;
            numInvadersRemaining--;
            UpdateInvadersSpeed();
        }
        #endregion

        #region Update and Draw
        /// <summary>
        /// Invaders only hit, get hit and land while the level is InGame; they march whenever the
        /// grid is moving and always animate.
        /// </summary>
        public void Update(GameTime gameTime, Players players, PlayerBullets playerBullets)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (numInvadersRemaining > 0)
            {
                UpdateScale();

                if (isMoving)
                {
                    March(elapsed);
                }

                PlaceInvaders();

                // The fast rewind leaves a fading trail behind each invader.
                if (isRewinding && isMoving)
                {
                    foreach (InvaderSprite invader in invaders)
                    {
                        if (invader != null)
                        {
                            gameLevelManager.InvaderTrails.AddInvaderTrail(invader);
                        }
                    }
                }

                // Animates each invader and lets it fire.
                foreach (InvaderSprite invader in invaders)
                {
                    if (invader != null)
                    {
                        invader.Update(gameTime, clientRect, gameLevelManager.InvaderBullets);

                        if (gameLevelManager.Bases != null)
                        {
                            gameLevelManager.Bases.CheckInvaderHitBase(invader);
                        }
                    }
                }

                if (gameLevelManager.CurrentGameState == GameLevelManager.GameState.InGame)
                {
                    CheckBulletCollisions(playerBullets);
                }

                if (numInvadersRemaining > 0
                    && gameLevelManager.CurrentGameState == GameLevelManager.GameState.InGame
                    && currentBottomRight.Y >= maxYPos)
                {
                    // The invaders have landed.
                    gameLevelManager.DoGameOverStart();
                }

                AddPotentialDiveBombers();
            }

            gameLevelManager.DiveBombers.Update(gameTime);
        }

        /// <summary>
        /// While the dive bombers run, the front invader of each column that has a player below it
        /// becomes a candidate.
        /// </summary>
        private void AddPotentialDiveBombers()
        {
            DiveBombers diveBombers = gameLevelManager.DiveBombers;

            if (!diveBombers.IsActive || diveBombers.IsStopping)
            {
                return;
            }

            for (int column = 0; column < numColumns; column++)
            {
                for (int row = numRows - 1; row >= 0; row--)
                {
                    InvaderSprite invader = invaders[row, column];
                    if (invader == null)
                    {
                        continue;
                    }

                    if (diveBombers.IsPotentialDiveBomber(invader))
                    {
                        diveBombers.AddPotentialDiveBomber(invader);
                    }
                    break;
                }
            }
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            foreach (InvaderSprite invader in invaders)
            {
                if (invader != null)
                {
                    invader.Draw(gameTime, spriteBatch);
                }
            }

            gameLevelManager.DiveBombers.Draw(gameTime, spriteBatch);
        }

        /// <summary>
        /// Draws the highlighted invader again, inside the ShaderInvader effect batch.
        /// </summary>
        public void DrawHighlightedInvader(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (highlightedInvader != null)
            {
                highlightedInvader.Draw(gameTime, spriteBatch);
            }
        }
        #endregion
    }
}
