/*
 * Power-up that shows two scaled copies of one player's ship on the left and right edges of the
 * play area. It slides them vertically in opposite directions, bounces them between the invaders'
 * top offset and the life line, and fires a rocket from each through SideBullets. Init sets the
 * manager's current power-up type and places both sprites, Update moves and bounces them before
 * the base timer update, and CleanUp tells GameLevelManager the side guns have ended.
 * manager.SideGunsPlayerIndex picks which player's pair is used; at -1, Init, Update, Draw and
 * Fire skip the guns. LoadContent must run before Init, since Init reads the sprites it creates.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace IxsaNia
{
    class PowerupSideGuns : PowerUpDown
    {
        Rectangle rect;
        /// <summary>
        /// Every side sprite is drawn at three quarters size; the positions below multiply frame
        /// sizes by this to get on-screen extents.
        /// </summary>
        float playerScale = 0.75f;

        Texture2D[] playerTextures = new Texture2D[GameConstants.MaxPlayers];

        AutomatedSprite[] playerSpritesLeft = new AutomatedSprite[GameConstants.MaxPlayers];
        AutomatedSprite[] playerSpritesRight = new AutomatedSprite[GameConstants.MaxPlayers];

        float speed = 400;

        /// <summary>
        /// Width and height, and columns and rows, are taken crosswise from Players, so each frame
        /// is the player frame with its axes exchanged.
        /// </summary>
        int playerWidth = Players.PlayerHeight;
        int playerHeight = Players.PlayerWidth;
        int playerColumns = Players.PlayerRows; // OK the dimensions are different here
        int playerRows = Players.PlayerColumns;


        public PowerupSideGuns(PowerUpDownManager manager, Color colour)
            : base(manager, colour)
        {
            
        }

        public override void Init(PowerUpDownManager manager, Color colour)
        {
            base.Init(manager, colour);

            // With no owning player, only what the base Init set up remains, and
            // CurrentPowerupType is not changed.
            if (manager.SideGunsPlayerIndex == -1)
                return;

            manager.CurrentPowerupType = PowerUpDownManager.PowerupTypes.SideGuns;

            // The bounce area spans the full client width and runs from invadersTopScreenOffset
            // down to the life line; an offset of 60 and a LifeLineY of 560 give a height of 500.
            rect = new Rectangle(manager.ClientRect.X, 
                                 GameLevelManager.invadersTopScreenOffset - 0, 
                                 manager.ClientRect.Width, 
                                 manager.GameLevelManager.PlayerLives.LifeLineY - GameLevelManager.invadersTopScreenOffset - 0);

            AutomatedSprite playerLeft = playerSpritesLeft[manager.SideGunsPlayerIndex];
            // The left gun starts one pixel below the top moving down and the right gun one pixel
            // above the bottom moving up, so the two travel against each other from just off the
            // edges.
            playerLeft.Position = new Vector2(rect.Left, rect.Top + 1);
            playerLeft.SetDirection(new Vector2(0, speed));

            AutomatedSprite playerRight = playerSpritesRight[manager.SideGunsPlayerIndex];
            // Subtracting the scaled width makes the scaled sprite's right side meet rect.Right.
            playerRight.Position = new Vector2(rect.Right - playerWidth*playerScale, rect.Bottom - playerHeight*playerScale - 1);
            playerRight.SetDirection(new Vector2(0, -speed));
        }

        public override void CleanUp()
        {
            base.CleanUp();
            manager.GameLevelManager.EndPowerupSideGuns();
        }

        protected override float Duration
        {
            get { return PowerupConstants.sideGunsDuration; }
        }

        public override string PowerupString
        {
            get { return "SIDE-GUNS!"; }
        }

        public override void LoadContent()
        {
            base.LoadContent();

            playerTextures[0] = manager.Game.Content.Load<Texture2D>("images\\playerRotated1");
            playerTextures[1] = manager.Game.Content.Load<Texture2D>("images\\playerRotated2");
            playerTextures[2] = manager.Game.Content.Load<Texture2D>("images\\playerRotated3");
            playerTextures[3] = manager.Game.Content.Load<Texture2D>("images\\playerRotated4");

            for (int i = 0; i < GameConstants.MaxPlayers; i++)
            {
                // Sprites are parked far off screen with zero speed until Init moves them.
                playerSpritesLeft[i] = new AutomatedSprite(playerTextures[i],
                                   new Vector2(-10000, -1000),
                                   new Point(playerWidth, playerHeight),
                                   0,
                                   new Point(0, 0), new Point(playerColumns, playerRows), 
                                   Vector2.Zero, 32, null, 0);
                playerSpritesLeft[i].Scale = playerScale;

                playerSpritesRight[i] = new AutomatedSprite(playerTextures[i],
                                   new Vector2(-10000, -1000),
                                    new Point(playerWidth, playerHeight),
                                    0,
                                    new Point(0, 0), new Point(playerColumns, playerRows), 
                                    Vector2.Zero, 32, null, 0);
                playerSpritesRight[i].Scale = playerScale;
                // Only the right copy is mirrored, so the two ships face opposite ways.
                playerSpritesRight[i].SpriteEffects = SpriteEffects.FlipHorizontally;
            }
        }

        public override void Update(GameTime gameTime)
        {
            // With no owning player Init placed no guns, so only the timer runs.
            if (manager.SideGunsPlayerIndex == -1)
            {
                base.Update(gameTime);
                return;
            }

            AutomatedSprite playerLeft = playerSpritesLeft[manager.SideGunsPlayerIndex];
            // Movement uses the client rectangle, but the bounce test uses rect, the narrower area
            // set in Init.
            playerLeft.Update(gameTime, manager.ClientRect);
            if (playerLeft.HasReachedBounds(rect))
            {
                // The sprite is stepped one pixel back toward the inside before reversing, so the
                // next frame does not find it at the bound again and flip it back; at or above the
                // top it moves down, otherwise up.
                if (playerLeft.Position.Y <= rect.Top)
                    playerLeft.Position = new Vector2(playerLeft.Position.X, playerLeft.Position.Y + 1);
                else
                    playerLeft.Position = new Vector2(playerLeft.Position.X, playerLeft.Position.Y - 1);

                // Negating direction.Y turns, for example, (0, 400) into (0, -400).
                playerLeft.SetDirection(new Vector2(0, -1f * playerLeft.direction.Y));
            }

            AutomatedSprite playerRight = playerSpritesRight[manager.SideGunsPlayerIndex];
            playerRight.Update(gameTime, manager.ClientRect);
            if (playerRight.HasReachedBounds(rect))
            {
                if (playerRight.Position.Y <= rect.Top)
                    playerRight.Position = new Vector2(playerRight.Position.X, playerRight.Position.Y + 1);
                else
                    playerRight.Position = new Vector2(playerRight.Position.X, playerRight.Position.Y - 1);

                playerRight.SetDirection(new Vector2(0, -1f * playerRight.direction.Y));
            }

            // The base update runs last, after both guns have moved.
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (manager.SideGunsPlayerIndex != -1)
            {
                playerSpritesLeft[manager.SideGunsPlayerIndex].Draw(gameTime, spriteBatch);
                playerSpritesRight[manager.SideGunsPlayerIndex].Draw(gameTime, spriteBatch);
            }
            // Base drawing runs whether or not any guns were drawn.
            base.Draw(gameTime, spriteBatch);
        }

        public void Fire()
        {
            // fire from both side guns

            if (manager.SideGunsPlayerIndex == -1)
                return;

            AutomatedSprite player;

            player = playerSpritesLeft[manager.SideGunsPlayerIndex];
            // The left rocket starts at the gun's scaled right edge and half its scaled height; if
            // PlayerHeight were 40, playerWidth * 0.75 puts it 30 pixels right of the gun's X.
            Vector2 bulletPosLeft = new Vector2(player.Position.X + playerWidth * playerScale,
                                                player.Position.Y + playerHeight * playerScale / 2.0f);
            manager.GameLevelManager.SideBullets.AddLeft(bulletPosLeft, 1.0f, manager.SideGunsPlayerIndex);

            player = playerSpritesRight[manager.SideGunsPlayerIndex];
            // The right rocket starts 16 pixels left of the right gun, the same as the rocket
            // width in SideBullets.
            Vector2 bulletPosRight = new Vector2(player.Position.X - 16,
                                                 player.Position.Y + playerHeight * playerScale / 2.0f);

            // SideBullets may refuse either rocket because of the fire timer or two live rockets
            // for this player; the bool results are not checked here.
            manager.GameLevelManager.SideBullets.AddRight(bulletPosRight, 1.0f, manager.SideGunsPlayerIndex);
        }
    }
}
