/*
 * Runs at most one timed bonus or penalty at a time. The manager builds one reusable instance of
 * every effect in LoadContent. AddPowerup and AddPowerdown first remove whatever is active, then
 * re-initialise one of those instances and make it current. Each frame, Update counts the current
 * effect down and removes it once its time is up, and Draw shows its timer bars and label.
 * PowerUpDown holds the shared countdown and bar logic, which two bonus subclasses extend. Stats
 * counts each player's shots, hits, splits, bonuses, penalties and UFOs for the level and the
 * game, and formats them into one shared buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Progress;

namespace IxsaNia
{
    /// <summary>
    /// Ties effects to the rest of the game: it reads options and level type from Game1, checks
    /// game state through GameLevelManager, plays sounds, and changes the invader grid when an
    /// effect starts.
    /// </summary>
    public class PowerUpDownManager
    {
        /// <summary>
        /// None means no bonus is active; LoadContent, RemoveExistingPowerup and the base CleanUp
        /// all restore it.
        /// </summary>
        public enum PowerupTypes
        {
            None,
            Rockets,
            GreasedLightning,
            MultiBullets,
            BouncingBullets,
            RebuildBases,
            AlienSlowdown,
            Rewind,
            SideGuns
        };

        /// <summary>
        /// AddPowerdown's random id n chooses the entry at enum value n + 1, skipping None; for
        /// example, id 4 gives ReignOfFire.
        /// </summary>
        public enum PowerdownTypes
        {
            None,
            DiveBombers,
            TeenyWeeny,
            AlienSprint,
            DieHard,
            ReignOfFire,
            Exposed
        };

        /// <summary>
        /// Both start at -1, meaning no player. AddBouncingBulletsPowerup and AddSideGunsPowerup
        /// set them to the collecting player.
        /// </summary>
        public int BounceBulletPlayerIndex { get { return bounceBulletPlayerIndex; } }
        public int SideGunsPlayerIndex { get { return sideGunsPlayerIndex; } }

        /// <summary>
        /// PowerUpDown.Draw reads this or PowerdownString to label its timer, so the text always
        /// follows the manager's current effect.
        /// </summary>
        public string PowerupString
        {
            get
            {
                if (currentPowerup != null)
                    return currentPowerup.PowerupString;

                return "???";
            }
        }

        public string PowerdownString
        {
            get
            {
                if (currentPowerdown != null)
                    return currentPowerdown.PowerupString;

                return "???";
            }
        }

        /// <summary>
        /// Every penalty's bars are recoloured with this when Init runs, replacing the blue they
        /// were built with in LoadContent.
        /// </summary>
        private Color colPowerdown = Color.White;
        /// <summary>
        /// Holds the ids of recently picked penalties so that AddPowerdown can avoid repeating
        /// them. Its size is capped at MaxPowerdownCheck by EnqueueLastUsedPowerdown.
        /// </summary>
        private Queue<int> lastUsedPowerdownsQueue = new Queue<int>(PowerdownQueueSize);
        /// <summary>
        /// Also bounds the retry loop in AddPowerdown: up to three draws are tried before a
        /// repeated penalty is accepted.
        /// </summary>
        const int MaxPowerdownCheck = 3;
        /// <summary>
        /// Only the queue's starting capacity; EnqueueLastUsedPowerdown enforces the length cap
        /// through MaxPowerdownCheck.
        /// </summary>
        const int PowerdownQueueSize = 3;
        #region Fields

        /// <summary>
        /// Index of the player who collected each bonus, or -1 when none. The Is...Powerup checks
        /// compare against these unless powerups are shared. They are public so PowerupMultiBullets
        /// and PowerupGreaseLightning can reset theirs in CleanUp.
        /// </summary>
        public int rocketsPlayerIndex = -1;
        public int multiBulletsPlayerIndex = -1;
        public int greasedLightningPlayerIndex = -1;
        private int bounceBulletPlayerIndex = -1;
        private int sideGunsPlayerIndex = -1;

        /// <summary>
        /// Chooses the penalty id in AddPowerdown.
        /// </summary>
        private Random rnd = new Random();

        /// <summary>
        /// Set by the constructor; PowerUpDown.LoadContent places both timer bars against its
        /// edges.
        /// </summary>
        private Rectangle clientRect;

        private Game1 theGame;
        private GameLevelManager gameLevelManager;

        // Powerup/ power down
        private PowerUpDown currentPowerup;
        /// <summary>
        /// One instance per effect, created in LoadContent and re-initialised each time it is
        /// picked, so the Add methods allocate no effects during play.
        /// </summary>
        private PowerupRockets powerupRockets;
        private PowerupMultiBullets powerupMultiBullets;
        private PowerupGreaseLightning powerupGreasedLightning;
        private PowerupBouncingBullets powerupBouncingBullets;
        private PowerupRebuildBases powerupRebuildBases;
        private PowerupAlienSlowDown powerupAlienSlowDown;
        private PowerupRewind powerupRewind;
        private PowerupSideGuns powerupSideGuns;

        /// <summary>
        /// Set by the current bonus's Init and reset to None by RemoveExistingPowerup or the base
        /// CleanUp.
        /// </summary>
        private PowerupTypes currentPowerupType;

        private PowerUpDown currentPowerdown;
        private PowerDownDiveBombers powerDownDiveBombers;
        private PowerDownExposed powerDownExposed;
        private PowerDownTeenyWeeny powerDownTeenyWeeny;
        private PowerDownAlienSprint powerDownAlienSprint;
        private PowerDownReignOfFire powerDownReignOfFire;
        private PowerDownDieHard powerDownDieHard;

        /// <summary>
        /// Set by the current penalty's Init and reset to None by RemoveExistingPowerdown or the
        /// base CleanUp.
        /// </summary>
        private PowerdownTypes currentPowerdownType;

        public Rectangle ClientRect
        {
            get { return this.clientRect; }
        }

        public Game1 Game
        {
            get { return this.theGame; }
        }

        public GameLevelManager GameLevelManager
        {
            get { return this.gameLevelManager; }
        }

        public PowerUpDown CurrentPowerup
        {
            get { return this.currentPowerup; }
        }

        public PowerupTypes CurrentPowerupType
        {
            get { return this.currentPowerupType; }
            set { this.currentPowerupType = value; }
        }

        public PowerdownTypes CurrentPowerdownType
        {
            get { return this.currentPowerdownType; }
            set { this.currentPowerdownType = value; }
        }
        #endregion

        #region Initialization

        /// <summary>
        /// Constructs a new PowerUpDownManager object.
        /// </summary>
        public PowerUpDownManager(Rectangle clientRect, Game1 theGame, GameLevelManager gameLevelManager)
        {
            // LoadContent must run before any Add call, because the Add methods call Init on
            // instances that LoadContent creates.
            this.clientRect = clientRect;
            this.theGame = theGame;
            this.gameLevelManager = gameLevelManager;
        }

        /// <summary>
        /// With shared powerups every player counts once rockets are active; otherwise only the
        /// collector does. For example, if player 1 picked them up, IsRocketsPowerup(0) is true
        /// only when sharing is on.
        /// </summary>
        public bool IsRocketsPowerup(int playerIndex)
        {
            if (theGame.Options.IsSharePowerups)
            {
                return currentPowerupType == PowerupTypes.Rockets;
            }
            return currentPowerupType == PowerupTypes.Rockets && playerIndex == rocketsPlayerIndex;
        }

        /// <summary>
        /// Same rule as IsRocketsPowerup, checked against the multi-bullets collector.
        /// </summary>
        public bool IsMultiBulletsPowerup(int playerIndex)
        {
            if (theGame.Options.IsSharePowerups)
            {
                return currentPowerupType == PowerupTypes.MultiBullets;
            }
            return currentPowerupType == PowerupTypes.MultiBullets && playerIndex == multiBulletsPlayerIndex;
        }

        /// <summary>
        /// Same rule as IsRocketsPowerup, checked against the greased-lightning collector.
        /// </summary>
        public bool IsGreasedLightningPowerup(int playerIndex)
        {
            if (theGame.Options.IsSharePowerups)
            {
                return currentPowerupType == PowerupTypes.GreasedLightning;
            }
            
            return currentPowerupType == PowerupTypes.GreasedLightning && playerIndex == greasedLightningPlayerIndex;
        }


        /// <summary>
        /// Load your graphics content.
        /// </summary>
        public virtual void LoadContent()
        {
            // Powerups
            powerupRockets = new PowerupRockets(this, Color.Blue);
            // Each constructor has already attached the manager through Init, which the effect's
            // LoadContent needs to reach the client rect, level manager and content.
            powerupRockets.LoadContent();

            powerupMultiBullets = new PowerupMultiBullets(this, Color.Blue);
            powerupMultiBullets.LoadContent();

            powerupGreasedLightning = new PowerupGreaseLightning(this, Color.Blue);
            powerupGreasedLightning.LoadContent();

            powerupBouncingBullets = new PowerupBouncingBullets(this, Color.Blue);
            powerupBouncingBullets.LoadContent();

            powerupRebuildBases = new PowerupRebuildBases(this, Color.Blue);
            powerupRebuildBases.LoadContent();

            powerupAlienSlowDown = new PowerupAlienSlowDown(this, Color.Blue);
            powerupAlienSlowDown.LoadContent();

            powerupRewind = new PowerupRewind(this, Color.Blue);
            powerupRewind.LoadContent();

            powerupSideGuns = new PowerupSideGuns(this, Color.Blue);
            powerupSideGuns.LoadContent();

            // Building the bonuses above runs their Init, and subclasses such as
            // PowerupMultiBullets set CurrentPowerupType there, so it is reset to None once all
            // are built.
            currentPowerupType = PowerupTypes.None;


            // Powerdowns
            powerDownDiveBombers = new PowerDownDiveBombers(this, Color.Blue);
            // Makes the base CleanUp play the penalty-expired sound and makes Draw show
            // PowerdownString instead of PowerupString.
            powerDownDiveBombers.IsPowerDown = true;
            powerDownDiveBombers.LoadContent();

            powerDownExposed = new PowerDownExposed(this, Color.Blue);
            powerDownExposed.IsPowerDown = true;
            powerDownExposed.LoadContent();

            powerDownTeenyWeeny = new PowerDownTeenyWeeny(this, Color.Blue);
            powerDownTeenyWeeny.IsPowerDown = true;
            powerDownTeenyWeeny.LoadContent();

            powerDownAlienSprint = new PowerDownAlienSprint(this, Color.Blue);
            powerDownAlienSprint.IsPowerDown = true;
            powerDownAlienSprint.LoadContent();

            powerDownReignOfFire = new PowerDownReignOfFire(this, Color.Blue);
            powerDownReignOfFire.IsPowerDown = true;
            powerDownReignOfFire.LoadContent();

            powerDownDieHard = new PowerDownDieHard(this, Color.Blue);
            powerDownDieHard.IsPowerDown = true;
            powerDownDieHard.LoadContent();

            // Building each penalty ran its Init, which can set the type (Reign of Fire does), so
            // it is cleared after the last one.
            currentPowerdownType = PowerdownTypes.None;
        }


        /// <summary>
        /// Logic...
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
            // Update the current power up
            if (currentPowerup != null)
            {
                // An effect is removed on the first Update after its time reaches zero, and the
                // method returns without doing anything more this frame.
                if (currentPowerup.IsFinished)
                {
                    RemoveExistingPowerup();
                    return;
                }

                // Subtracts this frame's time and refreshes the bars; see PowerUpDown.Update.
                currentPowerup.Update(gameTime);
            }

            // Update the current power down
            if (currentPowerdown != null)
            {
                if (currentPowerdown.IsFinished)
                {
                    RemoveExistingPowerdown();
                    return;
                }

                currentPowerdown.Update(gameTime);
            }
        }


        /// <summary>
        /// Draw...
        /// </summary>
        public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // At most one of these is non-null, because both Add methods remove both effects
            // before setting one.
            if (currentPowerup != null)
            {
                currentPowerup.Draw(gameTime, spriteBatch);
            }

            if (currentPowerdown != null)
            {
                currentPowerdown.Draw(gameTime, spriteBatch);
            }
        }

        #endregion

        #region PowerUps
        /// <summary>
        /// Does nothing when no bonus is active, so the Add methods call it unconditionally.
        /// </summary>
        protected void RemoveExistingPowerup()
        {
            if (currentPowerup != null)
            {
                // Only the bouncing-bullets index is cleared here; PowerupMultiBullets and
                // PowerupGreaseLightning clear their own indexes in CleanUp.
                bounceBulletPlayerIndex = -1;
                // CleanUp plays the bonus-expired sound.
                currentPowerup.CleanUp();
                currentPowerup = null;
                currentPowerupType = PowerupTypes.None;
            }
        }

        /// <summary>
        /// Mirrors RemoveExistingPowerup for the penalty slot and does nothing when no penalty is
        /// active.
        /// </summary>
        protected void RemoveExistingPowerdown()
        {
            if (currentPowerdown != null)
            {
                currentPowerdown.CleanUp();
                currentPowerdown = null;
                currentPowerdownType = PowerdownTypes.None;

                theGame.SoundManager.PlayPowerdownExpiredSound();
            }
        }

        /// <summary>
        /// Keeps the queue as a window over the last three ids. With {0, 2, 5} and n = 1, 0 is
        /// dropped, giving {2, 5, 1}.
        /// </summary>
        private void EnqueueLastUsedPowerdown(int n)
        {
            if (lastUsedPowerdownsQueue.Count >= MaxPowerdownCheck)
            {
                lastUsedPowerdownsQueue.Dequeue();
            }

            lastUsedPowerdownsQueue.Enqueue(n);
        }

        /// <summary>
        /// Ignored outside the InGame state. Otherwise it counts the penalty in Stats, but only on
        /// normal levels or skill-shot games. It then clears any active effect, draws an id that
        /// avoids recent penalties, and starts that penalty.
        /// </summary>
        public void AddPowerdown(int playerIndex)
        {
            if (gameLevelManager.CurrentGameState != GameLevelManager.GameState.InGame)
                return;

            // Record stats
            if (theGame.GameplayStateManager.CurrentLevelType == GameplayStateManager.EnumLevelType.LevelNormal || theGame.GameplayStateManager.CurrentGameType == GameplayStateManager.EnumGameType.SkillShot)
                theGame.Stats.IncPowerdowns(playerIndex);

            // Remove existing powerups
            RemoveExistingPowerup();
            // Both slots are cleared, so a penalty also ends any running bonus.
            RemoveExistingPowerdown();

            int powerDownId = 0;
            // Ids 0 to 5 cover all six penalties. Bonus-invader levels draw only 0 to 3, so Reign
            // of Fire (4) and Exposed (5) never occur there.
            int maxRandom = 6;
            if(theGame.GameplayStateManager.CurrentLevelType == GameplayStateManager.EnumLevelType.LevelBonusInvaders)
            {
                maxRandom = 4;
            }

            // Keeps the first draw not found in the recent queue; if all three draws are recent,
            // the last one is kept. For example, recent {0, 1, 3} on a bonus level leaves only 2
            // fresh, and each draw finds it with a 1 in 4 chance.
            for (int i = 0; i < MaxPowerdownCheck; i++)
            {
                powerDownId = rnd.Next(maxRandom);

                if (lastUsedPowerdownsQueue.Contains(powerDownId) == false)
                    break;
            }

            // Add powerdown
            EnqueueLastUsedPowerdown(powerDownId);

            switch (powerDownId)
            {
                // Dive Bombers
                case 0:
                    {
                        AddDiveBombersPowerDown();
                        break;
                    }
                
                // Teeny weeny
                case 1:
                    {
                        AddTeenyWeenyPowerDown();
                        break;
                    }
                
                // Alien sprint
                case 2:
                    {
                        AddAlienSprintPowerDown();
                        break;
                    }
                
                // Die hard
                case 3:
                {
                        AddDieHardPowerDown();
                        break;
                    }
                    
                // Reign of fire
                case 4:
                    {
                        AddReignOfFirePowerDown();
                        break;
                    }
                
                // Exposed
                case 5:
                    {
                        AddExposedPowerDown();
                        break;
                    }
            }
        }

        /// <summary>
        /// Raises every invader's hits-to-destroy to 2 through the grid, after the penalty is made
        /// current.
        /// </summary>
        private void AddDieHardPowerDown()
        {
            theGame.SoundManager.PlayPowerdownDieHardSound();

            powerDownDieHard.Init(this, colPowerdown);
            currentPowerdown = powerDownDieHard;

            gameLevelManager.InvadersGrid.SetInvadersNumHitsToDestroy(2);
        }
        
        /// <summary>
        /// Touches no level object directly; its Init sets CurrentPowerdownType to ReignOfFire.
        /// </summary>
        private void AddReignOfFirePowerDown()
        {
            theGame.SoundManager.PlayPowerdownReignOfFireSound();

            powerDownReignOfFire.Init(this, colPowerdown);
            currentPowerdown = powerDownReignOfFire;
        }

        /// <summary>
        /// Speeds up the music track that matches the level type, because bonus-invader levels use
        /// their own track.
        /// </summary>
        private void AddAlienSprintPowerDown()
        {
            if(theGame.GameplayStateManager.CurrentLevelType == GameplayStateManager.EnumLevelType.LevelBonusInvaders)
            {
                theGame.SoundManager.SetInvaderBonusMusicSpeedFast();
            }
            else
            {
                theGame.SoundManager.SetGameplayMusicSpeedFast();
            }
            theGame.SoundManager.PlayPowerdownAlienSprintSound();

            powerDownAlienSprint.Init(this, colPowerdown);
            currentPowerdown = powerDownAlienSprint;

            // Has the grid recompute invader speed only after the penalty is initialised and
            // current.
            gameLevelManager.InvadersGrid.UpdateInvadersSpeed();
        }

        private void AddTeenyWeenyPowerDown()
        {
            theGame.SoundManager.PlayPowerdownTeenyWeenySound();

            powerDownTeenyWeeny.Init(this, colPowerdown);
            currentPowerdown = powerDownTeenyWeeny;

            // Clears IsScalingUp so the grid is never flagged to scale both ways at once.
            gameLevelManager.InvadersGrid.IsScalingDown = true;
            gameLevelManager.InvadersGrid.IsScalingUp = false;
        }

        private void AddExposedPowerDown()
        {
            theGame.SoundManager.PlayPowerdownExposedSound();

            powerDownExposed.Init(this, colPowerdown);
            currentPowerdown = powerDownExposed;
        }

        private void AddDiveBombersPowerDown()
        {
            theGame.SoundManager.PlayPowerdownDiveBombersSound();

            powerDownDiveBombers.Init(this, colPowerdown);
            currentPowerdown = powerDownDiveBombers;
            // Starts the level's dive bombers once the penalty is current.
            gameLevelManager.DiveBombers.Start();
        }


        /// <summary>
        /// Ends whichever effect is active, through the same removal path that Update uses.
        /// </summary>
        public void RemovePowerupDowns()
        {
            RemoveExistingPowerup();
            RemoveExistingPowerdown();
        }

        /// <summary>
        /// The pickup id string chooses the bonus, and any id not listed falls through to multi
        /// bullets. Only player-bound bonuses keep playerIndex; the rest ignore it. Unlike
        /// AddPowerdown, nothing is recorded in Stats here.
        /// </summary>
        public void AddPowerup(string id, Color colour, int playerIndex)
        {
            if (gameLevelManager.CurrentGameState != GameLevelManager.GameState.InGame)
                return;

            // Remove existing powerups
            RemoveExistingPowerup();
            RemoveExistingPowerdown();

            if (id == "powerupballYellow")
            {
                AddSideGunsPowerup(colour, playerIndex);
            }
            else if (id == "powerupballRed")
            {
                AddRewindPowerup(colour);
            }
            else if (id == "powerupballPurple")
            {
                AddAlienSlowDownPowerup(colour);
            }
            else if (id == "powerupballPink")
            {
                AddRebuildBasesPowerup(colour);
            }
            else if (id == "powerupballOrange")
            {
                AddBouncingBulletsPowerup(colour, playerIndex);
            }
            else if (id == "powerupballLightBlue")
            {
                AddGreasedLightningPowerup(colour, playerIndex);
            }
            else if (id == "powerupballGreen")
            {
                AddRocketsPowerup(colour, playerIndex);
            }
            else
            {
                AddMultiBulletsPowerup(colour, playerIndex);
            }
        }

        /// <summary>
        /// Add rockets powerup
        /// </summary>
        private void AddRocketsPowerup(Color colour, int playerIndex)
        {
            theGame.SoundManager.PlayPowerupRocketsSound();
            
            // Recorded so IsRocketsPowerup can limit the bonus to this player when powerups are
            // not shared.
            rocketsPlayerIndex = playerIndex;
            powerupRockets.Init(this, colour);
            currentPowerup = powerupRockets;
        }

        /// <summary>
        /// Add multi bullets powerup
        /// </summary>
        private void AddMultiBulletsPowerup(Color colour, int playerIndex)
        {
            theGame.SoundManager.PlayPowerupMultiBulletsSound();
            
            // Read by IsMultiBulletsPowerup; PowerupMultiBullets.CleanUp resets it to -1.
            multiBulletsPlayerIndex = playerIndex;
            powerupMultiBullets.Init(this, colour);
            currentPowerup = powerupMultiBullets;
        }

        /// <summary>
        /// Add grease lightning powerup
        /// </summary>
        private void AddGreasedLightningPowerup(Color colour, int playerIndex)
        {
            theGame.SoundManager.PlayPowerupGreasedLightningSound();
            
            // Read by IsGreasedLightningPowerup; PowerupGreaseLightning.CleanUp resets it to -1.
            greasedLightningPlayerIndex = playerIndex;
            powerupGreasedLightning.Init(this, colour);
            currentPowerup = powerupGreasedLightning;
        }

        /// <summary>
        /// Add bouncing bullets powerup
        /// </summary>
        private void AddBouncingBulletsPowerup(Color colour, int playerIndex)
        {
            // Stored before the sound and Init; RemoveExistingPowerup resets it to -1.
            bounceBulletPlayerIndex = playerIndex;

            theGame.SoundManager.PlayPowerupBouncingBulletsSound();
            
            powerupBouncingBullets.Init(this, colour);
            currentPowerup = powerupBouncingBullets;
        }

        /// <summary>
        /// Add rebuild bases powerup
        /// </summary>
        private void AddRebuildBasesPowerup(Color colour)
        {
            theGame.SoundManager.PlayRebuildBasesSound();
            
            powerupRebuildBases.Init(this, colour);
            currentPowerup = powerupRebuildBases;
        }

        /// <summary>
        /// Add alien slow-down powerup
        /// </summary>
        private void AddAlienSlowDownPowerup(Color colour)
        {
            theGame.SoundManager.PlayAlienSlowDownSound();
            
            powerupAlienSlowDown.Init(this, colour);
            currentPowerup = powerupAlienSlowDown;
            
            // Invader movement speed is recomputed only after the bonus is current.
            gameLevelManager.InvadersGrid.UpdateInvadersSpeed();

            // The invader bullet list can be null, so bullet speed is refreshed only when it
            // exists.
            if(gameLevelManager.InvaderBullets != null)
                gameLevelManager.InvaderBullets.UpdateBulletsSpeed();
        }

        /// <summary>
        /// Add rewind powerup
        /// </summary>
        private void AddRewindPowerup(Color colour)
        {
            theGame.SoundManager.PlayRewindSound();
            
            powerupRewind.Init(this, colour);
            currentPowerup = powerupRewind;
            
            // Starts the grid's rewind; EndRewindPowerup can end the bonus early.
            gameLevelManager.InvadersGrid.BeginRewind();
        }

        /// <summary>
        /// Ends rewind early by zeroing its timer, and does nothing unless Rewind is the current
        /// bonus type. The manager's next Update then removes it.
        /// </summary>
        public void EndRewindPowerup()
        {
            if (currentPowerupType != PowerupTypes.Rewind)
                return;

            powerupRewind.ForceFinish();
        }
        
        /// <summary>
        /// Add side gun powerup
        /// </summary>
        private void AddSideGunsPowerup(Color colour, int playerIndex)
        {
            theGame.SoundManager.PlaySideGunsSound();

            sideGunsPlayerIndex = playerIndex;
            powerupSideGuns.Init(this, colour);
            currentPowerup = powerupSideGuns;

            // Starts side guns on the level once the bonus is current.
            gameLevelManager.BeginPowerupSideGuns();
        }
        
        #endregion
    }

    /// <summary>
    /// Base for every timed effect. Init restarts the countdown from Duration, Update subtracts
    /// frame time until IsFinished, and CleanUp zeroes the countdown. Subclasses supply Duration
    /// and the label, and the shown ones set the manager's type in Init.
    /// </summary>
    public abstract class PowerUpDown
    {
        #region Fields

        /// <summary>
        /// Seconds left, which can go slightly negative on the last frame. For example, 0.01 left
        /// minus a 0.016 s frame gives -0.006, and IsFinished is then true.
        /// </summary>
        private float timeRemaining;
        protected PowerUpDownManager manager;
        private ProgressBar progressBar;
        private ProgressBar progressBar2;
        /// <summary>
        /// Static, so every effect shares one font; each LoadContent loads it again and reapplies
        /// the spacing.
        /// </summary>
        private static SpriteFont font;
        private bool isPowerDown;

        /// <summary>
        /// Size and offset of the bar beside the label, in pixels. They are read only in
        /// LoadContent, so changes must come before it.
        /// </summary>
        protected int yOffsetProgressBar = 4;
        protected int widthProgressBar = 250;
        protected int heightProgressBar = 24;
        private Color progressColour = Color.Blue;

        public abstract string PowerupString { get; }

        protected abstract float Duration { get; }

        public bool IsPowerDown
        {
            get { return this.isPowerDown; }
            set { this.isPowerDown = value; }
        }

        public bool IsFinished
        {
            get { return timeRemaining <= 0.0f; }
        }

        /// <summary>
        /// Virtual so a subclass can change the main bar's colour; progressBar2 always derives from
        /// progressColour instead.
        /// </summary>
        protected virtual Color ProgressColour
        {
            get { return this.progressColour; }
        }
        #endregion

        #region Initialization

        /// <summary>
        /// Calls Init while the subclass is still being constructed, so subclass Init overrides and
        /// Duration run first; the bars are still null here.
        /// </summary>
        public PowerUpDown(PowerUpDownManager manager, Color colour)
        {
            Init(manager, colour);
        }

        /// <summary>
        /// Zeroing the timer makes IsFinished true, and the manager removes the effect on its next
        /// Update.
        /// </summary>
        public void ForceFinish()
        {
            timeRemaining = 0.0f;
        }

        public virtual void Init(PowerUpDownManager manager, Color colour)
        {
            progressColour = colour;
            this.manager = manager;
            // Restarting from Duration lets a preloaded instance be reused each time it is picked.
            timeRemaining = Duration;

            // The bars are null on the constructor's call, because LoadContent has not run yet.
            if (progressBar != null)
                progressBar.fillColor = ProgressColour;

            if (progressBar2 != null)
                progressBar2.fillColor = new Color(progressColour.R, progressColour.G, progressColour.B, (byte)128);
        }

        /// <summary>
        /// Plays the matching expiry sound and resets both manager type fields to None, whichever
        /// kind this effect is.
        /// </summary>
        public virtual void CleanUp()
        {
            if (isPowerDown)
                manager.Game.SoundManager.PlayPowerdownExpiredSound();
            else
                manager.Game.SoundManager.PlayPowerupExpiredSound();

            manager.CurrentPowerupType = PowerUpDownManager.PowerupTypes.None;
            manager.CurrentPowerdownType = PowerUpDownManager.PowerdownTypes.None;
            timeRemaining = 0.0f;
        }

        /// <summary>
        /// Load your graphics content.
        /// </summary>
        public virtual void LoadContent()
        {
            // Needs manager to be set, and the constructor's Init has already set it.
            Rectangle clientRect = manager.ClientRect;
            int lifeLineY = manager.GameLevelManager.PlayerLives.LifeLineY;

            // Timer bar beside the power up name
            progressBar = CreateProgressBar(new Rectangle(clientRect.Right - widthProgressBar, lifeLineY + yOffsetProgressBar, widthProgressBar, heightProgressBar));

            // Timer bar across the screen above the life line
            progressBar2 = CreateProgressBar(new Rectangle(clientRect.Left, lifeLineY - 10, clientRect.Width, 10));

            font = manager.Game.Content.Load<SpriteFont>("fonts/FontOrange24");
            // Negative spacing draws the glyphs closer together.
            font.Spacing = -12.0f;
        }

        /// <summary>
        /// The bar's range runs from 0 to Duration, so the fill shrinks as timeRemaining falls;
        /// background and borders are turned off.
        /// </summary>
        private ProgressBar CreateProgressBar(Rectangle bounds)
        {
            ProgressBar bar = new ProgressBar(manager.Game, bounds);
            bar.minimum = 0.0f;
            bar.maximum = Duration;
            bar.borderThicknessOuter = 1;
            bar.borderThicknessInner = 0;
            bar.borderColorInner = Color.White;
            bar.borderColorOuter = Color.White;
            bar.fillColor = ProgressColour;
            bar.DrawBackgroundAndBorders = false;
            return bar;
        }

        /// <summary>
        /// Logic...
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Once finished, the countdown stops, so a force-finished effect stays at zero.
            if (IsFinished)
                return;

            timeRemaining -= elapsed;

            // Both bars take the same remaining time against their 0 to Duration range.
            progressBar.value = timeRemaining;
            progressBar.Update(gameTime);

            progressBar2.value = timeRemaining;
            progressBar2.Update(gameTime);
        }

        /// <summary>
        /// Draw...
        /// </summary>
        public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            progressBar.Draw(spriteBatch);
            progressBar2.Draw(spriteBatch);

            // Asks the manager for the label of its current effect, which is the one being drawn.
            string text = IsPowerDown ? manager.PowerdownString : manager.PowerupString;
            Vector2 textSize = font.MeasureString(text);
            // Right-aligns the label against the bar's left edge. With the bar at X 1030 and text
            // 200 wide, the text starts at X 830, level with the bar's top.
            Vector2 position = new Vector2(progressBar.BoundingRectangle.X - textSize.X, progressBar.BoundingRectangle.Y);

            spriteBatch.DrawString(font, text, position, Color.White);
        }

        #endregion
    }
}

namespace IxsaNia {
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Microsoft.Xna.Framework;
  using Microsoft.Xna.Framework.Audio;
  using Microsoft.Xna.Framework.Content;
  using Microsoft.Xna.Framework.GamerServices;
  using Microsoft.Xna.Framework.Graphics;
  using Microsoft.Xna.Framework.Input;
  using Microsoft.Xna.Framework.Media;
  
  /// <summary>
  /// Multi-bullet bonus. Init marks the manager's type, and CleanUp clears the collecting player's
  /// index after the base cleanup.
  /// </summary>
  public class PowerupMultiBullets : PowerUpDown {
    public PowerupMultiBullets(PowerUpDownManager manager,
        Color colour)
      : base(manager, colour) {}

    public override void Init(PowerUpDownManager manager,
        Color colour) {
      base.Init(manager, colour);
      // Set after base.Init, which leaves the type fields alone.
      manager.CurrentPowerupType =
          PowerUpDownManager.PowerupTypes.MultiBullets;
    }

    protected override float Duration {
      get {
        return PowerupConstants.multiBulletsDuration;
      }
    }

    public override String PowerupString {
      get {
        return "MULTI BULLETS!";
      }
    }

    public override void CleanUp() {
      base.CleanUp();
      // Resets the index read by IsMultiBulletsPowerup once the bonus ends.
      manager.multiBulletsPlayerIndex = -1;
    }
  }

  /// <summary>
  /// Greased-lightning bonus, built the same way as PowerupMultiBullets around its own index.
  /// </summary>
  class PowerupGreaseLightning : PowerUpDown {
    public PowerupGreaseLightning(PowerUpDownManager manager,
        Color colour)
      : base(manager, colour) { }

    public override void Init(PowerUpDownManager manager,
        Color colour) {
      base.Init(manager, colour);
      manager.CurrentPowerupType =
          PowerUpDownManager.PowerupTypes.GreasedLightning;
    }

    protected override float Duration {
      get {
        return PowerupConstants.greasedLightningDuration;
      }
    }

    public override String PowerupString {
      get {
        return "GREASED LIGHTNING!";
      }
    }

    public override void CleanUp() {
      base.CleanUp();
      // Resets the index read by IsGreasedLightningPowerup once the bonus ends.
      manager.greasedLightningPlayerIndex = -1;
    }
  }

  // Provides statistics for gameplay for display on screens.
  public class Stats {
    /// <summary>
    /// Shared by every getter, which all return this same builder. A result is overwritten by the
    /// next getter call, so it must be used or copied first.
    /// </summary>
    private static System.Text.StringBuilder sbBuffer
        = new System.Text.StringBuilder(100);

    private Game1 theGame;

    /// <summary>
    /// Indexed by player, from 0 to MaxPlayers - 1. Level arrays are cleared by ResetLevelStats,
    /// and game arrays only by ResetGameStats.
    /// </summary>
    private int[] arrLevelNumFired = new int[GameConstants.MaxPlayers];
    private int[] arrLevelNumHit = new int[GameConstants.MaxPlayers];
    private int[] arrLevelNumSplit = new int[GameConstants.MaxPlayers];
    private int[] arrLevelPowerups = new int[GameConstants.MaxPlayers];
    private int[] arrLevelPowerdowns = new int[GameConstants.MaxPlayers];
    private int[] arrLevelUfos = new int[GameConstants.MaxPlayers];
    /// <summary>
    /// Only a level score is kept; game scores come from GameplayStateManager.
    /// </summary>
    private int[] arrLevelScores = new int[GameConstants.MaxPlayers];
    private int[] arrGameNumFired = new int[GameConstants.MaxPlayers];
    private int[] arrGameNumHit = new int[GameConstants.MaxPlayers];
    private int[] arrGameNumSplit = new int[GameConstants.MaxPlayers];
    private int[] arrGamePowerups = new int[GameConstants.MaxPlayers];
    private int[] arrGamePowerdowns = new int[GameConstants.MaxPlayers];
    private int[] arrGameUfos = new int[GameConstants.MaxPlayers];

    public Stats(Game1 theGame) {
      this.theGame = theGame;
      // The arrays already start at zero, so this only clears the level counters again.
      ResetLevelStats();
    }
    private void SetString(int val) {
      // Clearing first leaves the buffer holding only the new value.
      sbBuffer.Remove(0, sbBuffer.Length);
      sbBuffer.Concat(val);
    }
    private void SetString(String s) {
      sbBuffer.Remove(0, sbBuffer.Length);
      sbBuffer.Insert(0, s);
    }
    private void SetString(String strFormat, int val) {
      sbBuffer.Remove(0, sbBuffer.Length);
      sbBuffer.ConcatFormat(strFormat, val);
    }

    public void ResetLevelStats() {
      for (int i = 0;
          i < GameConstants.MaxPlayers;
          ++i) {
        arrLevelNumFired[i] = 0;
        arrLevelNumHit[i] = 0;
        arrLevelNumSplit[i] = 0;
        arrLevelPowerups[i] = 0;
        arrLevelPowerdowns[i] = 0;
        arrLevelUfos[i] = 0;
        arrLevelScores[i] = 0;
      }
    }
    /// <summary>
    /// A game reset also clears every level counter.
    /// </summary>
    public void ResetGameStats() {
      ResetLevelStats();
      for (int i = 0;
          i < GameConstants.MaxPlayers;
          ++i) {
        arrGameNumFired[i] = 0;
        arrGameNumHit[i] = 0;
        arrGameNumSplit[i] = 0;
        arrGamePowerups[i] = 0;
        arrGamePowerdowns[i] = 0;
        arrGameUfos[i] = 0;
      }
    }
    /// <summary>
    /// Adds to the level total only.
    /// </summary>
    public void IncLevelScores(int playerIndex, int score) {
      arrLevelScores[playerIndex] += score;
    }
    /// <summary>
    /// Fired, powerup and powerdown counters take playerIndex as given, while the hit, split and
    /// UFO counters ignore -1.
    /// </summary>
    public void IncNumFired(int playerIndex) {
      ++arrLevelNumFired[playerIndex];
      ++arrGameNumFired[playerIndex];
    }
    public void IncNumHit(int playerIndex) {
      // A hit with index -1 leaves both counters unchanged.
      if (playerIndex == -1) return;
      ++arrLevelNumHit[playerIndex];
      ++arrGameNumHit[playerIndex];
    }
    public void IncNumSplit(int playerIndex) {
      if (playerIndex == -1) return;
      ++arrLevelNumSplit[playerIndex];
      ++arrGameNumSplit[playerIndex];
    }
    public void IncPowerups(int playerIndex) {
      ++arrLevelPowerups[playerIndex];
      ++arrGamePowerups[playerIndex];
    }
    public void IncPowerdowns(int playerIndex) {
      ++arrLevelPowerdowns[playerIndex];
      ++arrGamePowerdowns[playerIndex];
    }
    public void IncUfos(int playerIndex) {
      if (playerIndex == -1) return;
      ++arrLevelUfos[playerIndex];
      ++arrGameUfos[playerIndex];
    }
    #region Metrics
    public System.Text.StringBuilder GetPlayerLevelScore(
        int playerIndex) {
      int score = arrLevelScores[playerIndex];
      SetString(score);
      return sbBuffer;
    }
    public int GetPlayerLevelScoreInt(
        int playerIndex) {
      return arrLevelScores[playerIndex];
    }
    /// <summary>
    /// The game score is read live from GameplayStateManager, not from these arrays.
    /// </summary>
    public System.Text.StringBuilder GetPlayerGameScore(
        int playerIndex) {
      SetString(theGame.GameplayStateManager.GetScore(playerIndex));
      return sbBuffer;
    }
    public String GetPlayerName(int playerIndex) {
      return theGame.Players.GetPlayerNameForIndex(playerIndex);
    }
    public System.Text.StringBuilder GetPlayerLevelFired(int playerIndex) {
      SetString(arrLevelNumFired[playerIndex]);
      return sbBuffer;
    }
    public System.Text.StringBuilder GetPlayerGameFired(
        int playerIndex) {
      SetString(arrGameNumFired[playerIndex]);
      return sbBuffer;
    }
    public System.Text.StringBuilder GetPlayerLevelKilled(int playerIndex) {
      SetString(arrLevelNumHit[playerIndex]);
      return sbBuffer;
    }
    public System.Text.StringBuilder GetPlayerGameKilled(
        int playerIndex) {
      SetString(arrGameNumHit[playerIndex]);
      return sbBuffer;
    }
    /// <summary>
    /// Accuracy is hits over shots as a truncated percentage: 7 hits from 20 shots gives 35, and 2
    /// from 3 gives 66. With zero shots it returns "0" instead of dividing by zero.
    /// </summary>
    public System.Text.StringBuilder GetPlayerLevelHitAccuracy(
        int playerIndex) {
      if(arrLevelNumFired[playerIndex] == 0) {
        SetString("0");
      } else {
        SetString("{0}", (int) (((float)arrLevelNumHit[playerIndex]) /
            arrLevelNumFired[playerIndex] * 100.0f));
      }
      return sbBuffer;
    }
    /// <summary>
    /// Same calculation over the whole-game counters.
    /// </summary>
    public System.Text.StringBuilder GetPlayerGameHitAccuracy(int playerIndex) {
      if(arrGameNumFired[playerIndex] == 0) {
        SetString("0");
      } else {
        SetString("{0}", (int) (((float)arrGameNumHit[playerIndex]) /
            arrGameNumFired[playerIndex] * 100.0f));
      }
      return sbBuffer;
    }
    public System.Text.StringBuilder GetPlayerLevelSplits(
        int playerIndex) {
      SetString(arrLevelNumSplit[playerIndex]);
      return sbBuffer;
    }
    public System.Text.StringBuilder GetPlayerGameSplits(
        int playerIndex) {
      SetString(arrGameNumSplit[playerIndex]);
      return sbBuffer;
    }
    public System.Text.StringBuilder GetPlayerLevelPowerups(
        int playerIndex) {
      SetString(arrLevelPowerups[playerIndex]);
      return sbBuffer;
    }
    public System.Text.StringBuilder GetPlayerGamePowerups(
        int playerIndex) {
      SetString(arrGamePowerups[playerIndex]);
      return sbBuffer;
    }
    public System.Text.StringBuilder GetPlayerLevelPowerdowns(
        int playerIndex) {
      SetString(arrLevelPowerdowns[playerIndex]);
      return sbBuffer;
    }
    public System.Text.StringBuilder GetPlayerGamePowerdowns(
        int playerIndex) {
      SetString(arrGamePowerdowns[playerIndex]);
      return sbBuffer;
    }
    public System.Text.StringBuilder GetPlayerLevelUfos(int playerIndex) {
      SetString(arrLevelUfos[playerIndex]);
      return sbBuffer;
    }
    public System.Text.StringBuilder GetPlayerGameUfos(int playerIndex) {
      SetString(arrGameUfos[playerIndex]);
      return sbBuffer;
    }
    #endregion  // Metrics
  }
}
