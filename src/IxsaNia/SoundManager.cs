/*
 * Wraps XACT audio for the whole game. LoadContent builds the engine, wave bank and sound bank
 * from content files, and Update advances the engine each frame. Effects play through two PlayCue
 * overloads that do nothing while the sound-effects option is off, and many announcement methods
 * also check the voice option and fall back to a generic powerup or powerdown hit cue when it is
 * off. Music tracks and the UFO loop are kept in Cue fields created by Start methods and
 * controlled later through null- and state-checked helpers, while overlapping powerup-ball sounds
 * wait in a first-in, first-out queue. StopAllSounds, PauseAllSounds and ResumeAllSounds sweep
 * every held cue together.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using System;
using System.Collections.Generic;


namespace IxsaNia
{
	public class SoundManager
	{
        /// <summary>
        /// Static generator used to choose one of four voice cues.
        /// </summary>
        private static System.Random rnd = new System.Random();

        /// <summary>
        /// Created together in LoadContent. Any play, start or update call before that would reach
        /// a null field.
        /// </summary>
        AudioEngine audioEngine;
		WaveBank waveBank;
		SoundBank soundBank;

        /// <summary>
        /// Each of these is null until its Start method runs, and stays null if music was off at
        /// that moment. The Stop, Pause and Resume helpers check for null before touching a cue.
        /// </summary>
        Cue menuCue;
        Cue gameplayCue;
        Cue ufoBonusCue;
        Cue invaderBonusCue;
        Cue nextLevelCue;

        /// <summary>
        /// Created whenever StartUfoSound runs, regardless of the music option.
        /// </summary>
        Cue ufoCue;

        // these are incremental cues where every time one is played a new one is launched
        // such that they can overlap one another
        Queue<Cue> powerupBallCueQueue = new Queue<Cue>(20); // max of 20 players each able to shoot powerup ball
        /// <summary>
        /// Used to read the sound, music and voice options on every call.
        /// </summary>
        Game1 theGame;

        public SoundManager(Game1 theGame)
        {
            this.theGame = theGame;
        }

        public virtual void LoadContent()
        {
            // The banks need the engine, so it must be created first. Paths are relative to the
            // working directory.
            audioEngine = new AudioEngine(@"Content\Audio\GameAudio.xgs");
            waveBank = new WaveBank(audioEngine, @"Content\Audio\Wave Bank.xwb");
            soundBank = new SoundBank(audioEngine, @"Content\Audio\Sound Bank.xsb");
        }

        /// <summary>
        /// Plays a cue by name without keeping it, so these sounds cannot be paused or stopped
        /// later.
        /// </summary>
        private void PlayCue(string strCue)
        {
            if (!theGame.Options.IsSoundFxOn) return;

            this.soundBank.PlayCue(strCue);
        }

        /// <summary>
        /// Plays a cue the caller already holds. With effects off, the cue exists but is left
        /// unplayed, so the Stop and Pause helpers see it as not playing.
        /// </summary>
        private void PlayCue(Cue cue)
        {
            if (!theGame.Options.IsSoundFxOn) return;

            cue.Play();
        }

        /// <summary>
        /// Sets the cue's MusicSpeed variable, whose effect is authored in the audio project. Bonus
        /// tracks use 0 for normal and 40 for fast. Every setter here returns when music is off,
        /// the same case in which the matching Start method leaves the cue unset.
        /// </summary>
        public void SetUfoBonusMusicSpeedNormal()
        {
            if (!theGame.Options.IsMusicOn) return;

            ufoBonusCue.SetVariable("MusicSpeed", 0.0f);
        }

        public void SetUfoBonusMusicSpeedFast()
        {
            if (!theGame.Options.IsMusicOn) return;

            ufoBonusCue.SetVariable("MusicSpeed", 40.0f);
        }

        public void SetInvaderBonusMusicSpeedNormal()
        {
            if (!theGame.Options.IsMusicOn) return;

            invaderBonusCue.SetVariable("MusicSpeed", 0.0f);
        }

        public void SetInvaderBonusMusicSpeedFast()
        {
            if (!theGame.Options.IsMusicOn) return;

            invaderBonusCue.SetVariable("MusicSpeed", 40.0f);
        }

        /// <summary>
        /// Gameplay music uses a higher scale than the bonus tracks: 25 for normal and 100 for
        /// fast.
        /// </summary>
        public void SetGameplayMusicSpeedNormal()
        {
            if (!theGame.Options.IsMusicOn) return;

            gameplayCue.SetVariable("MusicSpeed", 25.0f);
        }

        public void SetGameplayMusicSpeedFast()
        {
            if (!theGame.Options.IsMusicOn) return;

            gameplayCue.SetVariable("MusicSpeed", 100.0f);
        }

        /// <summary>
        /// Each call fetches a fresh cue and replaces the field, and an earlier gameplay cue is not
        /// stopped here.
        /// </summary>
        public void StartGameplayMusic()
        {
            if (!theGame.Options.IsMusicOn) return;

            gameplayCue = soundBank.GetCue("gameplay");
            // The speed is set before Play, so the track starts at normal speed.
            SetGameplayMusicSpeedNormal();
            gameplayCue.Play();
        }

        public void StartMenuMusic()
        {
            if (!theGame.Options.IsMusicOn) return;

            // Menu music plays the same "gameplay" cue at speed 0, held in its own field so it can
            // be controlled apart from gameplay music.
            menuCue = soundBank.GetCue("gameplay");
            menuCue.SetVariable("MusicSpeed", 0.0f);
            menuCue.Play();
        }

        public void StartNextLevelMusic()
        {
            if (!theGame.Options.IsMusicOn) return;

            // This cue has no speed variable set, so it plays with whatever the sound bank
            // defines.
            nextLevelCue = soundBank.GetCue("nextlevel");
            nextLevelCue.Play();
        }

        public void StartUfoBonusMusic()
        {
            if (!theGame.Options.IsMusicOn) return;

            ufoBonusCue = soundBank.GetCue("ufobonus");
            SetUfoBonusMusicSpeedNormal();
            ufoBonusCue.Play();
        }

        public void StartInvaderBonusMusic()
        {
            if (!theGame.Options.IsMusicOn) return;

            invaderBonusCue = soundBank.GetCue("invaderbonus");
            SetInvaderBonusMusicSpeedNormal();
            invaderBonusCue.Play();
        }


        /// <summary>
        /// Each pause wrapper goes through PauseSound, which ignores a null cue or one that is not
        /// playing. They can be called before the matching Start.
        /// </summary>
        public void PauseMenuMusic()
        {
            PauseSound(menuCue);
        }

        public void PauseGameplayMusic()
        {
            PauseSound(gameplayCue);
        }

        public void PauseNextLevelMusic()
        {
            PauseSound(nextLevelCue);
        }

        public void PauseUfoBonusMusic()
        {
            PauseSound(ufoBonusCue);
        }

        public void PauseInvaderBonusMusic()
        {
            PauseSound(invaderBonusCue);
        }

        /// <summary>
        /// Each resume wrapper affects only a cue currently paused, so stopped or never-started
        /// tracks stay silent.
        /// </summary>
        public void ResumeMenuMusic()
        {
            ResumeSound(menuCue);
        }

        public void ResumeGameplayMusic()
        {
            ResumeSound(gameplayCue);
        }

        public void ResumeNextLevelMusic()
        {
            ResumeSound(nextLevelCue);
        }

        public void ResumeUfoBonusMusic()
        {
            ResumeSound(ufoBonusCue);
        }

        public void ResumeInvaderBonusMusic()
        {
            ResumeSound(invaderBonusCue);
        }


        /// <summary>
        /// Each stop wrapper stops the cue only if it is playing, and leaves the field pointing at
        /// the stopped cue.
        /// </summary>
        public void StopMenuMusic()
        {
            StopSound(menuCue);
        }

        public void StopGameplayMusic()
        {
            StopSound(gameplayCue);
        }

        public void StopNextLevelMusic()
        {
            StopSound(nextLevelCue);
        }

        public void StopUfoBonusMusic()
        {
            StopSound(ufoBonusCue);
        }

        public void StopInvaderBonusMusic()
        {
            StopSound(invaderBonusCue);
        }


        /// <summary>
        /// Every call creates and enqueues a new cue, even with effects off, so Start and Stop
        /// calls pair up in order. The oldest ball sound is the first one stopped.
        /// </summary>
        public void StartPowerupBallSound()
        {
            Cue cue = soundBank.GetCue("powerupball");
            powerupBallCueQueue.Enqueue(cue);
            PlayCue(cue);
        }

        public void StopPowerupBallSound()
        {
            // Needs a matching earlier Start. An empty queue, for example right after
            // StopAllSounds cleared it, makes Dequeue throw InvalidOperationException.
            Cue cue = powerupBallCueQueue.Dequeue();
            StopSound(cue);
        }


        /// <summary>
        /// The UFO loop is gated only by the sound-effects option, not by the music option.
        /// </summary>
        public void StartUfoSound()
        {
            ufoCue = soundBank.GetCue("ufo");
            PlayCue(ufoCue);
        }

        public void PauseUfoSound()
        {
            PauseSound(ufoCue);
        }

        public void ResumeUfoSound()
        {
            ResumeSound(ufoCue);
        }

        public void StopUfoSound()
        {
            StopSound(ufoCue);
        }

        /// <summary>
        /// AsAuthored lets the cue finish with its authored release instead of cutting off at once
        /// as AudioStopOptions.Immediate would.
        /// </summary>
        protected void StopSound(Cue cue)
        {
            if (cue != null && cue.IsPlaying)
            {
                cue.Stop(AudioStopOptions.AsAuthored);
            }
        }

        protected void PauseSound(Cue cue)
        {
            if (cue != null && cue.IsPlaying)
            {
                cue.Pause();
            }
        }

        /// <summary>
        /// Checks IsPaused rather than IsPlaying, so only cues stopped by PauseSound are restarted.
        /// </summary>
        protected void ResumeSound(Cue cue)
        {
            if (cue != null && cue.IsPaused)
            {
                cue.Resume();
            }
        }


        /// <summary>
        /// Silent in trial mode, as reported by Guide.IsTrialMode, and when voice is off.
        /// rnd.Next(4) returns 0 to 3: values 0 to 2 pick the first three cues, and 3 reaches the
        /// default.
        /// </summary>
        public void PlayCraigDavidSound()
        {
            if (Guide.IsTrialMode) return;

            if (!theGame.Options.IsVoiceOn) return;

            switch (rnd.Next(4))
            {
                case 0: PlayCue("craigdavid1"); break;
                case 1: PlayCue("craigdavid2"); break;
                case 2: PlayCue("craigdavid3"); break;
                default: PlayCue("craigdavid4"); break;
            }
        }

        public void PlayPlayerHitSound()
        {
            // From here on, most Play methods are one-line wrappers over the named-cue PlayCue, so
            // each is gated by the sound-effects option alone.
            PlayCue("playerexplosion");
        }

        public void PlayBulletHitSound()
        {
            PlayCue("bulletexplosion");
        }

        public void PlayInvaderHitSound()
        {
            PlayCue("popalien");
        }

        public void PlayAllInvadersExplodeSound()
        {
            PlayCue("bigpop");
        }

        public void PlayInvaderDropBulletSound()
        {
            PlayCue("invaderdropbullet");
        }

        public void PlayHeartbeat1Sound()
        {
            PlayCue("heartbeat1");
        }

        public void PlayHeartbeat2Sound()
        {
            PlayCue("heartbeat2");
        }

        public void PlaySmallExplosionSound()
        {
            PlayCue("smallexplosion");
        }

        public void PlayInvaderHitNotDestroyedSound()
        {
            PlayCue("invadersnodestroy");
        }

        public void PlayInvaderExplodeSound()
        {
            PlayCue("popexplodesingle");
        }

        /// <summary>
        /// Shares its cue with PlayInvaderExplodeSound.
        /// </summary>
        public void PlayPlasmaBallExplodeSound()
        {
            PlayCue("popexplodesingle");
        }

        public void PlayLaserShotSound()
        {
            PlayCue("lasernormal");
        }

        public void PlayRocketShotSound()
        {
            PlayCue("rocketshot");
        }

        public void PlayMultiBulletShotSound()
        {
            PlayCue("multibulletshot");
        }

        public void PlaySideGunShotSound()
        {
            PlayCue("sidegunsshot");
        }

        public void PlayUfoExplosionSound()
        {
            PlayCue("ufoexplosion");
        }

        public void PlayBouncingBulletSound()
        {
            PlayCue("bulletbounce");
        }

        public void PlayPlasmaBallBouncingSound()
        {
            PlayCue("plasmabounce");
        }

        public void PlayPlasmaBallEmittedSound()
        {
            PlayCue("plasmaballemitted");
        }

        public void PlayHitWrongInvaderSound()
        {
            PlayCue("hitwronginvader");
        }

        public void PlayCountDownSound()
        {
            PlayCue("countdown");
        }

        public void PlayExtraLifeSound()
        {
            PlayCue("extralife");
        }

        public void PlayPopOutAlienSound()
        {
        }


        public void PlayPingPongBonusSound()
        {
            PlayCue("pingpong");
        }

        public void PlaySplitterBonusSound()
        {
            PlayCue("sidesplitterbonus");
        }

        public void PlaySharpShooterBonusSound()
        {
            PlayCue("sharpshooterbonus");
        }

        public void PlayUFOBonusSound()
        {
        }


        public void PlayBonusBallBlasterSound()
        {
            PlayCue("hitplasmaball");
        }

        public void PlayBounceBonusSound()
        {
            PlayCue("bouncebabybounce");
        }

        public void PlayBounceFinishBonusSound()
        {
            // Several bonus-finish methods share the "bonusfinish" cue.
            PlayCue("bonusfinish");
        }

        public void PlayRocketBonusSound()
        {
            // make rocket bonus sound completely independent of voice options being on or off
            // as this was the most difficulty one for the player to know (especially collector labeled)
            PlayCue("goodrocketing");
        }

        public void PlaySideRocketBonusSound()
        {
            // Uses the same cue as the rocket bonus, also without a voice check.
            PlayCue("goodrocketing");
        }

        public void PlayRewindHitBonusSound()
        {
            // When voice is off, the generic powerup hit cue plays in place of the spoken
            // announcement, so the player still gets a sound.
            if (!theGame.Options.IsVoiceOn)
            {
                this.PlayPowerupHitSound();
            }
            else
            {
                PlayCue("rewind");
            }
        }

        public void PlayMegaSideSplitterBonusSound()
        {
            PlayCue("megasidesplitter");
        }

        public void PlaySideSplitterFinishBonusSound()
        {
            PlayCue("bonusfinish");
        }

        public void PlaySideGunFinishBonusSound()
        {
            PlayCue("bonusfinish");
        }

        public void PlayMegaUfoBlasterBonusSound()
        {
            PlayCue("megaufo");
        }

        public void PlayMegaBonusBallBlasterBonusSound()
        {
            PlayCue("megaplasma");
        }

        public void PlayNewHighScoreSound()
        {
            PlayCue("highscore");
        }


        // power up messages

        public void PlayPowerupHitSound()
        {
            // The fallback used by the voice-gated powerup announcements below.
            PlayCue("poweruphit");
        }

        public void PlayPowerdownHitSound()
        {
            PlayCue("powerdownhit");
        }

        public void PlayPowerupExpiredSound()
        {
            PlayCue("powerupexpired");
        }

        public void PlayPowerdownExpiredSound()
        {
            // Shares the "powerupexpired" cue with the powerup case.
            PlayCue("powerupexpired");
        }


        /// <summary>
        /// Like each powerup announcement that follows, this uses the voice fallback: the spoken
        /// cue when voice is on, the generic powerup hit otherwise.
        /// </summary>
        public void PlaySideGunsSound()
        {
            if (!theGame.Options.IsVoiceOn)
            {
                this.PlayPowerupHitSound();
            }
            else
            {
                PlayCue("sideguns");
            }
        }

        public void PlayRewindSound()
        {
            if (!theGame.Options.IsVoiceOn)
            {
                this.PlayPowerupHitSound();
            }
            else
            {
                PlayCue("rewind");
            }
        }

        public void PlayAlienSlowDownSound()
        {
            if (!theGame.Options.IsVoiceOn)
            {
                this.PlayPowerupHitSound();
            }
            else
            {
                PlayCue("slow");
            }
        }

        public void PlayRebuildBasesSound()
        {
            if (!theGame.Options.IsVoiceOn)
            {
                this.PlayPowerupHitSound();
            }
            else
            {
                PlayCue("rebuild");
            }
        }

        public void PlayRebuildBasesFinishedSound()
        {
            // Not gated by the voice option, so it plays whenever effects are on.
            this.PlayCue("basesreappear");
        }

        public void PlayPowerupMultiBulletsSound()
        {
            if (!theGame.Options.IsVoiceOn)
            {
                this.PlayPowerupHitSound();
            }
            else
            {
                PlayCue("multibullets");
            }
        }

        public void PlayPowerupRocketsSound()
        {
            if (!theGame.Options.IsVoiceOn)
            {
                this.PlayPowerupHitSound();
            }
            else
            {
                PlayCue("rockets");
            }
        }

        public void PlayPowerupGreasedLightningSound()
        {
            if (!theGame.Options.IsVoiceOn)
            {
                this.PlayPowerupHitSound();
            }
            else
            {
                PlayCue("greasedlightning");
            }
        }

        public void PlayPowerupBouncingBulletsSound()
        {
            if (!theGame.Options.IsVoiceOn)
            {
                this.PlayPowerupHitSound();
            }
            else
            {
                PlayCue("bounce");
            }
        }


        // power down messages

        public void PlayPowerdownDiveBombersSound()
        {
            // Powerdown announcements fall back to the powerdown hit cue instead of the powerup
            // one.
            if (!theGame.Options.IsVoiceOn)
            {
                this.PlayPowerdownHitSound();
            }
            else
            {
                PlayCue("kamikaze");
            }
        }

        public void PlayDiveBomberAwaySound()
        {
            if (!theGame.Options.IsVoiceOn)
            {
                this.PlayPowerdownHitSound();
            }
            else
            {
                PlayCue("divebomber");
            }
        }

        public void PlayPowerdownExposedSound()
        {
            if (!theGame.Options.IsVoiceOn)
            {
                this.PlayPowerdownHitSound();
            }
            else
            {
                PlayCue("exposed");
            }
        }

        public void PlayPowerdownTeenyWeenySound()
        {
            if (!theGame.Options.IsVoiceOn)
            {
                this.PlayPowerdownHitSound();
            }
            else
            {
                PlayCue("teenyweeny");
            }
        }

        public void PlayPowerdownAlienSprintSound()
        {
            if (!theGame.Options.IsVoiceOn)
            {
                this.PlayPowerdownHitSound();
            }
            else
            {
                PlayCue("sprint");
            }
        }

        public void PlayPowerdownReignOfFireSound()
        {
            if (!theGame.Options.IsVoiceOn)
            {
                this.PlayPowerdownHitSound();
            }
            else
            {
                PlayCue("reignoffire");
            }
        }

        public void PlayPowerdownDieHardSound()
        {
            if (!theGame.Options.IsVoiceOn)
            {
                this.PlayPowerdownHitSound();
            }
            else
            {
                PlayCue("diehard");
            }
        }


        // intro level messages

        public void PlayHighlightedInvaderHitSound()
        {
            PlayCue("highlightedinvaderhit");
        }

        // end of intro level
        public void PlayBonusLevelNextSound()
        {
            PlayCue("bonusnext");
        }

        public void PlayCycleHighScoresSound()
        {
            PlayCue("cyclehighscores");
        }


        // main menu interaction messages

        public void PlayMenuSelectedChangedSound()
        {
            // Menu feedback cues. Many of the wrappers below share the single "menuclick" cue.
            PlayCue("menuselectchanged");
        }

        public void PlayMenuSelectedOptionSound()
        {
            PlayCue("menuclick");
        }

        public void PlayMessageBoxAcceptedSound()
        {
            PlayCue("menuclick");
        }

        public void PlayMessageBoxCancelledSound()
        {
            PlayCue("menuclick");
        }

        public void PlayPlayerJoinedSound()
        {
            // Player lobby cues, gated only by the sound-effects option.
            PlayCue("playerjoin");
        }

        public void PlayPlayerLeftSound()
        {
            PlayCue("playerleave");
        }

        public void PlayPlayerReadySound()
        {
            PlayCue("playerready");
        }

        public void PlayShowHighScoresSound()
        {
            PlayCue("menuclick");
        }

        public void PlayShowOptionsSound()
        {
            PlayCue("menuclick");
        }

        public void PlayBackToMainMenuSound()
        {
            PlayCue("menuclick");
        }


        public virtual void Update(GameTime gameTime)
        {
            // XACT needs this each frame to advance cue playback and apply variable changes.
            audioEngine.Update();
        }

        public void StopAllSounds()
        {
            // Each music track and the UFO loop are stopped through the null-checked helper, so
            // tracks never started are skipped.
            StopMenuMusic();
            StopNextLevelMusic();
            StopInvaderBonusMusic();
            StopUfoBonusMusic();
            StopGameplayMusic();
            StopUfoSound();

            foreach(Cue cue in powerupBallCueQueue)
            {
                StopSound(cue);
            }
            // The queue is emptied after stopping, so the next StopPowerupBallSound needs a fresh
            // Start first.
            powerupBallCueQueue.Clear();
        }

        public void PauseAllSounds()
        {
            // The queue is kept intact so ResumeAllSounds can find the paused ball cues.
            PauseMenuMusic();
            PauseNextLevelMusic();
            PauseInvaderBonusMusic();
            PauseUfoBonusMusic();
            PauseGameplayMusic();
            PauseUfoSound();

            foreach (Cue cue in powerupBallCueQueue)
            {
                PauseSound(cue);
            }
        }

        public void ResumeAllSounds()
        {
            // Resumes only cues in the paused state, so sounds that were stopped or never started
            // stay silent.
            ResumeMenuMusic();
            ResumeInvaderBonusMusic();
            ResumeNextLevelMusic();
            ResumeUfoBonusMusic();
            ResumeGameplayMusic();
            ResumeUfoSound();

            foreach (Cue cue in powerupBallCueQueue)
            {
                ResumeSound(cue);
            }
        }
	}
}
