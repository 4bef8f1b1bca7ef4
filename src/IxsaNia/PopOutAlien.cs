/*
 * Plays a short pop-up: a scaled, animated alien slides in from one screen corner, a speech bubble
 * with a random or given message fades in and holds, then the alien slides back out while the
 * bubble fades. Start picks the corner from where the invader grid and the players are, parks the
 * three sprites off screen, and places the bubble and text. Update then steps a four-state machine
 * from ComingOn through SpeechAppearing and SpeechOn to GoingOff, which clears the active flag.
 * LoadContent must run before Start, because Start and Update work on the sprites it creates. Draw
 * and Update do nothing while inactive.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace IxsaNia
{
    public class PopOutAlien
    {
        /// <summary>
        /// Corner the alien appears in; it decides the flips, the start and end positions, and the
        /// text offsets.
        /// </summary>
        enum eDirection
        {
            TopLeft = 0,
            TopRight = 1,
            BottomLeft = 2,
            BottomRight = 3
        }
        /// <summary>
        /// Phases run in declaration order, and each Update call advances at most one phase.
        /// </summary>
        enum eState
        {
            ComingOn,
            SpeechAppearing,
            SpeechOn,
            GoingOff
        }

        const int animateSpeed = 20;
        /// <summary>
        /// Durations in seconds: a 0.1 s slide in, a 0.5 s slide out, and a 0.5 s hold with the
        /// bubble fully visible.
        /// </summary>
        const float moveTimeOn = 0.1f;
        const float moveTimeOff = 0.5f;
        const float pauseForSpeechTime = 0.5f;
        /// <summary>
        /// Set as the alien sprite's scale. At 0.8 a 153 by 186 frame covers 122.4 by 148.8 pixels,
        /// the size used in all corner positions.
        /// </summary>
        const float scale = 0.8f;

        Texture2D alienTexture;
        Texture2D speechBubbleTexture;
        AutomatedSprite alienSprite;
        AutomatedSprite speechBubbleSprite;
        AutomatedSprite fontSprite;
        SpriteFont speechFont;
        /// <summary>
        /// One frame of the alien sheet, which holds 5 by 2 frames per alienSheetSize.
        /// </summary>
        Point alienFrameSize = new Point(153, 186);
        Point bubbleFramesize = new Point(165, 124);
        Random rnd = new Random();
        /// <summary>
        /// The fade-in and the fade-out both take this long; the counter below is shared by both
        /// fades and reset between them.
        /// </summary>
        float bubbleFadeTime = 0.4f;
        float bubbleFadeTimeElapsed;
        float pauseForSpeechTimeElapsed;
        /// <summary>
        /// Off-screen start and on-screen end positions for each corner, rebuilt from the viewport
        /// by every Start.
        /// </summary>
        Vector2 bottomLeftStart;
        Vector2 bottomRightStart;
        Vector2 topLeftStart;
        Vector2 topRightStart;

        Vector2 bottomLeftEnd;
        Vector2 bottomRightEnd;
        Vector2 topLeftEnd;
        Vector2 topRightEnd;


        Vector2 currentPos;
        Point alienSheetSize = new Point(5, 2);
        float moveTimeElapsed;
        /// <summary>
        /// Picked uniformly by GetRandomMessage when Start gets no message; one entry also triggers
        /// a dedicated sound in Start.
        /// </summary>
        string[] messages = {"AWESOME!", "COOL!", "INNIT!", "EXTREME!", "NICE!", "FANDABBY!",
                             "GRRRREEEAT!", "WICKED!", "SMUG!", "ARGH!", "HMMMMMMM", "PUKKA!",
                             "Yay!", "SHOW OFF!", "UR THE DADDY!", "RESPECT!", "LUCKY!",
                             "SICK!", "OOERR MISSUS!", "OOH MATRON!", "CALM IT!", "SLICK!",
                             "JEEEZ!", "YEAH RIGHT!", "JAMMY!", "COR BLIMEY!", "HAPPY DAYS!", 
                             "SUPERB!", "OOOH I SAY!", "MEGA!", "RIPPER!", "CHOICE!", "GOOD SHOT!", 
                             "SPIFFING!", "MARVELOUS!", "CAPITAL!", "NEAT!", "PRECIOUS!", "STERLING!", 
                             "STUPENDOUS!", "SOUND!", "WONDERFUL!", "PURE!", "GENIUS!", "ALL GOOD!", 
                             "ALRIGHTY!", "ALVO!", "AMPED!", "BAD-ASS!", "BEASTLY!", "BITCHIN'!", 
                             "BONKERS!", "BONZA!", "BOSS!", "CRACKIN'!", "CRUICIAL!", "DA BOMB!", 
                             "CRAIG DAVID", "FAR OUT!", "FEARCE!", "FILTHY!", "GOLDEN!", "GRAVY!", 
                             "HARDCORE!", "SHOCKER!", "KEWL!", "KICKASS!", "LUSH!", "MASSIVE!", "MINT!", 
                             "NIFTY!", "OMG!", "OWNAGE!", "PEACHY!", "PHAT!", "PIMPTACULAR", "RADICAL!", 
                             "RAW!", "SAFE!", "SLAMMIN'!", "SMOOTH!", "STELLAR!", "SWELL!", "TASTY!", "TIGHT!"};
        eDirection direction = eDirection.BottomRight;

        Rectangle clientRect;
        Game1 theGame;
        GameLevelManager gameLevelManager;

        eState currentState;
        /// <summary>
        /// True from Start until GoingOff finishes; while it is set, further Start calls are
        /// ignored.
        /// </summary>
        bool isActive;

        private bool IsActive
        {
            get { return isActive; }
            set { isActive = value; }
        }

        /// <summary>
        /// Only stores references; the sprites and content come later from LoadContent.
        /// </summary>
        public PopOutAlien(Rectangle clientRect, Game1 theGame, GameLevelManager gameLevelManager)
        {
            this.theGame = theGame;
            this.clientRect = clientRect;
            this.gameLevelManager = gameLevelManager;
            direction = eDirection.BottomRight;
        }

        private string GetRandomMessage()
        {
            // Random.Next with the array length returns 0 to Length - 1, so every message can be
            // chosen.
            return messages[rnd.Next(messages.Length)];
        }


        /// <summary>
        /// Centres the text across the unscaled 165-pixel bubble width, then nudges it 10 pixels
        /// right on left corners or 4 pixels left on right corners. Y sits 40 pixels below the
        /// bubble position on bottom corners and 60 on top corners. Example: text 65 wide on
        /// BottomLeft gives X = speechPos.X + 50 + 10.
        /// </summary>
        private void CalculateFontPosition(Vector2 speechPos)
        {
            Vector2 fontPos = Vector2.Zero;
            Vector2 fontExtents = speechFont.MeasureString(fontSprite.Text);

            switch (direction)
            {
                case eDirection.BottomLeft:
                    fontPos.X = speechPos.X + ((bubbleFramesize.X - fontExtents.X) / 2) + 10;
                    fontPos.Y = speechPos.Y + 40;
                    break;

                case eDirection.BottomRight:
                    fontPos.X = speechPos.X + ((bubbleFramesize.X - fontExtents.X) / 2) - 4;
                    fontPos.Y = speechPos.Y + 40;
                    break;

                case eDirection.TopLeft:
                    fontPos.X = speechPos.X + ((bubbleFramesize.X - fontExtents.X) / 2) + 10;
                    fontPos.Y = speechPos.Y + 60;
                    break;

                case eDirection.TopRight:
                    fontPos.X = speechPos.X + ((bubbleFramesize.X - fontExtents.X) / 2) - 4;
                    fontPos.Y = speechPos.Y + 60;
                    break;
            }

            fontSprite.Position = fontPos;
        }


        public void Start(string msg, bool playSound)
        {
            // A pop-out that is already running is never restarted or replaced.
            if (isActive)
                return;

            if (!theGame.Options.IsShowAlien)
                return;

            Vector2 speechPos = Vector2.Zero;
            Vector2 alienPos = Vector2.Zero;

            // Bubble, text and alien are parked far off screen, and bubble and text made
            // transparent, so nothing from the previous pop-out shows before Update positions
            // them.
            speechBubbleSprite.Position = new Vector2(-1000, -1000);
            speechBubbleSprite.SetAlpha(0);

            fontSprite.Position = new Vector2(-1000, -1000);

            if (msg == null)
                fontSprite.Text = GetRandomMessage();
            else
                fontSprite.Text = msg;

            if (fontSprite.Text == "CRAIG DAVID")
                theGame.SoundManager.PlayCraigDavidSound();

            fontSprite.SetAlpha(0);

            alienSprite.Position = new Vector2(-1000, -1000);
            

            // Move and hold timers restart here; the bubble fade counter is reset instead when
            // each fade finishes.
            isActive = true;
            moveTimeElapsed = 0.0f;
            pauseForSpeechTimeElapsed = 0.0f;

            // The corner must be chosen before the positions are built, since the switch below
            // reads both.
            CalcScreenSide();
            CalcStartAndEndpositions();

            // On left corners the bubble starts 20 pixels inside the scaled alien's right edge;
            // for example, BottomLeft end X 0 gives a bubble X of 122.4 - 20 = 102.4. Right
            // corners put it one scaled bubble width plus 20 to the left of the alien. Bottom
            // bubbles sit 50 above the alien and top bubbles 50 below.
            switch (direction)
            {
                case eDirection.BottomLeft:
                    alienSprite.SpriteEffects = SpriteEffects.FlipHorizontally;
                    currentPos = bottomLeftStart;
                    speechPos.X = bottomLeftEnd.X + (alienFrameSize.X * scale) - 20;
                    speechPos.Y = bottomLeftEnd.Y - 50;
                    speechBubbleSprite.SpriteEffects = SpriteEffects.None;
                    break;

                case eDirection.BottomRight:
                    alienSprite.SpriteEffects = SpriteEffects.None;
                    currentPos = bottomRightStart;
                    speechPos.X = bottomRightEnd.X - (bubbleFramesize.X * scale) - 20;
                    speechPos.Y = bottomRightEnd.Y - 50;
                    speechBubbleSprite.SpriteEffects = SpriteEffects.FlipHorizontally;
                    break;

                case eDirection.TopLeft:
                    // Top corners add a vertical flip to both alien and bubble. The alien is also
                    // flipped horizontally on left corners, and the bubble on right corners.
                    alienSprite.SpriteEffects = SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically;
                    currentPos = topLeftStart;
                    speechPos.X = topLeftEnd.X + (alienFrameSize.X * scale) - 20;
                    speechPos.Y = topLeftEnd.Y + 50;
                    speechBubbleSprite.SpriteEffects = SpriteEffects.FlipVertically;
                    break;

                case eDirection.TopRight:
                    alienSprite.SpriteEffects = SpriteEffects.FlipVertically;
                    speechPos.X = topRightEnd.X - (bubbleFramesize.X * scale) - 20;
                    speechPos.Y = topRightEnd.Y + 50;
                    speechBubbleSprite.SpriteEffects = SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically;
                    break;
            }

            speechBubbleSprite.Position = speechPos;
            // Text placement depends on the final bubble position, so it comes after it.
            CalculateFontPosition(speechPos);
            currentState = eState.ComingOn;

            if (playSound)
                theGame.SoundManager.PlayPopOutAlienSound();
        }

        private float GetFullWidth()
        {
            // Horizontal room one pop-out needs: scaled alien width plus bubble frame width, 122.4
            // + 165 = 287.4 pixels.
            return (alienFrameSize.X * scale) + bubbleFramesize.X;
        }

        /// <summary>
        /// Prefers the left side when the grid's left edge leaves more than a full pop-out width
        /// free, otherwise the right side when its right edge does. Within that side the bottom
        /// corner is used only if the players are also clear of that width; otherwise the top
        /// corner is used. With neither side free it keeps BottomRight. Example: on a screen 1280
        /// wide, a grid left edge at 300 exceeds 287.4 but a leftmost player at 200 does not, so
        /// TopLeft.
        /// </summary>
        private void CalcScreenSide()
        {
            Viewport viewport = theGame.GraphicsDevice.Viewport;
            // The full viewport size, so X is the right edge of the screen.
            Vector2 screenSize = new Vector2(viewport.Width, viewport.Height);

            InvadersGrid grid = gameLevelManager.InvadersGrid;
            Players players = gameLevelManager.Players;

            // Without a grid there is nothing to avoid, so a corner is picked at random.
            if (grid == null)
            {
                CalcRandomScreenSide();
                return;
            }


            direction = eDirection.BottomRight;

            if (grid.CurrentTopLeft.X > GetFullWidth())
            {
                if (players.GetFurthestPlayerLeftXPos() > GetFullWidth())
                {
                    direction = eDirection.BottomLeft;
                    return;
                }
                direction = eDirection.TopLeft;
                return;
            }

            if (grid.CurrentBottomRight.X < screenSize.X - GetFullWidth())
            {
                if (players.GetFurthestPlayerRightXPos() < screenSize.X - GetFullWidth())
                {
                    direction = eDirection.BottomRight;
                    return;
                }
                direction = eDirection.TopRight;
                return;
            }
        }

        
        private void CalcRandomScreenSide()
        {
            // Next(4) yields 0 to 3, so each corner has an equal chance.
            int side = rnd.Next(4);

            switch(side)
            {
                case 0:
                    direction = eDirection.BottomLeft;
                    break;

                case 1:
                    direction = eDirection.BottomRight;
                    break;

                case 2:
                    direction = eDirection.TopLeft;
                    break;

                case 3:
                    direction = eDirection.TopRight;
                    break;
            }
        }
        
        public void LoadContent()
        {
            alienTexture = theGame.Content.Load<Texture2D>(@"images\popoutalien");

            // The alien cycles through its 5 by 2 sheet with animateSpeed as the frame delay.
            alienSprite = new AutomatedSprite(alienTexture, // Texture
                                              Vector2.Zero, // Position
                                              alienFrameSize, // Frame size
                                              0, // Collision
                                              new Point(0, 0), // Current frame
                                              alienSheetSize, // sheet size
                                              Vector2.Zero, // speed
                                             animateSpeed, // delay
                                              null,// defaults to filename
                                              0);

            

            alienSprite.LayerDepth = 0.2f;
            // The alien's animation pause is given the speech hold time.
            alienSprite.PauseAnimateTime = pauseForSpeechTime;
            alienSprite.Scale = scale;




            speechBubbleTexture = theGame.Content.Load<Texture2D>(@"images\speechbubble");

            // The bubble is a single-frame sheet with no animation delay.
            speechBubbleSprite = new AutomatedSprite(speechBubbleTexture, // Texture
                                                     Vector2.Zero, // Position
                                                     bubbleFramesize, // Frame size
                                                     0, // Collision
                                                     new Point(0, 0), // Current frame
                                                     new Point(1, 1), // sheet size
                                                     Vector2.Zero, // speed
                                                     0, // delay
                                                     null,// defaults to filename
                                                     0);

            speechBubbleSprite.LayerDepth = 0.2f;

            speechFont = theGame.Content.Load<SpriteFont>(@"fonts\Pericles12");

            // The text sprite has no texture; it is given the speech font and a black colour below
            // and draws its Text.
            fontSprite = new AutomatedSprite(null, // Texture
                                             Vector2.Zero, // Position
                                             new Point(0, 0), // Frame size
                                             0, // Collision
                                             new Point(0, 0), // Current frame
                                             new Point(0, 0), // sheet size
                                             Vector2.Zero, // speed
                                             0, // delay
                                             null,// defaults to filename
                                             0);

            fontSprite.SpriteFont = speechFont;
            fontSprite.Colour = Color.Black;
        }

        /// <summary>
        /// Each start lies one scaled alien size beyond its corner, so the alien begins fully off
        /// screen, and each end puts it flush against that corner. Example for a 720-pixel-high
        /// viewport: bottomLeftStart is (-122.4, 868.8) and bottomLeftEnd is (0, 571.2). Top starts
        /// are offset upward by the scaled width, 122.4, rather than the height.
        /// </summary>
        private void CalcStartAndEndpositions()
        {
            Viewport viewport = theGame.GraphicsDevice.Viewport;
            Vector2 screenSize = new Vector2(viewport.Width, viewport.Height);

            bottomLeftStart = new Vector2(-alienFrameSize.X * scale, screenSize.Y + (alienFrameSize.Y * scale));
            bottomLeftEnd = new Vector2(0, screenSize.Y - (alienFrameSize.Y * scale));

            bottomRightStart = new Vector2(screenSize.X + (alienFrameSize.X * scale), screenSize.Y + (alienFrameSize.Y * scale));
            bottomRightEnd = new Vector2(screenSize.X - (alienFrameSize.X * scale), screenSize.Y - (alienFrameSize.Y * scale));

            topLeftStart = new Vector2(-alienFrameSize.X * scale, -(alienFrameSize.X * scale));
            topLeftEnd = new Vector2(0, 0);
            

            topRightStart = new Vector2(screenSize.X + (alienFrameSize.X * scale), -(alienFrameSize.X * scale));
            topRightEnd = new Vector2(screenSize.X - (alienFrameSize.X * scale), 0);
        }


        public void Update(GameTime gameTime) 
        {
            // An inactive pop-out skips both state logic and sprite animation.
            if (!isActive)
                return;

            switch (currentState)
            {
                case eState.ComingOn:
                    UpdateComingOn(gameTime);
                    break;

                case eState.SpeechAppearing:
                    UpdateSpeechAppearing(gameTime);
                    break;

                case eState.SpeechOn:
                    UpdatePausingForSpeech(gameTime);
                    break;

                case eState.GoingOff:
                    UpdateGoingOff(gameTime);
                    break;
            }  
              
            // The alien animates on every active frame, whatever the state.
            alienSprite.Update(gameTime, clientRect);
        }




        private void UpdateSpeechAppearing(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            bubbleFadeTimeElapsed += elapsed;

            // Alpha rises linearly from 0 to 255. Halfway through, at 0.2 of 0.4 seconds, it is
            // (byte)127.5 = 127. The last frame can end past the fade time, so it is held at 255.
            speechBubbleSprite.SetAlpha((byte)MathHelper.Clamp(MathHelper.Lerp(0, 255, bubbleFadeTimeElapsed / bubbleFadeTime), 0, 255));
            fontSprite.SetAlpha((byte)MathHelper.Clamp(MathHelper.Lerp(0, 255, bubbleFadeTimeElapsed / bubbleFadeTime), 0, 255));

            // The counter is reset on reaching the fade time because UpdateGoingOff reuses it for
            // the fade-out.
            if (bubbleFadeTimeElapsed >= bubbleFadeTime)
            {
                bubbleFadeTimeElapsed = 0;
                currentState = eState.SpeechOn;
            }     
        }

        private void UpdatePausingForSpeech(GameTime gameTime)
        {

            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            pauseForSpeechTimeElapsed += elapsed;

            // Holds the bubble at full alpha for pauseForSpeechTime before leaving;
            // moveTimeElapsed is already 0 from the end of UpdateComingOn.
            if (pauseForSpeechTimeElapsed >= pauseForSpeechTime)
            {
                pauseForSpeechTimeElapsed = 0;
                currentState = eState.GoingOff;
            }
           
        }

        private void UpdateGoingOff(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            moveTimeElapsed += elapsed;

            // Mirrors UpdateComingOn with start and end swapped over 0.5 s. SmoothStep clamps its
            // amount, so once moveTimeElapsed passes 0.5 the alien stays at the off-screen start.
            switch (direction)
            {
                case eDirection.BottomLeft:
                    currentPos.X = MathHelper.SmoothStep(bottomLeftEnd.X, bottomLeftStart.X, moveTimeElapsed / moveTimeOff);
                    currentPos.Y = MathHelper.SmoothStep(bottomLeftEnd.Y, bottomLeftStart.Y, moveTimeElapsed / moveTimeOff);
                    break;

                case eDirection.BottomRight:
                    currentPos.X = MathHelper.SmoothStep(bottomRightEnd.X, bottomRightStart.X, moveTimeElapsed / moveTimeOff);
                    currentPos.Y = MathHelper.SmoothStep(bottomRightEnd.Y, bottomRightStart.Y, moveTimeElapsed / moveTimeOff);
                    break;

                case eDirection.TopLeft:
                    currentPos.X = MathHelper.SmoothStep(topLeftEnd.X, topLeftStart.X, moveTimeElapsed / moveTimeOff);
                    currentPos.Y = MathHelper.SmoothStep(topLeftEnd.Y, topLeftStart.Y, moveTimeElapsed / moveTimeOff);
                    break;

                case eDirection.TopRight:
                    currentPos.X = MathHelper.SmoothStep(topRightEnd.X, topRightStart.X, moveTimeElapsed / moveTimeOff);
                    currentPos.Y = MathHelper.SmoothStep(topRightEnd.Y, topRightStart.Y, moveTimeElapsed / moveTimeOff);
                    break;
            }

            alienSprite.Position = currentPos;

            // The fade-out runs alongside the move; at 0.2 s the alpha is (byte)127.5 = 127.
            bubbleFadeTimeElapsed += elapsed;

            // Past the fade time the alpha is pinned at 0 rather than letting Lerp go below zero.
            if (bubbleFadeTimeElapsed <= bubbleFadeTime)
            {
                fontSprite.SetAlpha((byte)MathHelper.Lerp(255, 0, bubbleFadeTimeElapsed / bubbleFadeTime));
                speechBubbleSprite.SetAlpha((byte)MathHelper.Lerp(255, 0, bubbleFadeTimeElapsed / bubbleFadeTime));
            }
            else
            {
                fontSprite.SetAlpha(0);
                speechBubbleSprite.SetAlpha(0);
            }


            // Both the move and the fade must finish. With 0.5 s against 0.4 s the move decides,
            // so the pop-out ends on the first frame at or past 0.5 s. The counters are reset so
            // the next Start begins from zero.
            if (moveTimeElapsed >= moveTimeOff &&
                bubbleFadeTimeElapsed >= bubbleFadeTime)
            {
                bubbleFadeTimeElapsed = 0;
                moveTimeElapsed = 0.0f;
                IsActive = false;
            }
        }

        

        private void UpdateComingOn(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            moveTimeElapsed += elapsed;

            // SmoothStep eases from start to end over moveTimeOn; a frame longer than 0.1 s lands
            // directly on the end point.
            switch(direction)
            {
                case eDirection.BottomLeft:
                    currentPos.X = MathHelper.SmoothStep(bottomLeftStart.X, bottomLeftEnd.X, moveTimeElapsed / moveTimeOn);
                    currentPos.Y = MathHelper.SmoothStep(bottomLeftStart.Y, bottomLeftEnd.Y, moveTimeElapsed / moveTimeOn);
                    break;

                case eDirection.BottomRight:
                    currentPos.X = MathHelper.SmoothStep(bottomRightStart.X, bottomRightEnd.X, moveTimeElapsed / moveTimeOn);
                    currentPos.Y = MathHelper.SmoothStep(bottomRightStart.Y, bottomRightEnd.Y, moveTimeElapsed / moveTimeOn);
                    break;

                case eDirection.TopLeft:
                    currentPos.X = MathHelper.SmoothStep(topLeftStart.X, topLeftEnd.X, moveTimeElapsed / moveTimeOn);
                    currentPos.Y = MathHelper.SmoothStep(topLeftStart.Y, topLeftEnd.Y, moveTimeElapsed / moveTimeOn);
                    break;

                case eDirection.TopRight:
                    currentPos.X = MathHelper.SmoothStep(topRightStart.X, topRightEnd.X, moveTimeElapsed / moveTimeOn);
                    currentPos.Y = MathHelper.SmoothStep(topRightStart.Y, topRightEnd.Y, moveTimeElapsed / moveTimeOn);
                    break;
            }

            alienSprite.Position = currentPos;

            // Resetting moveTimeElapsed lets UpdateGoingOff time its slide from zero.
            if (moveTimeElapsed >= moveTimeOn)
            {
                moveTimeElapsed = 0;
                currentState = eState.SpeechAppearing;
            }
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (!isActive)
                return;

            // Drawn in this order: alien, bubble, then text.
            alienSprite.Draw(gameTime, spriteBatch);
            speechBubbleSprite.Draw(gameTime, spriteBatch);
            fontSprite.Draw(gameTime, spriteBatch);
        }

    }
}
