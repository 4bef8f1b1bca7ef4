/*
 * Manages up to four ship sprites for the local players, along with their sign-in names and gamer
 * pictures. PowerupConstants pairs each powerup's duration with its on-screen banner text. Players
 * subscribes to the sign-in events and resets its state in the constructor. LoadContent must run
 * before AddPlayer, Update or Draw, because it builds the sprite list those methods index into.
 * Per-slot arrays are indexed by pad number 0 to 3 and track exploding, dead, level time, hit
 * countdown and restore position. The collision handlers set these arrays, and Update reads them
 * each frame to bring a hit ship back.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace IxsaNia
{
    /// <summary>
    /// Each powerup has a duration and a banner string. Rewind and sprint last 5.0f; every other
    /// powerup lasts 10.0f.
    /// </summary>
    internal class PowerupConstants
    {
        public const float rocketsDuration = 10.0f;
        public const string rocketsString = "ROCKETS!";

        public const float multiBulletsDuration = 10.0f;
        public const string multiBulletsString = "MULTI BULLETS!";

        public const float greasedLightningDuration = 10.0f;
        public const string greasedLightningString = "GREASED LIGHTNING!";

        public const float bouncingBulletsDuration = 10.0f;
        public const string bouncingBulletsString = "BOUNCE!";

        public const float alienSlowdownDuration = 10.0f;
        public const string alienSlowdownString = "SLOOOW!";

        public const float rewindDuration = 5.0f;
        public const string rewindString = "RE-WIND!";

        public const float sideGunsDuration = 10.0f;
        public const string sideGunsString = "SIDE-GUNS!";

        public const float rebuildBasesDuration = 10.0f;
        public const string rebuildBasesString = "REBUILD!";

        public const float diveBombersDuration = 10.0f;
        public const string diveBombersString = "KAMIKAZE!";

        public const float exposedDuration = 10.0f;
        public const string exposedString = "EXPOSED!";

        public const float teenyWeenyDuration = 10.0f;
        public const string teenyWeenyString = "TEENY-WEENY!";

        public const float alienSprintDuration = 5.0f;
        public const string alienSprintString = "SPRINT!";

        public const float reignOfFireDuration = 10.0f;
        public const string reignOfFireString = "REIGN-OF-FIRE!";

        public const float dieHardDuration = 10.0f;
        public const string dieHardString = "Die-Hard!";

    }
    
	/// <summary>
	/// Holds one PlayerSprite per pad slot, created in LoadContent. A slot counts only once
	/// AddPlayer has marked it in use and mapped it. Every loop runs over GameConstants.MaxPlayers,
	/// and the name and texture switches cover pads One to Four.
	/// </summary>
	public class Players
    {
		/// <summary>
		/// Added to a ship's position to place its explosion, in both collision handlers.
		/// </summary>
		Vector2 playerExplosionOffset = new Vector2(8, -8);
        public Texture2D[] gamerPictures = new Texture2D[GameConstants.MaxPlayers];
        public GameLevelManager GameLevelManager { set { gameLevelManager = value; } }
        public string Player1Name { get { return player1Name; } set { player1Name = value; } }
        public string Player2Name { get { return player2Name; } set { player2Name = value; } }
        public string Player3Name { get { return player3Name; } set { player3Name = value; } }
        public string Player4Name { get { return player4Name; } set { player4Name = value; } }
        public const int Player1Index = 0;
        public const int Player2Index = 1;
        public const int Player3Index = 2;
        public const int Player4Index = 3;
        public bool IsScalingUp { set { isScalingUp = value; } }
        public bool IsScalingDown { set { isScalingDown = value; } }

        const int playerWidth = 82;
		const int playerHeight = 56;
        public static int PlayerWidth { get { return playerWidth; } }
        public static int PlayerHeight { get { return playerHeight; } }
		const int playerColumns = 2;
		const int playerRows = 4;
        public static int PlayerColumns { get { return playerColumns; } }
        public static int PlayerRows { get { return playerRows; } }
		const float playerZoom = 0.9f;
        const float minScale = 0.25f;
        const float maxScale = 0.9f;

        const float playerHitTime = 1.0f;

        float playerSpeed = 180;
        int playerAnimateSpeed = 32;
        float scaleInc = 0.01f;

        Rectangle clientRect;

        Game1 theGame = null;
        GameLevelManager gameLevelManager = null;

        /// <summary>
        /// Holds only the pads passed to AddPlayer. GetPlayerForPlayerIndex and NumPlayers read
        /// this map, while most loops read playersInUse instead.
        /// </summary>
        Dictionary<int, PlayerSprite> mapPlayerIndexToPlayer = new Dictionary<int, PlayerSprite>(GameConstants.MaxPlayers);
        bool[] playersInUse = new bool[GameConstants.MaxPlayers];
        /// <summary>
        /// Records pad indices in the order they joined; -1 marks an empty position.
        /// </summary>
        int[] orderAdded = new int[GameConstants.MaxPlayers];

        /// <summary>
        /// These four names stay null until a sign-in, a sign-out or a property setter writes them.
        /// </summary>
        string player1Name;
        string player2Name;
        string player3Name;
        string player4Name;

        /// <summary>
        /// The fourth branch catches any pad that is not One, Two or Three. The name is stored
        /// first; the picture arrives later through the asynchronous profile fetch.
        /// </summary>
        private void HandlePlayerSignedIn(object sender, SignedInEventArgs e)
        {
            SignedInGamer gamer = e.Gamer;
            PlayerIndex playerIndex = gamer.PlayerIndex;
            if (playerIndex == PlayerIndex.One)
            {
                player1Name = gamer.Gamertag;
            }
            else if (playerIndex == PlayerIndex.Two)
            {
                player2Name = gamer.Gamertag;
            }
            else if (playerIndex == PlayerIndex.Three)
            {
                player3Name = gamer.Gamertag;
            }
            else
            {
                player4Name = gamer.Gamertag;
            }
            FetchGamerProfile(gamer);
        }
        
        /// <summary>
        /// Passes the gamer as the async state so endGetProfile can read it back. Any exception
        /// from starting the request is swallowed, and the picture then stays null.
        /// </summary>
        private void FetchGamerProfile(Gamer gamer)
        {
            try
            {
                gamer.BeginGetProfile(endGetProfile, gamer);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs on the profile callback. gamerPictures is indexed by PlayerIndex 0 to 3. Any
        /// failure is swallowed and leaves the picture unchanged. The picture is kept only while
        /// the gamer is still signed in on that pad, so a late callback after a sign-out does not
        /// bring it back.
        /// </summary>
        void endGetProfile(IAsyncResult result)
        {
            try
            {
                // If the state is not a SignedInGamer, the cast gives null and the following call
                // throws into the empty catch.
                SignedInGamer gamer = result.AsyncState as SignedInGamer;
                GamerProfile gamerProfile = gamer.EndGetProfile(result);
                int gamerIndex = (int) gamer.PlayerIndex;
                // The sign-out handler takes the same lock, so its clear cannot interleave with
                // this check and store.
                lock (gamerPictures)
                {
                    if (Gamer.SignedInGamers[gamer.PlayerIndex] == gamer)
                        gamerPictures[gamerIndex] = gamerProfile.GamerPicture;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Clears the pad's picture under the shared lock. It then puts back a fixed default name,
        /// which is the only place these names get a non-null value apart from sign-in and the
        /// setters.
        /// </summary>
        private void HandlePlayerSignedOut(object sender, SignedOutEventArgs e)
        {
            SignedInGamer gamer = e.Gamer;
            PlayerIndex playerIndex = gamer.PlayerIndex;
            lock (gamerPictures)
                gamerPictures[(int) playerIndex] = null;
            if (playerIndex == PlayerIndex.One)
            {
                player1Name = "Player1";
            }
            else if (playerIndex == PlayerIndex.Two)
            {
                player2Name = "Player2";
            }
            else if (playerIndex == PlayerIndex.Three)
            {
                player3Name = "Player3";
            }
            else
            {
                player4Name = "Player4";
            }
        }

        /// <summary>
        /// Returns null before LoadContent or for an enum value outside One to Four. After
        /// LoadContent all four slots hold the same sheet texture.
        /// </summary>
        public Texture2D GetTextureForPlayerIndex(PlayerIndex playerIndex)
        {
            Texture2D texture = null;
            switch (playerIndex)
            {
                case PlayerIndex.One:
                    texture = player1Texture;
                    break;
                case PlayerIndex.Two:
                    texture = player2Texture;
                    break;
                case PlayerIndex.Three:
                    texture = player3Texture;
                    break;
                case PlayerIndex.Four:
                    texture = player4Texture;
                    break;
            }
            return texture;
        }

        /// <summary>
        /// Returns "" for an index outside 0 to 3. It returns null for a slot that never had a
        /// sign-in, sign-out or setter.
        /// </summary>
        public string GetPlayerNameForIndex(int playerIndex)
        {
            string name = "";
            switch (playerIndex)
            {
                case 0:
                    name = player1Name;
                    break;
                case 1:
                    name = player2Name;
                    break;
                case 2:
                    name = player3Name;
                    break;
                case 3:
                    name = player4Name;
                    break;
            }
            return name;
        }
        
		/// <summary>
		/// Subscribes to the static sign-in events before Init, so gamers who sign in from now on
		/// update the names and pictures.
		/// </summary>
		public Players(Rectangle clientRect, Game1 theGame, GameLevelManager gameLevelManager)
		{
            this.clientRect = clientRect;
            this.theGame = theGame;
            this.gameLevelManager = gameLevelManager;
            
            SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(HandlePlayerSignedIn);
            SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(HandlePlayerSignedOut);

            Init();
        }

        /// <summary>
        /// Delegates compare equal by target and method, so these new delegate instances remove the
        /// handlers added in the constructor.
        /// </summary>
        ~Players()
        {
            SignedInGamer.SignedIn -= new EventHandler<SignedInEventArgs>(HandlePlayerSignedIn);
            SignedInGamer.SignedOut -= new EventHandler<SignedOutEventArgs>(HandlePlayerSignedOut);
        }

        /// <summary>
        /// Starts a fresh session: it unmaps every pad and clears the exploding, dead, level-time
        /// and join-order state.
        /// </summary>
        public void Init()
        {
            isScalingDown = false;
            isScalingUp = false;
            scale = playerZoom;
            mapPlayerIndexToPlayer.Clear();
            ResetExplodingPlayers();
            ResetDeadPlayers();
            // This runs before playersInUse is cleared below, so it still reaches the ships of the
            // previous session.
            ResetInvincibility();
            ResetLevelTimes();
            for (int i = 0; i < GameConstants.MaxPlayers; i++)
            {
                orderAdded[i] = -1;
            }
            for (int i = 0; i < GameConstants.MaxPlayers; i++)
            {
                playersInUse[i] = false;
            }
        }

        /// <summary>
        /// Unlike Init, this keeps the mapped players, playersInUse and the dead flags, so a new
        /// level keeps the same roster.
        /// </summary>
        public void Reset()
        {
            isScalingDown = false;
            isScalingUp = false;
            scale = playerZoom;
            // Exploding flags are cleared first, so a ship that was exploding is put back in its
            // slot too instead of staying parked off screen.
            ResetExplodingPlayers();
            // IsActivePlayer excludes dead ships, so they are not moved back into their slot.
            ResetPlayerPositions();
            ResetScale();
            ResetInvincibility();
            ResetLevelTimes();
            for (int i = 0; i < GameConstants.MaxPlayers; i++)
            {
                orderAdded[i] = -1;
            }
        }

        /// <summary>
        /// NumPlayers is read before this pad is mapped, so it is the count of players already
        /// added. For example, adding pad Two and then pad One gives orderAdded {1, 0, -1, -1}.
        /// This indexes players, so LoadContent must have run first.
        /// </summary>
        public void AddPlayer(PlayerIndex playerIndex)
        {
            orderAdded[NumPlayers] = (int) playerIndex;
            playersInUse[(int) playerIndex] = true;
            mapPlayerIndexToPlayer[(int) playerIndex] = players[(int) playerIndex];
        }

        /// <summary>
        /// Does nothing unless the game is in play. Otherwise it plays the hit effects, parks the
        /// ship off screen and charges a life. The ship's slot then waits out the hit timer, or the
        /// slot is marked dead if its lives are gone.
        /// </summary>
        public void HandleCollision(PlayerSprite player)
        {
            if (gameLevelManager.CurrentGameState != GameLevelManager.GameState.InGame)
            {
                return;
            }

            gameLevelManager.Rumblers.AddRumbleKilled((PlayerIndex) player.NumID);
            gameLevelManager.ParticlesManager.AddPlayerParticles(player.Middle);
            gameLevelManager.PlayerExplosion.Add((player.Position + playerExplosionOffset), SmallExplosions.NextLayerDepth, "Player Explo");
            theGame.SoundManager.PlayPlayerHitSound();
            gameLevelManager.ShaderShockwave.Start(theGame.ScreenToGPU(player.Middle));
            gameLevelManager.ShaderBrighten.BrightnessInc = 0.09f;
            gameLevelManager.ShaderBrighten.FinalColour = new Vector3(1f, 1f, 1f);
            gameLevelManager.ShaderBrighten.Start();
            
            int playerIndex = player.NumID;
            
            // Update returns the ship here once the exploding countdown in SetExplodingPlayer runs
            // out.
            lastPositions[playerIndex] = player.Position;
            // Parking the ship far off screen keeps it out of view and away from the play area
            // while it explodes.
            player.Position = new Vector2 (-1000, -1000);
            player.IsInvincible = true;
            
            gameLevelManager.PlayerLives.DecLives(playerIndex);
            if (theGame.GameplayStateManager.GetNumLivesRemaining(playerIndex) == 0)
            {
                // A dead slot is skipped by Update, so the exploding flag set below never restores
                // this ship.
                gameLevelManager.Players.SetDeadPlayer(playerIndex, true);
            }

            // Game over takes priority; the exploding flag is set only while someone still has
            // lives.
            if (theGame.GameplayStateManager.IsAllLivesLost)
            {
                gameLevelManager.DoGameOverStart();
            }
            else
            {
                gameLevelManager.Players.SetExplodingPlayer(playerIndex, true);
            }
        }

        /// <summary>
        /// A let-down ball explodes the ship on every level type; in Blaster it costs a life
        /// through HandleCollision. The rumble, let-down player and level restart are skipped on
        /// the bonus invaders level.
        /// </summary>
        public void HandleCollisionWithPowerupBall(Sprite player)
        {
            if (gameLevelManager.CurrentGameState != GameLevelManager.GameState.InGame)
            {
                return;
            }

            // In Blaster, HandleCollision below explodes the ship for the life it costs, with these
            // effects and the rumble, so they are not added here as well.
            if (theGame.GameplayStateManager.CurrentGameType != GameplayStateManager.EnumGameType.Blaster)
            {
                gameLevelManager.ParticlesManager.AddPlayerParticles(player.Middle);
                gameLevelManager.PlayerExplosion.Add((player.Position + playerExplosionOffset), SmallExplosions.NextLayerDepth, "Player Explo");
                theGame.SoundManager.PlayPlayerHitSound();
                gameLevelManager.ShaderShockwave.Start(theGame.ScreenToGPU(player.Middle));
                gameLevelManager.ShaderBrighten.BrightnessInc = 0.2f;
                gameLevelManager.ShaderBrighten.FinalColour = new Vector3(1f, 1f, 1f);
                gameLevelManager.ShaderBrighten.Start();
            }

            int playerIndex = player.NumID;
           
            // Update puts the ship back here once the hit timer runs out.
            SetLastPosition(playerIndex, player.Position);
            // Outside Blaster this ship is not parked off screen. Draw hides it while the flag is
            // set, and Update puts it back at the saved position after playerHitTime.
            gameLevelManager.Players.SetExplodingPlayer(playerIndex, true);

            if (theGame.GameplayStateManager.CurrentLevelType != GameplayStateManager.EnumLevelType.LevelBonusInvaders)
            {
                // This is set before the Blaster branch, so the let-down index is recorded in both
                // game types.
                gameLevelManager.LetDownPlayerIndex = player.NumID;
                if (theGame.GameplayStateManager.CurrentGameType == GameplayStateManager.EnumGameType.Blaster)
                {
                    //for blaster the whole player dies when the ball lets down
                    HandleCollision(theGame.Players.GetPlayerForPlayerIndex(playerIndex));
                    return;
                }
                gameLevelManager.Rumblers.AddRumbleKilled((PlayerIndex) player.NumID);
                // Outside Blaster, a let-down ends the level by moving the state machine straight
                // to the next level's start.
                gameLevelManager.CurrentGameState = GameLevelManager.GameState.NextLevelStart;
            }
        }

        /// <summary>
        /// Loads the shared sprite sheet and builds one PlayerSprite per slot, in index order, so
        /// players[i] has NumID i. Each slot gets its own origin point and layer depth in the
        /// sheet. Move speed is applied per move in MovePlayerLeft and MovePlayerRight.
        /// </summary>
        public void LoadContent()
        {
            trailTextureLightBlue = theGame.Content.Load<Texture2D>("images\\bigtexture1");
            player1Texture = theGame.Content.Load<Texture2D>(@"images\bigTexture1");
            player2Texture = player1Texture;
            player3Texture = player1Texture;
            player4Texture = player1Texture;

            float layerDepth;
            Point cellOrigin = Point.Zero;
            for (int i = 0; i < GameConstants.MaxPlayers; i++)
            {
                switch (i)
                {
                    case 0:
                        cellOrigin.X = 0;
                        cellOrigin.Y = 588;
                        // Each slot has a distinct layer depth, from 0.601f to 0.604f, so
                        // overlapping ships keep a fixed relative order.
                        layerDepth = 0.601f;
                        break;
                    case 1:
                        cellOrigin.X = 164;
                        cellOrigin.Y = 588;
                        layerDepth = 0.602f;
                        break;
                    case 2:
                        cellOrigin.X = 585;
                        cellOrigin.Y = 320;
                        layerDepth = 0.603f;
                        break;
                    default: //3                    
                        cellOrigin.X = 585;
                        cellOrigin.Y = 544;
                        layerDepth = 0.604f;
                        break;
                }
                PlayerSprite newPlayer = new PlayerSprite(player1Texture, Vector2.Zero,
                                                    new Point(playerWidth, playerHeight),
                                                    10,
                                                    new Point(0, 0), 
                                                    new Point(playerColumns, playerRows),
                                                    playerSpeedVector,
                                                    playerAnimateSpeed);


                newPlayer.origin.X = cellOrigin.X;
                newPlayer.origin.Y = cellOrigin.Y;
                newPlayer.LayerDepth = layerDepth;
                newPlayer.ModifyScale(playerZoom);
				newPlayer.NumID = i;
                players.Add(newPlayer);

                // Adds a matching entry, so listPreviousPlayerPositions stays aligned by index
                // with players.
                listPreviousPlayerPositions.Add(newPlayer.Position);

                // This must come after players.Add, because SetPlayerPosition indexes players[i].
                SetPlayerPosition(i);
            }
        }

        /// <summary>
        /// Only X is compared, so vertical movement never counts as moving. The previous X is
        /// captured in Update just before the sprite updates.
        /// </summary>
        bool IsMoving(int playerNum)
        {
            return !(players[playerNum].Position.X == listPreviousPlayerPositions[playerNum].X);
        }

        bool IsMovingLeft(int playerNum)
        {
            return (players[playerNum].Position.X < listPreviousPlayerPositions[playerNum].X);
        }

        /// <summary>
        /// Zero is both the starting value and the "nothing found yet" marker, so the result is 0
        /// when no slot is in use. Exploding and dead ships are still in use and are included.
        /// </summary>
        public float GetFurthestPlayerLeftXPos()
        {
            float xPos = 0;
            for (int i = 0; i < GameConstants.MaxPlayers; i++)
            {
                if (IsPlayerInUse(i))
                {
                    if (xPos == 0 || (players[i].Position.X < xPos))
                    {
                        xPos = players[i].Position.X;
                    }
                }
            }
            return xPos;
        }

        /// <summary>
        /// Uses the current scale for the ship's width, so at the default 0.9 the right edge is X
        /// plus 82 × 0.9 = 73.8.
        /// </summary>
        public float GetFurthestPlayerRightXPos()
        {
            float xPos = 0;
            for (int i = 0; i < GameConstants.MaxPlayers; i++)
            {
                if (IsPlayerInUse(i))
                {
                    if (xPos == 0 || (players[i].Position.X + PlayerWidth * scale > xPos))
                    {
                        xPos = players[i].Position.X + PlayerWidth * scale;
                    }
                }
            }
            return xPos;
        }

        /// <summary>
        /// Speed is re-read from the gameplay state on every call, so speed changes take effect on
        /// the next move. A pad that was never added is ignored.
        /// </summary>
        public void MovePlayerLeft(PlayerIndex playerIndex)
        {
            PlayerSprite player = GetPlayerForPlayerIndex(playerIndex);
            if (player == null)
            {
                return;
            }
            player.Speed = theGame.GameplayStateManager.GetPlayerMoveSpeed((int)playerIndex);
            player.MoveLeft();
        }

        public void MovePlayerRight(PlayerIndex playerIndex)
        {
            PlayerSprite player = GetPlayerForPlayerIndex(playerIndex);
            if (player == null)
            {
                return;
            }
            player.Speed = theGame.GameplayStateManager.GetPlayerMoveSpeed((int)playerIndex);
            player.MoveRight();
        }

        public void StopMoving(PlayerIndex playerIndex)
        {
            PlayerSprite player = GetPlayerForPlayerIndex(playerIndex);
            if (player == null)
            {
                return;
            }
            player.StopMoving();
        }

        /// <summary>
        /// Each frame, every slot that is in use and not dead gains level time, even while
        /// exploding. A slot then either counts down its hit timer or updates normally and leaves a
        /// trail.
        /// </summary>
        public void Update(GameTime gameTime)
		{
            for (int playerIndex = 0; playerIndex < GameConstants.MaxPlayers; playerIndex++)
            {
                if (IsPlayerInUse(playerIndex) && !deadPlayers[playerIndex])
                {
                    float seconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
                    levelTime[playerIndex] += seconds;

                    if (explodingPlayers[playerIndex])
                    {
                        // The countdown starts at playerHitTime (1.0) from SetExplodingPlayer. At
                        // 60 frames per second it runs out after about 60 frames, and then the
                        // ship returns to lastPositions.
                        currentPlayerHitTimes[playerIndex] -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if (currentPlayerHitTimes[playerIndex] < 0)
                        {
                            currentPlayerHitTimes[playerIndex] = playerHitTime;
                            explodingPlayers[playerIndex] = false;
                            PlayerSprite player = GetPlayerForPlayerIndex(playerIndex);
                            player.Position = lastPositions[playerIndex];
                        }
                    }
                    else 
                    {
                        // The position is saved before the sprite update, so IsMoving and
                        // IsMovingLeft compare this frame's position with the last frame's.
                        listPreviousPlayerPositions[playerIndex] = players[playerIndex].Position;
                        players[playerIndex].Update(gameTime, clientRect);

                        // Trails appear on both bonus level types, or for a ship with the greased
                        // lightning powerup.
                        if (theGame.GameplayStateManager.CurrentLevelType == GameplayStateManager.EnumLevelType.LevelBonusInvaders ||
                            theGame.GameplayStateManager.CurrentLevelType == GameplayStateManager.EnumLevelType.LevelBonusUFO ||
                            gameLevelManager.PowerupManager.IsGreasedLightningPowerup(playerIndex))
                        {
                            if (IsMoving(playerIndex))
                            {
                                if (IsMovingLeft(playerIndex))
                                {
                                    // When moving left, the trail starts near the ship's right
                                    // edge (its scaled width minus 16). When moving right, it
                                    // starts 10 pixels left of the ship, so it always trails
                                    // behind.
                                    gameLevelManager.Trails.AddPlayerTrail(players[playerIndex].Position + new Vector2(players[playerIndex].Width * scale - 16, 10), 0.61f, "player trail", trailTextureLightBlue, 356, 615);
                                }
                                else
                                {
                                    gameLevelManager.Trails.AddPlayerTrail(players[playerIndex].Position + new Vector2(-10, 10), 0.61f, "player trail", trailTextureLightBlue, 356, 615);
                                }
                            }
                        }
                    }
                    // This sits inside the per-slot loop, so the scale steps once per living
                    // in-use ship each frame. With two such ships it moves 0.02 per frame.
                    if (isScalingUp)
                    {
                        ScaleUp();
                    }
                    if (isScalingDown)
                    {
                        ScaleDown();
                    }
                }
            }
		}

		/// <summary>
		/// Exploding ships are skipped. A dead ship stays hidden because HandleCollision also sets
		/// it exploding when other players still have lives.
		/// </summary>
		public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
		{
            for (int playerIndex = 0; playerIndex < GameConstants.MaxPlayers; playerIndex++)
            {
                if (IsPlayerInUse(playerIndex) && !explodingPlayers[playerIndex])
                {
                    players[playerIndex].Draw(gameTime, spriteBatch);
                }
            }
		}

		/// <summary>
		/// These flags are set through IsScalingUp and IsScalingDown and cleared once the scale
		/// reaches its limit. If both are set, both steps run each frame.
		/// </summary>
		bool isScalingUp;
		bool isScalingDown;
		/// <summary>
		/// This is the shared scale of all ships. Init and Reset set it to playerZoom, and
		/// FirePlayerBullet and GetFurthestPlayerRightXPos read it for widths.
		/// </summary>
		float scale;
		/// <summary>
		/// Grows by scaleInc up to playerZoom (0.9), then stops itself. For example, 0.89 becomes
		/// 0.90, which clamps to 0.9 and clears the flag.
		/// </summary>
		void ScaleUp()
		{
			scale += scaleInc;
			if (scale >= playerZoom)
			{
				scale = playerZoom;
				isScalingUp = false;
			}
            SetPlayersScale(scale);
		}

		/// <summary>
		/// Shrinks by scaleInc down to minScale (0.25). Going from 0.9 to 0.25 takes 65 steps.
		/// </summary>
		void ScaleDown()
		{
			scale -= scaleInc;
			if (scale <= minScale)
			{
				scale = minScale; 
				isScalingDown = false;
            }
			SetPlayersScale(scale);
		}

        /// <summary>
        /// The parameter shadows the field, so this.scale is set explicitly before the value is
        /// pushed to every in-use sprite.
        /// </summary>
        void SetPlayersScale(float scale)
        {
            this.scale = scale;
            for (int playerIndex = 0; playerIndex < GameConstants.MaxPlayers; playerIndex++)
            {
                if (IsPlayerInUse(playerIndex))
                {
                    players[playerIndex].Scale = scale;
                }
            }
        }

        /// <summary>
        /// Passes the value straight to each in-use sprite and leaves the shared scale field alone.
        /// </summary>
        public void ModifyScale(float scale)
        {
            for (int playerIndex = 0; playerIndex < GameConstants.MaxPlayers; playerIndex++)
            {
                if (IsPlayerInUse(playerIndex))
                {
                    players[playerIndex].ModifyScale(scale);
                }
            }
        }

		/// <summary>
		/// Puts each in-use sprite back to playerZoom. It does not touch the shared scale field,
		/// which Reset sets separately.
		/// </summary>
		public void ResetScale()
		{
            for (int playerIndex = 0; playerIndex < GameConstants.MaxPlayers; playerIndex++)
            {
                if (IsPlayerInUse(playerIndex))
                {
                    players[playerIndex].ResetScale(playerZoom);
                }
            }
		}

        public void ResetInvincibility()
        {
            for (int playerIndex = 0; playerIndex < GameConstants.MaxPlayers; playerIndex++)
            {
                if (IsPlayerInUse(playerIndex))
                {
                    players[playerIndex].IsInvincible = false;
                }
            }
        }

		/// <summary>
		/// Only slots that are in use, not exploding and not dead are moved.
		/// </summary>
		public void ResetPlayerPositions()
		{
            for (int playerIndex = 0; playerIndex < GameConstants.MaxPlayers; playerIndex++)
            {
                if (IsActivePlayer(playerIndex))
                {
                    SetPlayerPosition(playerIndex);
                }
            }
		}

        /// <summary>
        /// Splits the client width into equal gaps around the ships, using playerZoom rather than
        /// the current scale. For example, with a width of 1280 and MaxPlayers of 4, the ship width
        /// is 73.8, widthInc = (1280 − 295.2) / 4 = 246.2, and wox = 123.1. Slot n then sits at X +
        /// 123.1 + 320n, centred in its quarter. The Y position puts the ship's bottom (56 × 0.9 =
        /// 50.4 high) on the life line.
        /// </summary>
        public void SetPlayerPosition(int playerNum)
        {
            float widthInc = (clientRect.Width - Players.PlayerWidth * GameConstants.MaxPlayers * playerZoom) / GameConstants.MaxPlayers;
            float wox = widthInc / 2;
            float lifeLineY = PlayerLives.GetLifeLineY(theGame);
            float playerYPos = lifeLineY - PlayerHeight * playerZoom;

            players[playerNum].Position = new Vector2(clientRect.X + wox + ((PlayerWidth * playerZoom) + widthInc) * playerNum, playerYPos);
        }
        
        /// <summary>
        /// Checks slots in index order and returns the first in-use ship that collided, including
        /// exploding ones. It returns null when none hit.
        /// </summary>
        public PlayerSprite GetPlayerCollidedWithSprite(Sprite sprite)
        {
            for (int playerIndex = 0; playerIndex < GameConstants.MaxPlayers; playerIndex++)
            {
                if (IsPlayerInUse(playerIndex) && players[playerIndex].HasCollided(sprite))
                {
                    return players[playerIndex];
                }
            }
            return null;
        }

        public PlayerSprite GetPlayerForPlayerIndex(int intPlayerIndex)
        {
            return GetPlayerForPlayerIndex((PlayerIndex)intPlayerIndex);
        }

        /// <summary>
        /// Returns null for a pad that AddPlayer has not mapped since the last Init.
        /// </summary>
        public PlayerSprite GetPlayerForPlayerIndex(PlayerIndex playerIndex)
        {
            if (!mapPlayerIndexToPlayer.ContainsKey((int)playerIndex))
            {
                return null;
            }
            return mapPlayerIndexToPlayer[(int)playerIndex];
        }

		/// <summary>
		/// The pad must be non-null and mapped, otherwise the cast or the dictionary lookup throws.
		/// The bullet is centred on the ship's scaled width. With rockets it shifts 3 pixels
		/// further left and starts 10 pixels higher.
		/// </summary>
		public void FirePlayerBullet(PlayerIndex? playerIndex)
		{
            PlayerSprite player = mapPlayerIndexToPlayer[(int) playerIndex];
            Vector2 playerPos = player.Position;
            float x;
            float y;
            if (gameLevelManager.PowerupManager != null && gameLevelManager.PowerupManager.IsRocketsPowerup((int) playerIndex))
            {
                x = playerPos.X + (player.Width * scale / 2) - 4;
                y = (playerPos.Y - 10);
            }
            else
            {
                x = playerPos.X + (player.Width * scale / 2) - 1;
                y = playerPos.Y;
            }
            gameLevelManager.PlayerBullets.Add(new Vector2(x, y), 0.5f, (int) playerIndex);
		}
        
        List<PlayerSprite> players = new List<PlayerSprite>(GameConstants.MaxPlayers);
        List<Vector2> listPreviousPlayerPositions = new List<Vector2>(GameConstants.MaxPlayers);

        /// <summary>
        /// These arrays are indexed by pad 0 to MaxPlayers−1 and hold per-slot state: exploding,
        /// dead and accumulated level time.
        /// </summary>
        bool[] explodingPlayers = new bool[GameConstants.MaxPlayers];
        bool[] deadPlayers = new bool[GameConstants.MaxPlayers];
        float[] levelTime = new float[GameConstants.MaxPlayers];

        /// <summary>
        /// lastPositions is where Update returns a ship after its hit timer. currentPlayerHitTimes
        /// holds that timer's remaining time.
        /// </summary>
        Vector2[] lastPositions = new Vector2[GameConstants.MaxPlayers];
        float[] currentPlayerHitTimes = new float[GameConstants.MaxPlayers];

        private void ResetCurrentPlayerHitTimesPlayers()
        {
            for (int playerIndex = 0; playerIndex < GameConstants.MaxPlayers; playerIndex++)
            {
                currentPlayerHitTimes[playerIndex] = -1f;
            }
        }
        public void ResetExplodingPlayers()
        {
            for (int playerIndex = 0; playerIndex < GameConstants.MaxPlayers; playerIndex++)
            {
                explodingPlayers[playerIndex] = false;
            }
        }
        public void ResetLevelTimes()
        {
            for (int playerIndex = 0; playerIndex < GameConstants.MaxPlayers; playerIndex++)
            {
                levelTime[playerIndex] = 0;
            }
        }

        /// <summary>
        /// -1 is treated as "no player" and ignored, so a sprite with NumID -1 does not index the
        /// arrays.
        /// </summary>
        private void SetLastPosition(int playerIndex, Vector2 lastPos)
        {
            if (playerIndex == -1)
            {
                return;
            }
            lastPositions[playerIndex] = lastPos;
        }

        /// <summary>
        /// Restarts the hit countdown at playerHitTime whenever it is called, even when b is false.
        /// </summary>
        private void SetExplodingPlayer(int playerIndex, bool b)
        {
            if (playerIndex == -1)
            {
                return;
            }

            explodingPlayers[playerIndex] = b;
            currentPlayerHitTimes[playerIndex] = playerHitTime;
        }

        private void ResetDeadPlayers()
        {
            for (int playerIndex = 0; playerIndex < GameConstants.MaxPlayers; playerIndex++)
            {
                deadPlayers[playerIndex] = false;
            }
        }

        private void SetDeadPlayer(int playerIndex, bool b)
        {
            if (playerIndex == -1)
            {
                return;
            }
            deadPlayers[playerIndex] = b;
        }
        
        /// <summary>
        /// Counts mapped pads One to Four, which is the number of AddPlayer calls since Init for
        /// distinct pads.
        /// </summary>
        public int NumPlayers
        {
            get
            {
                int p = 0;
                if (mapPlayerIndexToPlayer.ContainsKey((int)PlayerIndex.One))
                {
                    p = p + 1;
                }
                if (mapPlayerIndexToPlayer.ContainsKey((int)PlayerIndex.Two))
                {
                    p = p + 1;
                }
                if (mapPlayerIndexToPlayer.ContainsKey((int)PlayerIndex.Three))
                {
                    p = p + 1;
                }
                if (mapPlayerIndexToPlayer.ContainsKey((int)PlayerIndex.Four))
                {
                    p = p + 1;
                }

                return p;
            }
        }

        /// <summary>
        /// Returns the playerNum-th added pad in pad order, not join order. For example, with pads
        /// Two and Four added, 0 gives 1, 1 gives 3, and 2 gives -1.
        /// </summary>
        public int GetPlayerIndexForPlayerNum(int playerNum)
        {
            int playerIndex = -1;
            int num = 0;
            for (int i = 0; i < GameConstants.MaxPlayers; i++)
            {
                if (mapPlayerIndexToPlayer.ContainsKey(i))
                {
                    if (num == playerNum)
                    {
                        playerIndex = i;
                        break;
                    }
                    num = num + 1;
                }
            }
            return playerIndex;
        }

        /// <summary>
        /// This is the seconds accumulated in Update since the last Init or Reset. It keeps running
        /// while the ship explodes and stops once the slot is dead.
        /// </summary>
        public float GetLevelTime(int playerIndex)
        {
            return levelTime[playerIndex];
        }

        /// <summary>
        /// Stricter than IsSomeActivePlayers and GetNumActivePlayers, because an exploding ship is
        /// not counted as active here.
        /// </summary>
        public bool IsActivePlayer(int playerIndex)
        {
            return (IsPlayerInUse(playerIndex) && !(explodingPlayers[playerIndex]) && !(deadPlayers[playerIndex]));
        }

        public bool IsPlayerDead(int playerIndex)
        {
            return deadPlayers[playerIndex];
        }

        /// <summary>
        /// Counts exploding ships as active; only dead or unused slots are left out.
        /// </summary>
        public bool IsSomeActivePlayers()
        {
            for (int playerIndex = 0; playerIndex < GameConstants.MaxPlayers; playerIndex++)
            {
                if (IsPlayerInUse(playerIndex) && !deadPlayers[playerIndex])
                {
                    return true;
                }
            }
            return false;
        }

		public int GetNumActivePlayers()
		{
            int num = 0;
            for (int playerIndex = 0; playerIndex < GameConstants.MaxPlayers; playerIndex++)
            {
				if (IsPlayerInUse(playerIndex) && !deadPlayers[playerIndex])
				{
                    num++;
				}
			}
			return num;
		}

        public int GetNumPlayersInUse()
        {
            int num = 0;
            for (int playerIndex = 0; playerIndex < GameConstants.MaxPlayers; playerIndex++)
            {
                if (IsPlayerInUse(playerIndex))
                {
                    num++;
                }
            }
            return num;
        }

        /// <summary>
        /// Throws for an index outside 0 to MaxPlayers−1. Every loop here stays inside that range.
        /// </summary>
        public bool IsPlayerInUse(int playerIndex)
        {
            return playersInUse[playerIndex];
        }

        #region Members

        Texture2D player1Texture;
        Texture2D player2Texture;
        Texture2D player3Texture;
        Texture2D player4Texture;
        
        /// <summary>
        /// The trail texture is loaded from the same sheet as the ships and passed to
        /// Trails.AddPlayerTrail with fixed source coordinates.
        /// </summary>
        Texture2D trailTextureLightBlue;

        Vector2 playerSpeedVector;

        #endregion

    }
}
