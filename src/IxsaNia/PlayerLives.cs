/*
 * Shows one row of player images for a player's remaining lives along the bottom of the client
 * area, under a white line, and in multiplayer rotates which player's row is visible. The
 * constructor loads content, builds a sprite list for each active player through InitLives,
 * records the active slots in playerIndexes and picks the first one to show. IncLives and DecLives
 * change the GameplayStateManager count and the sprite list together. Update runs a show,
 * fade-out, switch, fade-in cycle while more than one player is registered and applies the
 * resulting alpha to the visible player's sprites. Draw renders only that player's list, then the
 * line.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

/// <summary>
/// Represents the player lives.
/// </summary>
namespace IxsaNia
{
	public class PlayerLives
	{
		const int MaxLivesToShow = 5; // Any more than this extra lives are shown as a number to the right of the last player image

		private Game theGame;
        private Rectangle clientRect;
		private int playerWidth;
		private int playerHeight;
		private int playerColumns;
		private int playerRows;
		private int lifeLineY;
        private BasicPrimitives primLine;

        List<AutomatedSprite> player1LivesList = new List<AutomatedSprite>();
        List<AutomatedSprite> player2LivesList = new List<AutomatedSprite>();
        List<AutomatedSprite> player3LivesList = new List<AutomatedSprite>();
        List<AutomatedSprite> player4LivesList = new List<AutomatedSprite>();

        SpriteFont spriteFont;
        Texture2D player1Texture;
        Texture2D player2Texture;
        Texture2D player3Texture;
        Texture2D player4Texture;

        /// <summary>
        /// Half-size scale used for the drawn size of each life image, for the horizontal spacing
        /// and vertical offset in the AddPlayerNLife methods, and for the line offset in
        /// GetLifeLineY.
        /// </summary>
        const float lifeScaleFactor = 0.5f;

        const float timeShowInit = 2f;
        const float timeFadeInInit = 0.5f;
        const float timeFadeOutInit = 0.5f;

        // Players in multiplayer mode publically show each other in turn
        private float timeShow = 2f;
        private float timeFadeIn = 0.5f;
        private float timeFadeOut = 0.5f;
		/// <summary>
		/// Only one of these three flags is true at a time: the constructor sets showing, and
		/// Update moves from showing to fading out to fading in and back to showing.
		/// </summary>
		private bool isShowing = true;
		private bool isFadingIn = false;
		private bool isFadingOut = false;
        private float currentShowTime;
        private float currentFadeInTime;
        private float currentFadeOutTime;
        /// <summary>
        /// Opacity given to the visible player's sprites; it stays at 255 while only one player is
        /// registered, because Update then skips the fade cycle.
        /// </summary>
        private byte alpha = 255;
        /// <summary>
        /// Slot i holds i for an active player and -1 otherwise; GetNextActivePlayerIndex skips the
        /// -1 slots, so the rotation visits only active players.
        /// </summary>
        private int[] playerIndexes = new int[GameConstants.MaxPlayers];
        private int currentPlayerNum;
        /// <summary>
        /// currentPlayerNum is the rotation position and playerIndex is the player whose lives are
        /// drawn; each active slot holds its own index, so the two carry the same value.
        /// </summary>
        private int playerIndex;
        /// <summary>
        /// Registered player count; Update runs the rotation only while it is above 1. The
        /// constructor and SetNumLives both add to it.
        /// </summary>
        private int numPlayers = 0;


		/// <summary>
		/// Example: with a client Bottom of 600 and Players.PlayerHeight of 40, the line is at 600
		/// - 20 - 1 = 579, one pixel above a band half a player high.
		/// </summary>
		public static int GetLifeLineY(Game theGame)
		{
            // The player lives are on the row above the bottom row
            return GameLevelManager.GetClientRect(theGame).Bottom - (int)(Players.PlayerHeight * lifeScaleFactor) - 1;
		}

		public int LifeLineY
		{
			get { return lifeLineY; }
		}


		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="clientRect">The client area rectangle</param>
		/// <param name="numPlayer1Lives">The number of player lives</param>
		/// <param name="playerWidth">Width of a player</param>
		/// <param name="playerHeight">Height of a player</param>
		/// <param name="playerColumns">Number of player columns</param>
		/// <param name="playerRows">Number of player rows</param>
        public PlayerLives(Rectangle clientRect, Game theGame, int numPlayer1Lives, int numPlayer2Lives, int numPlayer3Lives, int numPlayer4Lives,
			int playerWidth, int playerHeight, int playerColumns, int playerRows)
		{
            this.clientRect = clientRect;
			this.theGame = theGame;
			this.playerHeight = playerHeight;
			this.playerWidth = playerWidth;
			this.playerColumns = playerColumns;
			this.playerRows = playerRows;

            // Must run before InitLives, because the AddPlayerNLife methods build their sprites
            // from the textures loaded here.
            LoadContent();

            InitLives(numPlayer1Lives, numPlayer2Lives, numPlayer3Lives, numPlayer4Lives);

            timeShow = 2f;
            timeFadeIn = 0.5f;
            timeFadeOut = 0.5f;
            isShowing = true;
            isFadingIn = false;
            isFadingOut = false;

            // Initialise to first player
            playerIndex = 0;
            currentShowTime = 0.0f;
            currentFadeInTime = 0.0f;
            currentFadeOutTime = 0.0f;
            alpha = 255;

            // Marks each active slot with its own index and inactive slots with -1, counting the
            // active players as it goes.
            Players thePlayers = ((Game1)theGame).Players;
            for (int i = 0; i < GameConstants.MaxPlayers; i++ )
            {
                if (thePlayers.IsActivePlayer(i))
                {
                    playerIndexes[i] = i;
                    numPlayers++;
                }
                else
                {
                    playerIndexes[i] = -1;
                }
            }

            // Passing -1 starts the search at slot 0, so the lowest-numbered active player is
            // shown first.
            currentPlayerNum = GetNextActivePlayerIndex(-1);
            playerIndex = playerIndexes[currentPlayerNum];
		}

        private void LoadContent()
        {
            spriteFont = theGame.Content.Load<SpriteFont>(@"fonts\FontYellow24");

            player1Texture = theGame.Content.Load<Texture2D>(@"images\player1");
            player2Texture = theGame.Content.Load<Texture2D>(@"images\player2");
            player3Texture = theGame.Content.Load<Texture2D>(@"images\player3");
            player4Texture = theGame.Content.Load<Texture2D>(@"images\player4");

            primLine = new BasicPrimitives(theGame.GraphicsDevice);

            lifeLineY = GetLifeLineY(theGame);

            // The line spans the full client width at lifeLineY; it is built once here and only
            // rendered in Draw.
            primLine.CreateLine(new Vector2(clientRect.Left, lifeLineY), new Vector2(clientRect.Right, lifeLineY));
            primLine.Colour = Color.White;
        }

        public void IncLives(int playerIndex)
        {
            // -1 means no player, so nothing is counted or drawn for it.
            if (playerIndex == -1)
                return;

            // Update and check the player win points as well as display the lives		
            GameplayStateManager gameplayStateManager = ((Game1)theGame).GameplayStateManager;
            // The count kept by GameplayStateManager and the sprite list change together, so the
            // display follows the game's tally.
            gameplayStateManager.IncLives(playerIndex);

            AddLife(playerIndex);
        }


        public void DecLives(int playerIndex)
        {
            GameplayStateManager gameplayStateManager = ((Game1)theGame).GameplayStateManager;
            // The test reads the GameplayStateManager count, not the sprite list; with zero lives
            // left neither one changes. On the last life the list is already empty, because it
            // holds one sprite fewer than the lives, and RemoveLife leaves it as it is.
            if (gameplayStateManager.GetNumLivesRemaining(playerIndex) > 0)
            {
                gameplayStateManager.DecLives(playerIndex);

                RemoveLife(playerIndex);
            }
        }


        public void SetNumLives(int numLives, int playerIndex)
        {
            if (((Game1)theGame).Players.IsActivePlayer(playerIndex))
            {
                // Adds numLives - 1 sprites, by the same one-fewer rule as InitLives, on top of
                // whatever the list already holds; an inactive player is ignored.
                for (int i = 0; i < numLives - 1; i++)
                {
                    AddLife(playerIndex);
                }

                // Puts the player into the rotation; numPlayers goes up by one on each call for an
                // active player.
                playerIndexes[playerIndex] = playerIndex;
                numPlayers++;
            }
        } 


        /// <summary>
        /// Creates one sprite fewer than the life count, so 3 lives give 2 images, and DrawPlayers
        /// shows Count + 1 as the total. An inactive player gets no sprites, and 0 or 1 lives give
        /// none.
        /// </summary>
        protected void InitLives(int numPlayer1Lives, int numPlayer2Lives, int numPlayer3Lives, int numPlayer4Lives)
        {
            // Start by size 1 so skip the first image then increase
            if (((Game1)theGame).Players.IsActivePlayer(0))
            {
                for (int i = 0; i < numPlayer1Lives - 1; i++)
                {
                    AddLife(0);
                }
            }

            // Start by size 1 so skip the first image then increase
            if (((Game1)theGame).Players.IsActivePlayer(1))
            {
                for (int i = 0; i < numPlayer2Lives - 1; i++)
                {
                    AddLife(1);
                }
            }

            if (((Game1)theGame).Players.IsActivePlayer(2))
            {
                for (int i = 0; i < numPlayer3Lives - 1; i++)
                {
                    AddLife(2);
                }

            }

            if (((Game1)theGame).Players.IsActivePlayer(3))
            {
                for (int i = 0; i < numPlayer4Lives - 1; i++)
                {
                    AddLife(3);
                }
            }
        }

        /// <summary>
        /// Indices outside 0 to 3 fall to default and add nothing.
        /// </summary>
        private void AddLife(int playerIndex)
        {
            switch (playerIndex)
            {
                case 0:
                    AddPlayer1Life();
                    break;

                case 1:
                    AddPlayer2Life();
                    break;

                case 2:
                    AddPlayer3Life();
                    break;

                case 3:
                    AddPlayer4Life();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Counts sprites, not lives, so it is one below the life total; any index other than 0, 1
        /// or 2 reads player 4's list. The AddPlayerNLife methods use it as the slot number of the
        /// new image.
        /// </summary>
        private int NumLivesRemaining(int playerIndex)
        {
            int livesRemaining = 0;

            switch (playerIndex)
            {
                case 0:
                    livesRemaining = player1LivesList.Count;
                    break;

                case 1:
                    livesRemaining = player2LivesList.Count;
                    break;

                case 2:
                    livesRemaining = player3LivesList.Count;
                    break;

                default:
                    livesRemaining = player4LivesList.Count;
                    break;
            }

            return livesRemaining;
        }

        private void AddPlayer1Life()
        {
            int playerIndex = 0;
            // The new image goes in the slot after the existing ones, each slot half a player wide
            // plus a 2-pixel gap: with playerWidth 40 and two images already, x = clientRect.X + 2
            // * 22 = X + 44; y puts the scaled image flush with the client bottom.
            Vector2 pos = new Vector2(clientRect.X + (NumLivesRemaining(playerIndex) * ((playerWidth * lifeScaleFactor) + 2)), clientRect.Bottom - (playerHeight * lifeScaleFactor));
            AutomatedSprite life = new AutomatedSprite(player1Texture, pos, new Point(playerWidth, playerHeight), 10, new Point(0, 0),
                new Point(playerColumns, playerRows), Vector2.Zero, null, 0, lifeScaleFactor);
            player1LivesList.Add(life);
        }

        /// <summary>
        /// Same layout as AddPlayer1Life, using player 2's texture and list.
        /// </summary>
        private void AddPlayer2Life()
        {
            int playerIndex = 1;
            Vector2 pos = new Vector2(clientRect.X + (NumLivesRemaining(playerIndex) * ((playerWidth * lifeScaleFactor) + 2)), clientRect.Bottom - (playerHeight * lifeScaleFactor));
            AutomatedSprite life = new AutomatedSprite(player2Texture, pos, new Point(playerWidth, playerHeight), 10, new Point(0, 0),
                new Point(playerColumns, playerRows), Vector2.Zero, null, 0, lifeScaleFactor);
            player2LivesList.Add(life);
        }

        /// <summary>
        /// Same layout as AddPlayer1Life, using player 3's texture and list.
        /// </summary>
        private void AddPlayer3Life()
        {
            int playerIndex = 2;
            Vector2 pos = new Vector2(clientRect.X + (NumLivesRemaining(playerIndex) * ((playerWidth * lifeScaleFactor) + 2)), clientRect.Bottom - (playerHeight * lifeScaleFactor));
            AutomatedSprite life = new AutomatedSprite(player3Texture, pos, new Point(playerWidth, playerHeight), 10, new Point(0, 0),
                new Point(playerColumns, playerRows), Vector2.Zero, null, 0, lifeScaleFactor);
            player3LivesList.Add(life);
        }

        /// <summary>
        /// Same layout as AddPlayer1Life, using player 4's texture and list.
        /// </summary>
        private void AddPlayer4Life()
        {
            int playerIndex = 3;
            Vector2 pos = new Vector2(clientRect.X + (NumLivesRemaining(playerIndex) * ((playerWidth * lifeScaleFactor) + 2)), clientRect.Bottom - (playerHeight * lifeScaleFactor));
            AutomatedSprite life = new AutomatedSprite(player4Texture, pos, new Point(playerWidth, playerHeight), 10, new Point(0, 0),
                new Point(playerColumns, playerRows), Vector2.Zero, null, 0, lifeScaleFactor);
            player4LivesList.Add(life);
        }

        /// <summary>
        /// Drops the last-added, rightmost image; an empty list is left as it is, and any index
        /// other than 0, 1 or 2 acts on player 4.
        /// </summary>
        private void RemoveLife(int playerIndex)
        {
            switch (playerIndex)
            {
                case 0:
                    if (player1LivesList.Count > 0)
                    {
                        player1LivesList.RemoveAt(player1LivesList.Count - 1);
                    }
                    break;

                case 1:
                    if (player2LivesList.Count > 0)
                    {
                        player2LivesList.RemoveAt(player2LivesList.Count - 1);
                    }
                    break;

                case 2:
                    if (player3LivesList.Count > 0)
                    {
                        player3LivesList.RemoveAt(player3LivesList.Count - 1);
                    }
                    break;

                default:
                    if (player4LivesList.Count > 0)
                    {
                        player4LivesList.RemoveAt(player4LivesList.Count - 1);
                    }
                    break;
            }
        }

        /// <summary>
        /// Checks the slots after currentPlayerNum, wrapping to 0 past the last slot, and returns
        /// the first active one; the current slot is checked last, so a lone active player returns
        /// itself. Example with MaxPlayers 4, players 0 and 2 active and current 2: slot 3 is -1,
        /// the wrap reaches slot 0, and 0 is returned. Returns -1 only when every slot is -1.
        /// </summary>
        private int GetNextActivePlayerIndex(int currentPlayerNum)
        {
            int nextActivePlayerIndex = -1;
            int checkCount = 0;
            int playerNum = currentPlayerNum + 1;

            do
            {
                if (playerNum >= GameConstants.MaxPlayers)
                {
                    playerNum = 0;
                }

                if (playerIndexes[playerNum] != -1)
                {
                    return playerIndexes[playerNum];
                }

                checkCount++;
                playerNum++;
            } while (checkCount < GameConstants.MaxPlayers);

            return nextActivePlayerIndex;
        }

		/// <summary>
		/// Update the player lives.
		/// </summary>
        public virtual void Update(GameTime gameTime)
        {
            // Only update when there's more than one player
            if (numPlayers > 1)
            {
                float deltaTimeSeconds = (float)(gameTime.ElapsedGameTime.TotalSeconds);

                if (isShowing)
                {
                    // Update the current time showing this player
                    currentShowTime += deltaTimeSeconds;

                    // The timer resets to 0 instead of carrying any overshoot into the fade.
                    if (currentShowTime >= timeShow)
                    {
                        currentShowTime = 0.0f;
                        isShowing = false;
                        isFadingOut = true;
                    }
                }
                else if (isFadingOut)
                {
                    // Update the current time fading this player
                    currentFadeOutTime += deltaTimeSeconds;
                    // The fraction goes past 1 on the final frame. Lerp extrapolates without
                    // clamping, so the result is clamped to 0..255 before the byte cast.
                    alpha = (byte)MathHelper.Clamp(MathHelper.Lerp(255.0f, 0.0f, currentFadeOutTime / timeFadeOut), 0.0f, 255.0f);

                    if (currentFadeOutTime >= timeFadeOut)
                    {
                        currentFadeOutTime = 0.0f;
                        isFadingOut = false;
                        isFadingIn = true;

                        // The switch happens when alpha has reached 0, so the change from one row
                        // to the next is hidden.
                        currentPlayerNum = GetNextActivePlayerIndex(currentPlayerNum);
                        playerIndex = playerIndexes[currentPlayerNum];
                    }
                }
                else if (isFadingIn)
                {
                    // Update the current time fading this player
                    currentFadeInTime += deltaTimeSeconds;
                    // Example: 0.25 s into the fade, alpha is Lerp(0, 255, 0.5) = 127.5, cast to
                    // 127. The fraction divides by timeFadeOut and the end test uses timeFadeIn;
                    // both are 0.5 s, so the ramp reaches 255 as the phase ends.
                    alpha = (byte)MathHelper.Clamp(MathHelper.Lerp(0.0f, 255.0f, currentFadeInTime / timeFadeOut), 0.0f, 255.0f);

                    if (currentFadeInTime >= timeFadeIn)
                    {
                        currentFadeInTime = 0.0f;
                        isFadingIn = false;
                        isShowing = true;
                    }
                }
            }

            // Update all players
            foreach (Sprite life in player1LivesList)
            {
                // Every list is updated each frame, shown or not, but only the visible player's
                // sprites get the current alpha; the others keep the alpha they were last given.
                life.Update(gameTime, clientRect);

                if (playerIndex == 0)
                {
                    life.SetAlpha(alpha);
                }
            }

            foreach (Sprite life in player2LivesList)
            {
                life.Update(gameTime, clientRect);

                if (playerIndex == 1)
                {
                    life.SetAlpha(alpha);
                }
            }

            foreach (Sprite life in player3LivesList)
            {
                life.Update(gameTime, clientRect);

                if (playerIndex == 2)
                {
                    life.SetAlpha(alpha);
                }
            }
			
            foreach (Sprite life in player4LivesList)
            {
                life.Update(gameTime, clientRect);

                if (playerIndex == 3)
                {
                    life.SetAlpha(alpha);
                }
            }
		}

        /// <summary>
        /// Draws at most MaxLivesToShow images and, when the list holds more sprites than that,
        /// writes the life total to their right. Example: 7 sprites mean 8 lives, so five images
        /// are drawn and "8" follows the fifth; with 5 sprites (6 lives) all five are drawn and no
        /// number appears.
        /// </summary>
        private void DrawPlayers(List<AutomatedSprite> livesList, GameTime gameTime, SpriteBatch spriteBatch)
        {
            Vector2 lastLifePos = Vector2.Zero;
            int lifeCount = 0;

            foreach (Sprite life in livesList)
            {
                // At most MaxLivesToShow images are drawn.
                if (lifeCount == MaxLivesToShow)
                    break;

                life.Draw(gameTime, spriteBatch);
                lastLifePos = life.Position;
                lifeCount++;
            }

            if (lifeCount < livesList.Count)
            {
                // One slot to the right of the last drawn image, using the same step as the
                // AddPlayerNLife methods.
                lastLifePos += new Vector2((playerWidth * lifeScaleFactor) + 2, 0);
                // Count + 1 is the life total, because the list holds one sprite fewer than the
                // lives.
                spriteBatch.DrawString(spriteFont, (livesList.Count + 1).ToString(), lastLifePos, Color.White);
            }
        }


        /// <summary>
		/// Draw the player lives.
		/// </summary>
		public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch)
		{
            // Draw the current player
            if (playerIndex == 0)
            {
                DrawPlayers(player1LivesList, gameTime, spriteBatch);
            }
            else if (playerIndex == 1)
            {
                // Any playerIndex other than 0, 1 or 2 falls to the else branch and draws player
                // 4's list.
                DrawPlayers(player2LivesList, gameTime, spriteBatch);
            }
            else if (playerIndex == 2)
            {
                DrawPlayers(player3LivesList, gameTime, spriteBatch);
            }
            else
            {
                DrawPlayers(player4LivesList, gameTime, spriteBatch);
            }
            
            // The line is drawn after the lives on every frame, whichever player is shown.
            primLine.RenderLinePrimitive(spriteBatch);
		}
	}
}
