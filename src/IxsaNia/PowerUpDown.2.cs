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
  using ProjectMercury;
  using ProjectMercury.Emitters;
  using ProjectMercury.Renderers;
  using EasyStorage;
  
  public class PowerupMultiBullets : PowerUpDown {
    public PowerupMultiBullets(PowerUpDownManager manager,
        Microsoft.Xna.Framework.Graphics.Color colour)
      : base(manager, colour) {}

    public override void Init(PowerUpDownManager manager,
        Microsoft.Xna.Framework.Graphics.Color colour) {
      base.Init(manager, colour);
      // Set after base.Init so that the manager records this power-up as the current type.
      manager.CurrentPowerupType =
          PowerUpDownManager.PowerupTypes.MultiBullets;
    }

    protected override float Duration {
      get {
        return 10.0f;
      }
    }

    public override String PowerupString {
      get {
        return "MULTI BULLETS!";
      }
    }

    public override void CleanUp() {
      base.CleanUp();
      // -1 marks that no player holds multi bullets. The base clean-up runs first.
      manager.multiBulletsPlayerIndex = -1;
    }
  }

  class PowerupGreaseLightning : PowerUpDown {
    public PowerupGreaseLightning(PowerUpDownManager manager,
        Microsoft.Xna.Framework.Graphics.Color colour)
      : base(manager, colour) { }

    public override void Init(PowerUpDownManager manager,
        Microsoft.Xna.Framework.Graphics.Color colour) {
      base.Init(manager, colour);
      manager.CurrentPowerupType =
          PowerUpDownManager.PowerupTypes.GreasedLightning;
    }

    protected override float Duration {
      get {
        return 10.0f;
      }
    }

    public override String PowerupString {
      get {
        return "GREASED LIGHTNING!";
      }
    }

    public override void CleanUp() {
      base.CleanUp();
      // -1 marks that no player holds greased lightning. The base clean-up runs first.
      manager.greasedLightningPlayerIndex = -1;
    }
  }

  // Provides statistics for gameplay for display on screens.
  public class Stats {
    /// <summary>
    /// Every getter returns this one shared builder, and the next call overwrites it, so read or
    /// copy each result before calling another getter. Being static, it is also shared by all Stats
    /// instances.
    /// </summary>
    private static System.Text.StringBuilder sbBuffer
        = new System.Text.StringBuilder(100);

    private Game1 theGame;

    /// <summary>
    /// Each array holds one slot per player, indexed 0 to 3.
    /// </summary>
    private int[] arrLevelNumFired = new int[4];
    private int[] arrLevelNumHit = new int[4];
    private int[] arrLevelNumSplit = new int[4];
    private int[] arrLevelPowerups = new int[4];
    private int[] arrLevelPowerdowns = new int[4];
    private int[] arrLevelUfos = new int[4];
    private int[] arrLevelScores = new int[4];
    /// <summary>
    /// Game totals cover shots, hits, splits, power-ups, power-downs and saucers only. The game
    /// score is read from GameplayStateManager instead.
    /// </summary>
    private int[] arrGameNumFired = new int[4];
    private int[] arrGameNumHit = new int[4];
    private int[] arrGameNumSplit = new int[4];
    private int[] arrGamePowerups = new int[4];
    private int[] arrGamePowerdowns = new int[4];
    private int[] arrGameUfos = new int[4];

    public Stats(Game1 theGame) {
      this.theGame = theGame;
      // Only level stats are reset here. The game arrays start at zero when they are allocated.
      ResetLevelStats();
    }
    private void SetString(int val) {
      // Empties the builder in place so the same buffer is reused.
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
          i < 4;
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
    /// Clears the level counts as well, so a new game also starts a fresh level.
    /// </summary>
    public void ResetGameStats() {
      ResetLevelStats();
      for (int i = 0;
          i < 4;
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
    /// Adds only to the level score. There is no game-score array to keep in step.
    /// </summary>
    public void IncLevelScores(int playerIndex, int score) {
      arrLevelScores[playerIndex] += score;
    }
    public void IncNumFired(int playerIndex) {
      ++arrLevelNumFired[playerIndex];
      ++arrGameNumFired[playerIndex];
    }
    public void IncNumHit(int playerIndex) {
      // A playerIndex of -1 is ignored, so a hit credited to no player is not counted.
      if (playerIndex == -1) return;
      ++arrLevelNumHit[playerIndex];
      ++arrGameNumHit[playerIndex];
    }
    public void IncNumSplit(int playerIndex) {
      // A playerIndex of -1 is ignored, as for hits.
      if (playerIndex == -1) return;
      ++arrLevelNumSplit[playerIndex];
      ++arrGameNumSplit[playerIndex];
    }
    public void IncPowerups(int playerIndex) {
      // Unlike the hit, split and saucer counters, this has no -1 check, so playerIndex must be 0
      // to 3.
      ++arrLevelPowerups[playerIndex];
      ++arrGamePowerups[playerIndex];
    }
    public void IncPowerdowns(int playerIndex) {
      ++arrLevelPowerdowns[playerIndex];
      ++arrGamePowerdowns[playerIndex];
    }
    public void IncUfos(int playerIndex) {
      // A playerIndex of -1 is ignored, as for hits.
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
    /// Truncates toward zero, e.g. 2 hits from 3 shots gives 66, not 67. With no shots fired it
    /// returns "0" instead of dividing by zero.
    /// </summary>
    public System.Text.StringBuilder GetPlayerLevelHitAccuracy(
        int playerIndex) {
      if(arrLevelNumFired[playerIndex] == 0) {
        SetString("0");
      } else {
        SetString("{0}", (int) (((float)arrLevelNumHit[playerIndex]) /
            (float)arrLevelNumFired[playerIndex] * 100.0f));
      }
      return sbBuffer;
    }
    /// <summary>
    /// Same truncation and zero-shot rule as the level accuracy, applied to the whole game's
    /// counts.
    /// </summary>
    public System.Text.StringBuilder GetPlayerGameHitAccuracy(int playerIndex) {
      if(arrGameNumFired[playerIndex] == 0) {
        SetString("0");
      } else {
        SetString("{0}", (int) (((float)arrGameNumHit[playerIndex]) /
            (float)arrGameNumFired[playerIndex] * 100.0f));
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
