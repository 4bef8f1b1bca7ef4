/*
 * Turns invaders that line up with an active player into dive bombers. A candidate invader turns
 * step by step toward rotation 180 and waits there on a timer. A pooled sprite then starts diving
 * from the candidate's position while the invader is faded; a candidate that is dropped turns back
 * to 0 instead. Update runs the rotate-back pass, the rotate-forward pass and the range check in
 * that order, then moves, collides and retires the diving sprites. A retired sprite goes back to
 * the pool, and its invader, found through the bomber-to-invader map, fades back in. Stop lets
 * dives and rotations finish before Update clears IsActive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;

namespace IxsaNia
{
    public class DiveBombers
    {
        /// <summary>
        /// Screen bounds, used both to retire a diving sprite that leaves them and as the area
        /// passed to its Update.
        /// </summary>
        private Rectangle clientRect;
        private Game1 theGame;
        private GameLevelManager gameLevelManager;

        Texture2D invader1Texture;
        Texture2D invader2Texture;
        Texture2D invader3Texture;

        /// <summary>
        /// When false, Update and Draw return at once; Start sets it and Update clears it once a
        /// stop has wound down.
        /// </summary>
        private bool isActive;
        public bool IsActive { get { return isActive; } }

        /// <summary>
        /// Set by Stop; while true, Update keeps running until no dive or rotation is left, then
        /// clears both flags.
        /// </summary>
        private bool isStopping;
        public bool IsStopping { get { return isStopping; } }

        /// <summary>
        /// Invaders turning toward, or waiting at, rotation 180 before a dive; only their Rotation,
        /// origin and Timer are changed while they sit here.
        /// </summary>
        private List<InvaderSprite> potentialDiveBombers = new List<InvaderSprite>(20);
        /// <summary>
        /// Invaders turning back to rotation 0; RotateNonPotentialDiveBombers drops each one once
        /// it reaches 0, and AddPotentialDiveBomber pulls one out if it becomes a candidate again.
        /// </summary>
        private List<InvaderSprite> potentialDiveBombersToRemove = new List<InvaderSprite>(20);
        /// <summary>
        /// Scratch list for entries to drop after a foreach ends, since a List cannot be changed
        /// while it is being enumerated; both rotate passes use it.
        /// </summary>
        private List<InvaderSprite> potentialBombersReadyToRemove = new List<InvaderSprite>(20);

        /// <summary>
        /// Pooled sprites now diving; these are the only sprites this class moves, draws and tests
        /// for hits.
        /// </summary>
        private List<InvaderSprite> diveBombers = new List<InvaderSprite>(20);
        /// <summary>
        /// Filled during Update's loop and emptied after it, for the same enumeration reason.
        /// </summary>
        private List<InvaderSprite> diveBombersToRemove = new List<InvaderSprite>(20);

        private ResourcePool.Pool<InvaderSprite> diveBombersPool = new ResourcePool.Pool<InvaderSprite>(null, PoolConstants.diveBombersCapacity, true);
        /// <summary>
        /// Keys are pooled dive sprites, values the invader each one left behind, so
        /// HandleBomberFinished can fade the right invader back in.
        /// </summary>
        private Dictionary<InvaderSprite, InvaderSprite> mapBomberToInvader = new Dictionary<InvaderSprite, InvaderSprite>(20);

        public DiveBombers(Rectangle clientRect, Game1 theGame, GameLevelManager gameLevelManager)
        {
            this.clientRect = clientRect;           
            this.theGame = theGame;
            this.gameLevelManager = gameLevelManager;

            isActive = false;
            isStopping = false;
        }

        /// <summary>
        /// Clearing isStopping here means a Start during a wind-down cancels it and keeps the class
        /// active.
        /// </summary>
        public void Start()
        {
            isStopping = false;
            isActive = true;
        }

        /// <summary>
        /// Every candidate goes into the rotate-back list; dives in flight carry on until they
        /// leave the screen or hit something.
        /// </summary>
        public void Stop()
        {
            RemoveAllPotentialDiveBombers();
            isStopping = true;
        }

        /// <summary>
        /// True when the invader isn't already a candidate, is visible, and an active player's X
        /// lies between 100 left of the invader's X and its right edge. With X 300 and width 40 the
        /// window is 200 to 340, so a player at 250 counts and one at 350 does not.
        /// </summary>
        public bool IsPotentialDiveBomber(InvaderSprite s)
        {
            if (potentialDiveBombers.Contains(s)
                 || !s.IsVisible())
            {
                return false;
            }

            const int leftRange = 100;

            // Returns on the first active player inside the window; inactive slots are skipped.
            for (int i = 0; i < GameConstants.MaxPlayers; ++i)
            {
                if (gameLevelManager.Players.IsActivePlayer(i))
                {
                    Sprite player = gameLevelManager.Players.GetPlayerForPlayerIndex(i);

                    float playerX = player.Position.X;
                    float bomberX = s.Position.X;
                    float bomberWidth = s.Width;
                    float bomberRangeL = bomberX - leftRange;
                    float bomberRangeR = bomberX + bomberWidth;

                    if (playerX >= bomberRangeL && playerX <= bomberRangeR)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Takes the invader out of the rotate-back list first so the two rotate passes don't both
        /// turn it. No duplicate check is made here; IsPotentialDiveBomber returns false for one
        /// already listed.
        /// </summary>
        public void AddPotentialDiveBomber(InvaderSprite s)
        {
            if (potentialDiveBombersToRemove.Contains(s))
            {
                potentialDiveBombersToRemove.Remove(s);
            }

            potentialDiveBombers.Add(s);
        }

        /// <summary>
        /// Queues every candidate for which IsPotentialDiveBomber now returns false into the
        /// rotate-back list. They are removed from the candidate list in a second loop because the
        /// first loop is still enumerating it.
        /// </summary>
        private void RemovePotentialDiveBombersOutOfRange()
        {
            foreach (InvaderSprite bomber in potentialDiveBombers)
            {
                if (!IsPotentialDiveBomber(bomber))
                {
                    potentialDiveBombersToRemove.Add(bomber);
                }
            }

            foreach (InvaderSprite bomberToRemove in potentialDiveBombersToRemove)
            {
                potentialDiveBombers.Remove(bomberToRemove);
            }
        }

        /// <summary>
        /// Same two-pass move as above but for every candidate; Stop uses it.
        /// </summary>
        private void RemoveAllPotentialDiveBombers()
        {
            foreach (InvaderSprite bomber in potentialDiveBombers)
            {
                potentialDiveBombersToRemove.Add(bomber);
            }

            foreach (InvaderSprite bomberToRemove in potentialDiveBombersToRemove)
            {
                potentialDiveBombers.Remove(bomberToRemove);
            }
        }

        /// <summary>
        /// Advances each candidate one step per call: below 180 it adds the rotation step, clamped
        /// to 180, and starts the wait timer on reaching it. The step is per call, not scaled by
        /// elapsed time, while the timer counts down in seconds; with a step of 15 a candidate at 0
        /// reaches 180 on the 12th call. When the timer runs out a pooled sprite starts its dive
        /// and the invader leaves the list.
        /// </summary>
        private void RotatePotentialDiveBombers(GameTime gameTime)
        {
            Texture2D diveBomberTexture;
            float elapsedGameTimeSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // This is the only place the shared scratch list is cleared.
            potentialBombersReadyToRemove.Clear();

            foreach (InvaderSprite bomber in potentialDiveBombers)
            {
                // A candidate at exactly 180 with time left waits. One at 180 with a timer of 0
                // falls to the else branch, is stepped again, clamped back to 180 and has its
                // timer restarted.
                if (bomber.Rotation == 180 && bomber.Timer > 0)
                {
                    bomber.Timer -= elapsedGameTimeSeconds;

                    if (bomber.Timer <= 0)
                    {
                        bomber.Timer = 0;

                        // Start the dive bomber
                        diveBomberTexture = invader1Texture;
                        int diveOriginX = 0;
                        int diveOriginY = 258;

                        // NumID 2 and 3 get their own origin; any other id keeps the values set
                        // just above.
                        switch (bomber.NumID)
                        {
                            case 2:
                                diveOriginX = 195;
                                diveOriginY = 258;
                                break;
                            case 3:
                                diveOriginX = 390;
                                diveOriginY = 320;
                                break;
                        }

                        // The dive is made by a separate pooled sprite, not the invader. It copies
                        // the invader's position, frame, sheet size and animate speed, takes its
                        // size from the invaders grid and its speed from the gameplay state
                        // manager.
                        InvaderSprite thisBomber = diveBombersPool.New("DiveBomber");
                        thisBomber.Init(diveBomberTexture,
                                            bomber.Position,
                                            new Point(gameLevelManager.InvadersGrid.InvaderWidth,
                                                      gameLevelManager.InvadersGrid.InvaderHeight),
                                            10,
                                            bomber.CurrentFramePoint,
                                            bomber.SheetSize,
                                            theGame.GameplayStateManager.GetDiveBomberSpeed(),
                                            bomber.AnimateSpeed, "", 0);

                        thisBomber.origin.X = diveOriginX;
                        thisBomber.origin.Y = diveOriginY;
                        thisBomber.LayerDepth = 0.67f;
                        // Starts at rotation 180 with its origin in the middle, the same pose the
                        // invader held while waiting.
                        thisBomber.Rotation = 180;
                        thisBomber.SetRotationOriginMiddle();
                        thisBomber.NumFramesSinceBaseCheck = 0;

                        diveBombers.Add(thisBomber);

                        // The invader is faded to alpha 50 and set back to rotation 0 while its
                        // dive sprite is out; ReshowInvader fades it back in later.
                        ToneDownInvader(bomber);

                        // get rid of potential diver status
                        bomber.Rotation = 0;
                        bomber.RotationOrigin = Vector2.Zero;
                        // Removal waits for the loop below, as the foreach over
                        // potentialDiveBombers is still running.
                        potentialBombersReadyToRemove.Add(bomber);
                        // Indexer assignment rather than Add, so a pooled instance handed out
                        // again replaces its old entry instead of throwing on a duplicate key.
                        mapBomberToInvader[thisBomber] = bomber;
                        theGame.SoundManager.PlayDiveBomberAwaySound();
                    }
                }
                else
                {
                    bomber.Rotation += theGame.GameplayStateManager.GetDiveBomberRotationInc();
                    bomber.SetRotationOriginMiddle();

                    // At 170 with a step of 15 the sum 185 is cut to 180, so the exact equality
                    // test above matches on the next call.
                    if (bomber.Rotation >= 180)
                    {
                        bomber.Rotation = 180;
                        bomber.Timer = theGame.GameplayStateManager.GetDiveBomberWaitTime();
                    }
                }
            }

            foreach (InvaderSprite bomberToRemove in potentialBombersReadyToRemove)
            {
                potentialDiveBombers.Remove(bomberToRemove);
            }
        }

        /// <summary>
        /// Steps each invader in the rotate-back list toward 0 by the same increment, then drops it
        /// once it arrives, resetting its origin. It adds to the scratch list without clearing it;
        /// RotatePotentialDiveBombers, which Update runs right after this, does the clearing.
        /// </summary>
        private void RotateNonPotentialDiveBombers()
        {
            foreach (InvaderSprite bomber in potentialDiveBombersToRemove)
            {
                bomber.Rotation -= theGame.GameplayStateManager.GetDiveBomberRotationInc();

                if (bomber.Rotation <= 0)
                {
                    bomber.Rotation = 0;
                    bomber.RotationOrigin = Vector2.Zero;
                    potentialBombersReadyToRemove.Add(bomber);
                }
            }

            foreach (InvaderSprite bomberToRemove in potentialBombersReadyToRemove)
            {
                potentialDiveBombersToRemove.Remove(bomberToRemove);
            }
        }

        public void LoadContent()
        {
            // All three texture fields refer to the one loaded texture; dive sprites are set up
            // from invader1Texture.
            invader1Texture = theGame.Content.Load<Texture2D>(@"images\bigtexture1");
            invader2Texture = invader1Texture;
            invader3Texture = invader1Texture;
        }

        /// <summary>
        /// Returns the first diving sprite that collides with the bullet, or null; candidates that
        /// are only rotating aren't tested here.
        /// </summary>
        public InvaderSprite HasBulletHitDiveBomber(Sprite bullet)
        {
            foreach (InvaderSprite s in diveBombers)
            {
                if (s.HasCollided(bullet))
                {
                    return s;
                }
            }

            return null;
        }

        /// <summary>
        /// Retires the sprite, then places the floating score at offsets (20, -50) and (30, -20)
        /// from its position, credited to the given player index.
        /// </summary>
        public void HandleBulletCollision(InvaderSprite bomber, int playerIndex)
        {
            theGame.SoundManager.PlayInvaderHitSound();
            HandleBomberFinished(bomber);
            gameLevelManager.FloatingScores.AddDiveBomberHitBonus(bomber.Position + new Vector2(20, -50), bomber.Position + new Vector2(30, -20), playerIndex);
        }

        /// <summary>
        /// Throws KeyNotFoundException if the sprite has no map entry; the entry itself is left in
        /// place. Callers must not be enumerating diveBombers when this runs, which is why Update
        /// collects its removals first.
        /// </summary>
        private void HandleBomberFinished(InvaderSprite bomber)
        {
            ReshowInvader(mapBomberToInvader[bomber]);
            diveBombersPool.Return(bomber);
            diveBombers.Remove(bomber);
        }

        /// <summary>
        /// Draws only the diving sprites; rotated candidates aren't drawn by this class.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (!isActive)
            {
                return;
            }

            foreach (InvaderSprite bomber in diveBombers)
            {
                bomber.Draw(gameTime, spriteBatch);
            }
        }

        /// <summary>
        /// The rotate-back pass runs before the range check, so an invader the range check queues
        /// in this call starts turning back on the next call.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (!isActive)
            {
                return;
            }

            RotateNonPotentialDiveBombers();
            RotatePotentialDiveBombers(gameTime);
            RemovePotentialDiveBombersOutOfRange();

            diveBombersToRemove.Clear();

            foreach (InvaderSprite bomber in diveBombers)
            {
                // A sprite already out of bounds is retired without one more Update.
                if (bomber.IsOutOfBounds(clientRect))
                {
                    diveBombersToRemove.Add(bomber);
                }
                else
                {
                    bomber.Update(gameTime, clientRect);

                    // Bases can be null, in which case the base check is skipped.
                    if (gameLevelManager.Bases != null)
                    {
                        gameLevelManager.Bases.CheckInvaderHitBase(bomber);
                    }

                    PlayerSprite playerSprite = gameLevelManager.Players.GetPlayerCollidedWithSprite(bomber);
                    // A collision with an invincible player leaves both untouched and the sprite
                    // keeps diving.
                    if (playerSprite != null
                        && !playerSprite.IsInvincible)
                    {
                        gameLevelManager.Players.HandleCollision(playerSprite);
                        diveBombersToRemove.Add(bomber);
                    }
                }
            }

            foreach (InvaderSprite bomberToRemove in diveBombersToRemove)
            {
                HandleBomberFinished(bomberToRemove);
            }

            // The wind-down ends only when no dive is in flight, no candidate is left and every
            // invader has finished turning back to 0.
            if (isStopping
                && diveBombers.Count == 0
                && potentialDiveBombers.Count == 0
                && potentialDiveBombersToRemove.Count == 0)
            {
                isStopping = false;
                isActive = false;
            }
        }

        private void ToneDownInvader(InvaderSprite s)
        {
            s.SetAlpha(50);
        }

        private void ReshowInvader(InvaderSprite s)
        {
            s.Rotation = 0;
            s.RotationOrigin = Vector2.Zero;
            s.FadeIn = true;
        }
    }
}
