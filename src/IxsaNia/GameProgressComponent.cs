#region File Description
//-----------------------------------------------------------------------------
// GameProgressComponent.cs
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace IxsaNia
{
    /// <summary>
    /// Draws the score and level overlay at the top of the client area. With several players it
    /// cycles through them: a player's name and score show for two seconds, fade out, the next
    /// active player is chosen, and the text fades back in, while the level readout stays opaque.
    /// </summary>
    public class GameProgressComponent
    {
        Game1 theGame;
        Rectangle clientRect = new Rectangle();
        GameLevelManager gameLevelManager;
        SpriteFont spriteFontYellow;
        SpriteFont spriteFontOrange;

        Vector2 player1ScoreLabelPos;
        Vector2 levelLabelPos;
                
        /// <summary>
        /// Seconds the current player's score stays fully visible, and seconds for each fade; the
        /// constructor assigns the same values again.
        /// </summary>
        float timeShow = 2;
        float timeFadeIn = 0.50f;
        float timeFadeOut = 0.50f;
        bool isShowing;
        bool isFadingIn;
        bool isFadingOut;
        /// <summary>
        /// Opacity of the player name and score, 255 when fully shown.
        /// </summary>
        byte alpha = 255;

        float currentShowTime;
        float currentFadeInTime;
        float currentFadeOutTime;

        /// <summary>
        /// currentPlayerNum is the slot the cycle has reached and playerIndex is the player drawn;
        /// because each active slot stores its own number, the two are equal once set.
        /// </summary>
        int currentPlayerNum;
        int playerIndex;
        int numPlayers;
        /// <summary>
        /// Slot i holds i when player i is active and -1 otherwise.
        /// </summary>
        int[] playerIndexes = new int[GameConstants.MaxPlayers];

        /// <summary>
        /// Font per player slot, so each player's name is drawn in that slot's colour.
        /// </summary>
        SpriteFont[] playerFonts = new SpriteFont[GameConstants.MaxPlayers];

        const string strLevelLabel = "LEVEL:";
        const float scaleGamerPic = 0.5f;
        
        #region Constructors

        // Creates the score and level overlay
        public GameProgressComponent(
            Rectangle clientRect,
            Game theGame,
            GameLevelManager gameLevelManager)
        {
            this.clientRect = clientRect;
            this.theGame = theGame as Game1;            
            this.gameLevelManager = gameLevelManager;

            this.timeShow = 2;
            this.timeFadeIn = 0.50f;
            this.timeFadeOut = 0.50f;
            this.isShowing = true;
            this.isFadingIn = false;
            this.isFadingOut = false;
            this.currentShowTime = 0;
            this.currentFadeInTime = 0;
            this.currentFadeOutTime = 0;
            this.alpha = 255;

            Players players = this.theGame.Players;
            for (int i = 0; i < GameConstants.MaxPlayers; i++)
            {
                if (players.IsActivePlayer(i))
                {
                    playerIndexes[i] = i;
                    numPlayers++;
                }
                else
                {
                    playerIndexes[i] = -1;
                }            
            }

            // Scanning from -1 starts the cycle at the lowest-numbered active slot.
            currentPlayerNum = GetNextActivePlayerIndex(-1);
            playerIndex = playerIndexes[currentPlayerNum];
        }

        #endregion

        public void AddPlayer(int playerIndex)
        {
            // Marks the slot active and counts it, so the cycle and the single-player check in
            // Update see the new player.
            playerIndexes[playerIndex] = playerIndex;
            numPlayers++;
        }
        public void LoadContent()
        {
            ContentManager content = theGame.Content;

            spriteFontYellow = content.Load<SpriteFont>("fonts/FontYellow38");
            spriteFontYellow.Spacing = -4;
            spriteFontOrange = content.Load<SpriteFont>("fonts/FontOrange38");
            spriteFontOrange.Spacing = -4;

            player1ScoreLabelPos = new Vector2(clientRect.X+2, clientRect.Y+2);
            // Provisional position; Update recomputes it every frame from the measured text width.
            levelLabelPos = new Vector2(clientRect.Right - 280, clientRect.Y+2);

            // Colours are tied to slots 0 to 3: yellow, red, green and blue.
            playerFonts[0] = content.Load<SpriteFont>("fonts/FontYellow38");
            playerFonts[1] = content.Load<SpriteFont>("fonts/FontRed38");
            playerFonts[2] = content.Load<SpriteFont>("fonts/FontGreen38");
            playerFonts[3] = content.Load<SpriteFont>("fonts/FontBlue38");

            for (int i = 0; i < GameConstants.MaxPlayers; i++)
            {
                playerFonts[i].Spacing = -4;
            }

        }

        /// <summary>
        /// Scans circularly from the slot after currentPlayerNum, wrapping to 0 and checking at
        /// most MaxPlayers slots, and returns the first active slot or -1 if none is active. With
        /// four slots, slots 0 and 2 active and a current slot of 2, it checks 3, wraps to 0 and
        /// returns 0; with only slot 2 active, it comes back round to 2.
        /// </summary>
        private int GetNextActivePlayerIndex(int currentPlayerNum)
        {
            int nextActivePlayerIndex = -1;
            int count = 0;
            int index = currentPlayerNum + 1;

            do
            {
                if (index >= GameConstants.MaxPlayers)
                {
                    index = 0;
                }
                if (playerIndexes[index] != -1)
                {
                    return playerIndexes[index];
                }
                count++;
                index++;
            }
            while (count < GameConstants.MaxPlayers);

            return nextActivePlayerIndex;
        }
        public virtual void Update(
            GameTime gameTime)
        {
            // String builder for "LEVEL: n" string
            sbLevel.Remove(0, sbLevel.Length);
            sbLevel.Insert(0, strLevelLabel);
            StringBuilderExtensions.ConcatFormat(sbLevel, "{0}", theGame.GameplayStateManager.Level);

            Vector2 levelLabelSize =
                spriteFontOrange.MeasureString(sbLevel);

            // Right-aligns the whole "LEVEL:n" text against the client area's right edge; for a
            // text width of 200 and Right at 1280, the text starts at x 1080.
            levelLabelPos = 
                new Vector2(clientRect.Right - levelLabelSize.X, clientRect.Y + 2);

            // With a single player there is nothing to cycle, so alpha stays 255 and the same
            // player remains shown.
            if (numPlayers == 1)
            {
                return;
            }
            float elapsedTimeSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (isShowing)
            {
                currentShowTime += elapsedTimeSeconds;
                if (currentShowTime >= timeShow)
                {
                    currentShowTime = 0;
                    isShowing = false;
                    isFadingOut = true;
                }
            }
            else if (isFadingOut)
            {
                currentFadeOutTime += elapsedTimeSeconds;
                // Alpha falls linearly with fade time: 0.25 s into a 0.5 s fade gives a ratio of
                // 0.5, Lerp gives 127.5, and the byte cast keeps 127.
                alpha = (byte)MathHelper.Lerp(255.0f, 0.0f, MathHelper.Clamp(currentFadeOutTime / timeFadeOut, 0.0f, 1.0f));
                if (currentFadeOutTime >= timeFadeOut)
                {
                    currentFadeOutTime = 0;
                    isFadingOut = false;
                    isFadingIn = true;
                    // The switch happens while the text is invisible, so the next player appears
                    // as the text fades in.
                    currentPlayerNum = GetNextActivePlayerIndex(currentPlayerNum);
                    playerIndex = playerIndexes[currentPlayerNum];
                }
            }
            else if (isFadingIn)
            {
                currentFadeInTime += elapsedTimeSeconds;
                // Alpha rises linearly back to 255, after which the cycle returns to the showing
                // state.
                alpha = (byte)MathHelper.Lerp(0.0f, 255.0f, MathHelper.Clamp(currentFadeInTime / timeFadeOut, 0.0f, 1.0f));
                if (currentFadeInTime >= timeFadeIn)
                {
                    currentFadeInTime = 0;
                    isFadingIn = false;
                    isShowing = true;
                }
            }
        }


        /// <summary>
        /// Static buffers shared by every instance, cleared and refilled each frame instead of
        /// building new strings.
        /// </summary>
        private static StringBuilder sbScore = new StringBuilder(24);
        private static StringBuilder sbLevel = new StringBuilder(20);

        public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            Color color = Color.White;
            // Only the name and score take the cycling alpha; the level text uses opaque white.
            color = new Color(color.R, color.G, color.B, alpha);

            string playerNameValueStr = theGame.Players.GetPlayerNameForIndex(playerIndex);

            Vector2 playerNameValueSize =
                spriteFontOrange.MeasureString(playerNameValueStr);

            Vector2 scoreLabelPos =
                player1ScoreLabelPos;

            Texture2D gamerPic = theGame.Players.gamerPictures[playerIndex];
            // When a gamer picture is present, it is drawn at half scale at the left edge and
            // pushes the name right by half its width, for example 32 pixels for a picture 64
            // pixels wide.
            if (gamerPic != null)
            {
                scoreLabelPos.X = scoreLabelPos.X + gamerPic.Width * scaleGamerPic;
                spriteBatch.Draw(gamerPic,
                    new Vector2(clientRect.X+2,
                        clientRect.Y+8), null, Color.White, 0.0f, Vector2.Zero,
                        scaleGamerPic,
                        SpriteEffects.None, 0);
            }
            // The score follows the name, offset by the name's width as measured in the orange
            // font.
            Vector2 scoreValuePos = new Vector2(scoreLabelPos.X + playerNameValueSize.X, scoreLabelPos.Y);

            // String builder for "SCORE: n" string
            sbScore.Remove(0, sbScore.Length);
            // Pads the score to nine digits, so 1234 becomes "000001234".
            StringBuilderExtensions.ConcatFormat(sbScore, "{0:000000000}", theGame.GameplayStateManager.GetScore(playerIndex));

            // The name uses the current player's slot font and the score uses the orange font,
            // both at layer depth 0.22.
            spriteBatch.DrawString(playerFonts[playerIndex], playerNameValueStr, scoreLabelPos, color,
                0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.22f);
            spriteBatch.DrawString(spriteFontOrange, sbScore, scoreValuePos, color,
                0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.22f);


            playerNameValueStr = strLevelLabel; //"LEVEL:";

            playerNameValueSize =
                spriteFontOrange.MeasureString(strLevelLabel);

            scoreValuePos = new Vector2(levelLabelPos.X + playerNameValueSize.X, levelLabelPos.Y);

            // String builder for "LEVEL: n" string
            sbLevel.Remove(0, sbLevel.Length);
            StringBuilderExtensions.Concat(sbLevel, theGame.GameplayStateManager.Level);

            // The "LEVEL:" label is drawn in the current player's font, so its colour changes as
            // the cycle moves on, while the number after it stays orange.
            spriteBatch.DrawString(playerFonts[playerIndex], playerNameValueStr, levelLabelPos, Color.White,
                0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.22f);

            spriteBatch.DrawString(spriteFontOrange, sbLevel, scoreValuePos, Color.White,
                0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.22f);

        }
    }
}
