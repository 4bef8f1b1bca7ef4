/*
 * Shows floating score and bonus text on screen and credits the points for it. Each public Add
 * method builds its text in one shared static StringBuilder. It then creates one to three text
 * sprites and, in most cases, passes a score to GameplayStateManager.AddScore. Per-player chain
 * counters, raised and reset from outside through the Inc and Reset methods, set the bonus
 * multiplier and decide when a mega popup replaces the normal one. Bonus sprites follow a
 * quadratic Bezier path whose controller comes from a pool and goes back to it in
 * IsFinishedCallback. Fonts are picked at random from arrays that only LoadContent fills.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Utility;
using BezierCurves;

namespace IxsaNia {
  public class FloatingScores : TransientSprites {
    const int animateSpeed = 300;
    const int numFramesToAnimate = 2;
    const int numColouredFonts = 5;
    /// <summary>
    /// Static, so every instance shares this one buffer. Each helper clears it before writing, so
    /// callers call ToString right after filling it, before the next SetString overwrites the
    /// contents.
    /// </summary>
    static StringBuilder sbBuffer = new StringBuilder(50);
    static SpriteFont standardScoreFont1;
    static SpriteFont standardScoreFont2;
    static SpriteFont standardScoreFont3;
    static SpriteFont bonusOrangeFont;
    static SpriteFont bonusYellowFont;
    static SpriteFont bonusGreenFont;
    static SpriteFont megaBonusOrangeFont;
    static SpriteFont megaBonusYellowFont;
    static SpriteFont megaBonusGreenFont;

    Random rnd = new Random();
    /// <summary>
    /// This is the font the SpriteFont override returns. AddInvaderScore replaces it with a random
    /// 16pt font before every Add. The initializer reads the static field at construction time,
    /// before LoadContent has run.
    /// </summary>
    SpriteFont currentSpriteFont = standardScoreFont1;
    float currentLayerDepth;
    /// <summary>
    /// Negative Y, so plain scores added through the Add override drift up the screen by 100 at
    /// speed 50.
    /// </summary>
    Vector2 moveSpeed = new Vector2(0, -50);
    Vector2 moveDistance = new Vector2(0, -100);
    float bonusMoveSpeed = 700;
    int fadeIncrement = 5;
    float fadeDelay = 0.01f;
    float initialMoveDelay = 0.2f;
    float initialFadeDelay = 1.0f;

    /// <summary>
    /// The bonus and mega-bonus settings differ only in move speed (700 against 300) and fade
    /// increment (6 against 2). Their fade delays and initial delays are the same.
    /// </summary>
    int bonusFadeIncrement = 6;
    float bonusFadeDelay = 0.01f;
    float bonusInitialMoveDelay = 0.5f;
    float bonusInitialFadeDelay = 0.5f;
    float megaBonusMoveSpeed = 300;
    int megaBonusFadeIncrement = 2;
    float megaBonusFadeDelay = 0.01f;
    float megaBonusInitialMoveDelay = 0.5f;
    float megaBonusInitialFadeDelay = 0.5f;

    /// <summary>
    /// Holds the Bezier controllers given to bonus sprites, created with 120 entries. Each
    /// controller taken in the AddBonusScore family is handed back in IsFinishedCallback when its
    /// sprite finishes.
    /// </summary>
    ResourcePool.Pool<QuadBezierCurveController> curvePool = new ResourcePool.Pool<QuadBezierCurveController>(null, 120, true);

    /// <summary>
    /// One counter per player, indexed by playerIndex. A playerIndex of -1 means no player, and the
    /// Inc and Reset methods skip it.
    /// </summary>
    int[] ufoBlasterChains = new int[GameConstants.MaxPlayers];
    int[] bonusBallBlasterChains = new int[GameConstants.MaxPlayers];
    int[] sideSplitterChains = new int[GameConstants.MaxPlayers];

    /// <summary>
    /// Multiplier for AddHighlightedInvaderBonus, set from outside through HighlightedInvaderChain.
    /// </summary>
    int highlightedInvaderChain = 0;

    Point sheetDimensions = new Point(0, 0);
    Point frameDimensions = new Point(0, 0);

    /// <summary>
    /// Five colours per size, filled in LoadContent in the order yellow, green, red, blue, orange.
    /// </summary>
    SpriteFont[] size16Fonts = new SpriteFont[numColouredFonts];
    SpriteFont[] size24Fonts = new SpriteFont[numColouredFonts];
    SpriteFont[] size48Fonts = new SpriteFont[numColouredFonts];

    SpriteFont RandomSize16Font {
      get {
        // rnd.Next(5) returns 0 to 4, so any index it yields is a valid slot in the array.
        return size16Fonts[rnd.Next(numColouredFonts)];
      }
    }

    SpriteFont RandomSize24Font {
      get {
        return size24Fonts[rnd.Next(numColouredFonts)];
      }
    }

    SpriteFont RandomSize48Font {
      get {
        return size48Fonts[rnd.Next(numColouredFonts)];
      }
    }
    
    public int HighlightedInvaderChain {
      get {
        return highlightedInvaderChain;
      }
      set {
        highlightedInvaderChain = value;
      }
    }

    public FloatingScores(Rectangle clientRect, Game theGame, GameLevelManager gameLevelManager)
        : base(clientRect, theGame, gameLevelManager) {
      // Zeroing here matches the reset method. The other chain arrays keep the default value of 0
      // for ints.
      for (int n = 0; n < GameConstants.MaxPlayers; n++) {
        ufoBlasterChains[n] = 0;
      }
      // Starts at the bottom of the range that NextLayerDepth cycles through.
      currentLayerDepth = 0.3f;
    }

    // Rebuild the int without throwing any Garbage
    void SetString(int val) {
      // Remove(0, Length) empties the builder but keeps its allocated capacity, so reusing it
      // needs no new builder.
      sbBuffer.Remove(0, sbBuffer.Length);
      sbBuffer.Concat(val);
    }

    void SetString(string s) {
      sbBuffer.Remove(0, sbBuffer.Length);
      sbBuffer.Insert(0, s);
    }

    void SetString(string strFormat, int val) {
      sbBuffer.Remove(0, sbBuffer.Length);
      sbBuffer.ConcatFormat(strFormat, val);
    }

    /// <summary>
    /// Inserts s1 at 0 and then s2 at s1.Length, which gives s1 followed by s2. For example, "P1"
    /// and " NEW HIGHSCORE!" give "P1 NEW HIGHSCORE!".
    /// </summary>
    void ConcatStrings(string s1, string s2) {
      sbBuffer.Remove(0, sbBuffer.Length);
      sbBuffer.Insert(0, s1);
      sbBuffer.Insert(s1.Length, s2);
    }

    // layer depth used to alternate to be able to distinquish text border
    float NextLayerDepth {
      get {
        // Each read steps the depth by 0.0001: the first read returns 0.3001, the next 0.3002, and
        // so on. Once the sum reaches 0.3999, the depth resets and that read returns 0.3. This
        // keeps every popup depth inside roughly 0.3 to 0.4, with consecutive popups on distinct
        // depths.
        currentLayerDepth += 0.0001f;
        if (currentLayerDepth >= 0.3999f) {
          currentLayerDepth = 0.3f;
        }
        return currentLayerDepth;
      }
    }

    public void ResetUfoBlasterChains() {
      for (int n = 0; n < GameConstants.MaxPlayers; n++) {
        ufoBlasterChains[n] = 0;
      }
    }

    /// <summary>
    /// Any index other than -1 must lie between 0 and GameConstants.MaxPlayers - 1, or the array
    /// access throws.
    /// </summary>
    public void IncUfoBlasterChain(int playerIndex) {
      if (playerIndex == -1) {
        return;
      }
      ufoBlasterChains[playerIndex]++;
    }

    public void ResetBonusBallBlasterChains() {
      for (int n = 0; n < GameConstants.MaxPlayers; n++) {
        bonusBallBlasterChains[n] = 0;
      }
    }

    public void IncBonusBallBlasterChain(int playerIndex) {
      if (playerIndex == -1) {
        return;
      }
      bonusBallBlasterChains[playerIndex]++;
    }

    public void ResetSideSplitterChains() {
      for (int n = 0; n < GameConstants.MaxPlayers; n++) {
        sideSplitterChains[n] = 0;
      }
    }

    /// <summary>
    /// Clears only one player's side-splitter chain, so the other players keep their counts.
    /// </summary>
    public void ResetSideSplitterChainForPlayer(int playerIndex) {
      if (playerIndex == -1) {
        return;
      }
      sideSplitterChains[playerIndex] = 0;
    }

    public void IncSideSplitterChain(int playerIndex) {
      if (playerIndex == -1) {
        return;
      }
      sideSplitterChains[playerIndex]++;
    }

    public override int PoolCapacity {
      get {
        return PoolConstants.floatingScoresCapacity;
      }
    }

    /// <summary>
    /// Every sprite created through this override gets the upward drift and the standard fade. The
    /// bonus helpers call base.Add directly so they can pass zero motion and attach a curve
    /// instead.
    /// </summary>
    public override KickSprite Add(Vector2 pos, string text, float layerDepth, string id) {
      KickSprite ks = base.Add(pos, text, layerDepth, id);
      ks.InitModeMoveAndFadeToFinish(moveSpeed, moveDistance, fadeIncrement, fadeDelay, initialFadeDelay, initialMoveDelay);
      return ks;
    }

    public void AddInvaderScore(Vector2 pos, int invaderID, int playerIndex) {
      // Falls back to the index stored by PowerupManager, so the score still goes to the
      // bounce-bullet owner.
      int plyToScoreFor = playerIndex;
      if (plyToScoreFor == -1) { // if PB is terminated beyond its timeout, it may be alive still but shot bullet's playerIndex will be == -1;
        plyToScoreFor = gameLevelManager.PowerupManager.BounceBulletPlayerIndex;
      }
      int score = 0;
      // Chosen before Add so that the SpriteFont override returns this font while the sprite is
      // being created.
      currentSpriteFont = RandomSize16Font;
      // An invaderID matching none of the three cases leaves score at 0, which is still passed to
      // AddScore and shown as "0".
      switch (invaderID) {
        case InvaderSprite.invader1:
          score = ScoreValues.Invader1Score;
          break;
        case InvaderSprite.invader2:
          score = ScoreValues.Invader2Score;
          break;
        case InvaderSprite.invader3:
          score = ScoreValues.Invader3Score;
          break;
      }
      ((Game1)theGame).GameplayStateManager.AddScore(score, plyToScoreFor);
      SetString(score);
      Add(pos, sbBuffer.ToString(), NextLayerDepth, "Invader score");
    }

    // bonuses that do NOT have "ALIEN STORM" written during them (and must therefore use KickSprite.SwayUpAndPulse() 
    // to draw) and which use Bezier MoveController
    void AddBonusScore(Vector2 pos, string text) {
      int rndNum;
      // Takes a controller from the pool instead of allocating one. Its three waypoints form a
      // curve from the hit point towards the top-left corner of clientRect.
      QuadBezierCurveController mc = curvePool.New("FloatingScore MC");
      mc.Init(bonusMoveSpeed, false);
      // A value from 0 to 99, added to both X and Y of the middle waypoint, so each popup bends
      // along a slightly different path.
      rndNum = rnd.Next(100);

      mc.AddWayPoint(new Vector2(pos.X, pos.Y));
      // Middle waypoint, halfway in X towards clientRect.X and 50 above pos. With pos (400,300),
      // clientRect at (0,0) and rndNum 20, this gives (220,270), and the path ends at (0,0).
      mc.AddWayPoint(new Vector2(pos.X - (pos.X - clientRect.X) / 2 + rndNum, (pos.Y - 50) + rndNum));
      mc.AddWayPoint(new Vector2(clientRect.X, clientRect.Y));
      KickSprite ks = base.Add(pos, text, NextLayerDepth, "FloatingScore");
      // Zero speed and distance leave nothing for the sprite's own move mode to do. The path comes
      // from the curve controller set below.
      ks.InitModeMoveAndFadeToFinish(
        Vector2.Zero, // no movepeed
        Vector2.Zero, // move distance
        bonusFadeIncrement, bonusFadeDelay,
        bonusInitialFadeDelay, bonusInitialMoveDelay);
      ks.MoveController = mc;
      // Set on the sprite after creation, so it overrides the shared currentSpriteFont for this
      // popup only.
      ks.SpriteFont = RandomSize24Font;
    }

    // bonuses that DO have "ALIEN STORM" written during them - so DO NOT to draw with  KickSprite.SwayUpAndPulse() 
    // and which use Bezier MoveController
    void AddMegaBonusScore
(Vector2 pos, string text) {
      // Perform popout alien visually here
      gameLevelManager.PopOutAlien.Start(null, true);

      // Same path as AddBonusScore, but slower (300), with a fade increment of 2 and a random 48pt
      // font. It also starts the pop-out alien above.
      int rndNum;
      QuadBezierCurveController mc = curvePool.New("FloatingScore MC");
      mc.Init(megaBonusMoveSpeed, false);
      rndNum = rnd.Next(100);

      mc.AddWayPoint(new Vector2(pos.X, pos.Y));
      mc.AddWayPoint(new Vector2(pos.X - (pos.X - clientRect.X) / 2 + rndNum, (pos.Y - 50) + rndNum));
      mc.AddWayPoint(new Vector2(clientRect.X, clientRect.Y));
      KickSprite ks = base.Add(pos, text, NextLayerDepth, "FloatingScore");
      ks.InitModeMoveAndFadeToFinish(
        Vector2.Zero, // no movepeed
        Vector2.Zero, // move distance
        megaBonusFadeIncrement, megaBonusFadeDelay,
        megaBonusInitialFadeDelay, megaBonusInitialMoveDelay);
      ks.MoveController = mc;
      ks.SpriteFont = RandomSize48Font;
    }

    // mega bonus score with no alien to show so text appears more towards the centre
    void AddMegaBonusScoreNoAlien
(Vector2 pos, string text) {
      // Identical to AddMegaBonusScore except that it does not start the pop-out alien. Its
      // callers pass a screen-centred position as the start of the curve.
      int rndNum;
      QuadBezierCurveController mc = curvePool.New("FloatingScore MC");
      mc.Init(megaBonusMoveSpeed, false);
      rndNum = rnd.Next(100);

      mc.AddWayPoint(new Vector2(pos.X, pos.Y));
      mc.AddWayPoint(new Vector2(pos.X - (pos.X - clientRect.X) / 2 + rndNum, (pos.Y - 50) + rndNum));
      mc.AddWayPoint(new Vector2(clientRect.X, clientRect.Y));
      KickSprite ks = base.Add(pos, text, NextLayerDepth, "FloatingScore");
      ks.InitModeMoveAndFadeToFinish(
        Vector2.Zero, // no movepeed
        Vector2.Zero, // move distance
        megaBonusFadeIncrement, megaBonusFadeDelay,
        megaBonusInitialFadeDelay, megaBonusInitialMoveDelay);
      ks.MoveController = mc;
      ks.SpriteFont = RandomSize48Font;
    }

    public void AddSideSplitterBonus(Vector2 pos1, Vector2 pos2, int playerIndex) {
      // Worked example: with a chain of 3, the score is 3 × SideSplitterBonus and three popups
      // appear: the name, "x3", and "+score". With a chain of 1, two popups show the name and
      // "+SideSplitterBonus". With a chain of 5, 10, 15 and so on, the mega branch is taken.
      int score;
      // Third line, 24 below pos2, for the "+score" popup in the chained branch.
      Vector2 pos3 = new Vector2(pos2.X, pos2.Y + 24);
      if (playerIndex != -1) {
        score = ScoreValues.SideSplitterBonus * sideSplitterChains[playerIndex];
      }
      else {
        score = ScoreValues.SideSplitterBonus;
      }
      // Play here
      ((Game1)theGame).SoundManager.PlaySplitterBonusSound();

      // && binds tighter than ||, so this reads as (a real player with a chain below 2) or (no
      // player). Both cases show the name and a single "+score" line.
      if (playerIndex != -1 && sideSplitterChains[playerIndex] < 2 || playerIndex == -1) {
        AddBonusScore(pos1, ScoreValues.SideSplitterString);
        SetString("+{0}", score);
        AddBonusScore(pos2, sbBuffer.ToString());
      }
      else if (playerIndex != -1 && sideSplitterChains[playerIndex] % 5 == 0) {
        // Moved 30 down so that the larger 48pt text clears the name line.
        AddMegaSideSplitterBonus(pos1, new Vector2(pos2.X, pos2.Y + 30f), playerIndex);
      }
      else {
        AddBonusScore(pos1, ScoreValues.SideSplitterString);
        SetString("x{0}", sideSplitterChains[playerIndex]);
        AddBonusScore(pos2, sbBuffer.ToString());
        SetString("+{0}", score);
        AddBonusScore(pos3, sbBuffer.ToString());
      }
      ((Game1)theGame).GameplayStateManager.AddScore(score, playerIndex);
    }

    public void AddNewHighScoreMessage(int playerIndex) {
      // Centres "<name> NEW HIGHSCORE!" on the viewport and sends it along the no-alien mega
      // curve. No score is added.
      string playerName = ((Game1)theGame).Players.GetPlayerNameForIndex(playerIndex);
      // Play jewel sound
      ((Game1)theGame).SoundManager.PlayNewHighScoreSound();
      // Player name
      ConcatStrings(playerName, " NEW HIGHSCORE!");
      Viewport viewport = theGame.GraphicsDevice.Viewport;
      Vector2 canvasDimensions = new Vector2(viewport.Width, viewport.Height);
      // Measured with the yellow 48pt font, while the popup itself gets a random 48pt colour. All
      // five of those fonts share Spacing -12.
      Vector2 textDimensions = size48Fonts[0].MeasureString(sbBuffer);
      // Worked example: on a 1280×720 viewport, text measuring 600×60 starts at (340,330), the
      // top-left corner that centres it.
      Vector2 textPos = new Vector2((canvasDimensions.X - textDimensions.X) / 2, (canvasDimensions.Y - textDimensions.Y) / 2);
      AddMegaBonusScoreNoAlien(textPos, sbBuffer.ToString());
    }

    public void AddOopsMessage(int playerIndex) {
      string playerName = ((Game1)theGame).Players.GetPlayerNameForIndex(playerIndex);
      // Player name
      if (((Game1)theGame).Players.GetNumActivePlayers() > 1) {
        ConcatStrings(playerName, " HIT THE WRONG ALIEN!");
      }
      else {
        SetString("YOU HIT THE WRONG ALIEN!");
      }
      Viewport viewport = theGame.GraphicsDevice.Viewport;
      Vector2 canvasDimensions = new Vector2(viewport.Width, viewport.Height);
      Vector2 textDimensions = size48Fonts[0].MeasureString(sbBuffer);
      Vector2 textPos = new Vector2((canvasDimensions.X - textDimensions.X) / 2, (canvasDimensions.Y - textDimensions.Y) / 2);
      AddMegaBonusScoreNoAlien(textPos, sbBuffer.ToString());
      // Play sound
      ((Game1)theGame).SoundManager.PlayHitWrongInvaderSound();
    }

    /// <summary>
    /// Shows the mega side-splitter title and "+MegaSideSplitterBonus" in 48pt, then credits that
    /// fixed amount regardless of the chain length.
    /// </summary>
    void AddMegaSideSplitterBonus(Vector2 pos1, Vector2 pos2, int playerIndex) {
      // Perform Popout alien
      gameLevelManager.PopOutAlien.Start(null, true);
      // Play here
      ((Game1)theGame).SoundManager.PlayMegaSideSplitterBonusSound();
      AddMegaBonusScore(pos1, ScoreValues.MegaSideSplitterString);
      SetString("+{0}", ScoreValues.MegaSideSplitterBonus);
      AddMegaBonusScore(pos2, sbBuffer.ToString());
      ((Game1)theGame).GameplayStateManager.AddScore(ScoreValues.MegaSideSplitterBonus, playerIndex);
    }

    // Highlighted invader bonus popup
    public void AddHighlightedInvaderBonus(Vector2 pos1, int playerIndex) {
      // Worked example: with a chain of 3, the popup reads "+" followed by 3 ×
      // HighlightedInvaderBonus, and the same product is credited. The chain comes from the
      // HighlightedInvaderChain property.
      SetString("+{0}", ScoreValues.HighlightedInvaderBonus * highlightedInvaderChain);
      AddMegaBonusScore(pos1, sbBuffer.ToString());
      ((Game1)theGame).GameplayStateManager.AddScore(ScoreValues.HighlightedInvaderBonus * highlightedInvaderChain, playerIndex);
    }

    /// <summary>
    /// Besides the mega popups and the score, it triggers the invader effect at slot NumID - 1 at
    /// invader.Middle. NumID must therefore be 1 or more and within arrInvaderEffects.
    /// </summary>
    public void AddSideSplitterFinish(Vector2 pos1, Vector2 pos2, int playerIndex, InvaderSprite invader) {
      // Perform Popout alien
      gameLevelManager.PopOutAlien.Start(null, true);
      // Play here
      ((Game1)theGame).SoundManager.PlaySideSplitterFinishBonusSound();
      AddMegaBonusScore(pos1, ScoreValues.SideSplitterFinishString);
      SetString("+{0}", ScoreValues.SideSplitterFinishBonus);
      AddMegaBonusScore(pos2, sbBuffer.ToString());
      ((Game1)theGame).GameplayStateManager.AddScore(ScoreValues.SideSplitterFinishBonus, playerIndex);
      // Trigger a completion effect
      gameLevelManager.arrInvaderEffects[invader.NumID - 1].Trigger(invader.Middle);
    }

    public void AddSideGunFinish(Vector2 pos1, Vector2 pos2, int playerIndex) {
      // Perform Popout alien
      gameLevelManager.PopOutAlien.Start(null, true);
      // Play here
      ((Game1)theGame).SoundManager.PlaySideGunFinishBonusSound();
      AddMegaBonusScore(pos1, ScoreValues.SideGunFinishString);
      SetString("+{0}", ScoreValues.SideGunFinishBonus);
      AddMegaBonusScore(pos2, sbBuffer.ToString());
      ((Game1)theGame).GameplayStateManager.AddScore(ScoreValues.SideGunFinishBonus, playerIndex);
    }

    public void AddSharpShooterBonus(Vector2 pos1, Vector2 pos2, int playerIndex) {
      // Perform Popout alien
      gameLevelManager.PopOutAlien.Start(null, true);
      // Play here
      ((Game1)theGame).SoundManager.PlaySharpShooterBonusSound();
      // Uses the 24pt bonus popups, not the mega ones, even though it starts the pop-out alien.
      AddBonusScore(pos1, ScoreValues.SharpShooterString);
      SetString("+{0}", ScoreValues.SharpShooterBonus);
      AddBonusScore(pos2, sbBuffer.ToString());
      ((Game1)theGame).GameplayStateManager.AddScore(ScoreValues.SharpShooterBonus, playerIndex);
    }

    public void AddPingPongBonus(Vector2 pos1, Vector2 pos2, int playerIndex) {
      // Perform Popout alien
      gameLevelManager.PopOutAlien.Start(null, true);
      // Play here
      ((Game1)theGame).SoundManager.PlayPingPongBonusSound();
      AddBonusScore(pos1, ScoreValues.PingPongString);
      SetString("+{0}", ScoreValues.PingPongBonus);
      AddBonusScore(pos2, sbBuffer.ToString());
      ((Game1)theGame).GameplayStateManager.AddScore(ScoreValues.PingPongBonus, playerIndex);
    }

    public void AddBonusBallBlasterBonus(Vector2 pos1, Vector2 pos2, int playerIndex) {
      // Play here
      ((Game1)theGame).SoundManager.PlayBonusBallBlasterSound();
      // A chain that is a multiple of 5 switches to the mega popup and returns early. Unlike the
      // UFO and side-splitter paths, this branch adds no chained score.
      if (playerIndex != -1 && bonusBallBlasterChains[playerIndex] % 5 == 0) {
        gameLevelManager.PopOutAlien.Start(null, true);
        AddMegaBonusBallBlasterBonus(pos1, new Vector2(pos2.X, pos2.Y + 30f), playerIndex);
        return;
      }
      // With playerIndex -1 neither branch runs, so only the sound plays: no popup and no score.
      if (playerIndex != -1) {
        int score;
        Vector2 pos3 = new Vector2(pos2.X, pos2.Y + 24);
        // Every non-mega hit shows three lines. For example, a chain of 2 shows the name, "x2" and
        // "+" followed by 2 × BonusBallBlasterBonus.
        score = ScoreValues.BonusBallBlasterBonus * bonusBallBlasterChains[playerIndex];
        AddBonusScore(pos1, ScoreValues.BonusBallBlasterString);
        SetString("x{0}", bonusBallBlasterChains[playerIndex]);
        AddBonusScore(pos2, sbBuffer.ToString());
        SetString("+{0}", score);
        AddBonusScore(pos3, sbBuffer.ToString());
        ((Game1)theGame).GameplayStateManager.AddScore(score, playerIndex);
      }
    }

    void AddMegaBonusBallBlasterBonus(Vector2 pos1, Vector2 pos2, int playerIndex) {
      // Perform Popout alien
      gameLevelManager.PopOutAlien.Start(null, true);
      // Play here
      ((Game1)theGame).SoundManager.PlayMegaBonusBallBlasterBonusSound();
      AddMegaBonusScore(pos1, ScoreValues.MegaBonusBallBlasterString);
      SetString("+{0}", ScoreValues.MegaBonusBallBlasterBonus);
      AddMegaBonusScore(pos2, sbBuffer.ToString());
      ((Game1)theGame).GameplayStateManager.AddScore(ScoreValues.MegaBonusBallBlasterBonus, playerIndex);
    }

    /// <summary>
    /// Follows the same branching as AddSideSplitterBonus, using the UFO chain and strings.
    /// </summary>
    public void AddUfoBonus(Vector2 pos1, Vector2 pos2, int playerIndex) {
      // Play here
      ((Game1)theGame).SoundManager.PlayUFOBonusSound();
      int score;
      Vector2 pos3 = new Vector2(pos2.X, pos2.Y + 24);
      if (playerIndex != -1) {
        score = ScoreValues.UfoBlasterBonus * ufoBlasterChains[playerIndex];
      }
      else {
        score = ScoreValues.UfoBlasterBonus;
      }

      if (playerIndex != -1 && ufoBlasterChains[playerIndex] < 2 || playerIndex == -1) {
        AddBonusScore(pos1, ScoreValues.UfoBlasterString);
        SetString("+{0}", score);
        AddBonusScore(pos2, sbBuffer.ToString());
      }
      else if (playerIndex != -1 && ufoBlasterChains[playerIndex] % 5 == 0) {
        AddMegaUfoBlasterBonus(pos1, new Vector2(pos2.X, pos2.Y + 30f), playerIndex);
      }
      else {
        AddBonusScore(pos1, ScoreValues.UfoBlasterString);
        SetString("x{0}", ufoBlasterChains[playerIndex]);
        AddBonusScore(pos2, sbBuffer.ToString());
        SetString("+{0}", score);
        AddBonusScore(pos3, sbBuffer.ToString());
      }
      ((Game1)theGame).GameplayStateManager.AddScore(score, playerIndex);
    }

    void AddMegaUfoBlasterBonus(Vector2 pos1, Vector2 pos2, int playerIndex) {
      // Play here
      ((Game1)theGame).SoundManager.PlayMegaUfoBlasterBonusSound();
      AddMegaBonusScore(pos1, ScoreValues.MegaUfoBlasterString);
      SetString("+{0}", ScoreValues.MegaUfoBlasterBonus);
      AddMegaBonusScore(pos2, sbBuffer.ToString());
      ((Game1)theGame).GameplayStateManager.AddScore(ScoreValues.MegaUfoBlasterBonus, playerIndex);
    }

    /// <summary>
    /// The label comes from PowerupManager.PowerupString, and no sound is played here.
    /// </summary>
    public void AddPowerupBonus(Vector2 pos1, Vector2 pos2, int playerIndex) {
      AddBonusScore(pos1, gameLevelManager.PowerupManager.PowerupString);
      SetString("+{0}", ScoreValues.PowerupBonus);
      AddBonusScore(pos2, sbBuffer.ToString());
      ((Game1)theGame).GameplayStateManager.AddScore(ScoreValues.PowerupBonus, playerIndex);
    }

    /// <summary>
    /// Announcement only, shown with the mega curve and the pop-out alien. No score is added.
    /// </summary>
    public void AddPlasmaBonusMessage(Vector2 pos) {
      ((Game1)theGame).SoundManager.PlayBonusLevelNextSound();
      AddMegaBonusScore(pos, "BLASTER BONUS LEVEL!");
    }

    public void AddInvaderBonusMessage(Vector2 pos) {
      ((Game1)theGame).SoundManager.PlayBonusLevelNextSound();
      AddMegaBonusScore(pos, "SKILL-SHOT BONUS LEVEL!");
    }

    /// <summary>
    /// Shows the powerdown label alone, with no sound and no score.
    /// </summary>
    public void AddPowerdownMessage(Vector2 pos1) {
      AddBonusScore(pos1, gameLevelManager.PowerupManager.PowerdownString);
    }

    public void AddBounceBonus(Vector2 pos1, Vector2 pos2, int playerIndex) {
      // Same fallback as AddInvaderScore, so a bounce hit from a bullet without an owner still
      // credits the bounce-bullet player.
      int plyToScoreFor = playerIndex;
      if (plyToScoreFor == -1) { // if PB is terminated beyond its timeout, it may be alive still but shot bullet's playerIndex will be == -1;
        plyToScoreFor = gameLevelManager.PowerupManager.BounceBulletPlayerIndex;
      }

      // Perform Popout alien
      gameLevelManager.PopOutAlien.Start(null, true);
      // Play here
      ((Game1)theGame).SoundManager.PlayBounceBonusSound();
      AddBonusScore(pos1, ScoreValues.BounceString);
      SetString("+{0}", ScoreValues.BounceBonus);
      AddBonusScore(pos2, sbBuffer.ToString());
      ((Game1)theGame).GameplayStateManager.AddScore(ScoreValues.BounceBonus, plyToScoreFor);
    }

    public void AddRocketBonus(Vector2 pos1, Vector2 pos2, int playerIndex) {
      // Perform Popout alien
      gameLevelManager.PopOutAlien.Start(null, true);
      // Play here
      ((Game1)theGame).SoundManager.PlayRocketBonusSound();
      AddBonusScore(pos1, ScoreValues.RocketString);
      SetString("+{0}", ScoreValues.RocketBonus);
      AddBonusScore(pos2, sbBuffer.ToString());
      ((Game1)theGame).GameplayStateManager.AddScore(ScoreValues.RocketBonus, playerIndex);
    }

    public void AddSideRocketBonus(Vector2 pos1, Vector2 pos2, int playerIndex) {
      // Perform Popout alien
      gameLevelManager.PopOutAlien.Start(null, true);
      // Play here
      ((Game1)theGame).SoundManager.PlaySideRocketBonusSound();
      AddBonusScore(pos1, ScoreValues.SideRocketString);
      SetString("+{0}", ScoreValues.SideRocketBonus);
      AddBonusScore(pos2, sbBuffer.ToString());
      ((Game1)theGame).GameplayStateManager.AddScore(ScoreValues.SideRocketBonus, playerIndex);
    }

    public void AddRewindHitBonus(Vector2 pos1, Vector2 pos2, int playerIndex) {
      // Perform Popout alien
      gameLevelManager.PopOutAlien.Start(null, true);
      // Play here
      ((Game1)theGame).SoundManager.PlayRewindHitBonusSound();
      AddBonusScore(pos1, ScoreValues.RewindHitString);
      SetString("+{0}", ScoreValues.RewindHitBonus);
      AddBonusScore(pos2, sbBuffer.ToString());
      ((Game1)theGame).GameplayStateManager.AddScore(ScoreValues.RewindHitBonus, playerIndex);
    }

    public void AddDiveBomberHitBonus(Vector2 pos1, Vector2 pos2, int playerIndex) {
      // Perform Popout alien
      gameLevelManager.PopOutAlien.Start(null, true);
      AddBonusScore(pos1, ScoreValues.DiveBomberHitString);
      SetString("+{0}", ScoreValues.DiveBomberHitBonus);
      AddBonusScore(pos2, sbBuffer.ToString());
      ((Game1)theGame).GameplayStateManager.AddScore(ScoreValues.DiveBomberHitBonus, playerIndex);
    }

    public void AddBounceFinishBonus(Vector2 pos1, Vector2 pos2, int playerIndex) {
      // Same owner fallback as AddBounceBonus, shown with mega 48pt popups.
      int plyToScoreFor = playerIndex;
      if (plyToScoreFor == -1) { // if PB is terminated beyond its timeout, it may be alive still but shot bullet's playerIndex will be == -1;
        plyToScoreFor = gameLevelManager.PowerupManager.BounceBulletPlayerIndex;
      }

      // Perform Popout alien
      gameLevelManager.PopOutAlien.Start(null, true);
      // Play here
      ((Game1)theGame).SoundManager.PlayBounceFinishBonusSound();
      AddMegaBonusScore(pos1, ScoreValues.BounceFinishString);
      SetString("+{0}", ScoreValues.BounceFinishBonus);
      AddMegaBonusScore(pos2, sbBuffer.ToString());
      ((Game1)theGame).GameplayStateManager.AddScore(ScoreValues.BounceFinishBonus, plyToScoreFor);
    }

    /// <summary>
    /// Hands a finished sprite's curve controller back to the pool so it can be reused. Sprites
    /// created through the Add override get no controller here, so they skip the return.
    /// </summary>
    protected override void IsFinishedCallback(KickSprite ks) {
      // store QuadBezierCurveController
      if (ks.MoveController != null) {
        curvePool.Return(ks.MoveController as QuadBezierCurveController);
      }
    }

    /// <summary>
    /// Text-only sprites, so there is no texture.
    /// </summary>
    public override Texture2D Texture { get { return null; } }

    public override SpriteFont SpriteFont {
      get {
        return currentSpriteFont;
      }
    }

    /// <summary>
    /// The sheet and frame dimensions stay (0,0); this class never changes them.
    /// </summary>
    public override Point FrameDimensions {
      get {
        return frameDimensions;
      }
    }

    public override int NumFramesToAnimate {
      get {
        return numFramesToAnimate;
      }
    }

    public override Point SheetDimensions {
      get {
        return sheetDimensions;
      }
    }

    /// <summary>
    /// ContentManager returns the same cached SpriteFont for a repeated asset name, so the arrays
    /// below share objects with these fields, so the later Spacing writes must match: the 48pt
    /// fonts stay at -12.
    /// </summary>
    public override void LoadContent() {
      // fonts
      standardScoreFont1 = theGame.Content.Load<SpriteFont>(@"fonts\FontYellow16");
      // A negative Spacing pulls the glyphs closer together: -8 for 16pt, -9 for 24pt and -12 for
      // 48pt.
      standardScoreFont1.Spacing = -8f;
      standardScoreFont2 = theGame.Content.Load<SpriteFont>(@"fonts\FontOrange16");
      standardScoreFont2.Spacing = -8f;
      standardScoreFont3 = theGame.Content.Load<SpriteFont>(@"fonts\FontGreen16");
      standardScoreFont3.Spacing = -8f;
      bonusOrangeFont = theGame.Content.Load<SpriteFont>(@"fonts\FontOrange24");
      bonusOrangeFont.Spacing = -9f;
      bonusYellowFont = theGame.Content.Load<SpriteFont>(@"fonts\FontYellow24");
      bonusYellowFont.Spacing = -9f;
      bonusGreenFont = theGame.Content.Load<SpriteFont>(@"fonts\FontGreen24");
      bonusGreenFont.Spacing = -9f;
      megaBonusOrangeFont = theGame.Content.Load<SpriteFont>(@"fonts\FontOrange48");
      megaBonusOrangeFont.Spacing = -12f;
      megaBonusYellowFont = theGame.Content.Load<SpriteFont>(@"fonts\FontYellow48");
      megaBonusYellowFont.Spacing = -12f;
      megaBonusGreenFont = theGame.Content.Load<SpriteFont>(@"fonts\FontGreen48");
      megaBonusGreenFont.Spacing = -12f;

      // The yellow, green and orange entries resolve to the same cached objects as the standard
      // and bonus fields above, so the loop's -8 agrees with them. Red and blue are loaded only
      // here.
      size16Fonts[0] = theGame.Content.Load<SpriteFont>(@"fonts\FontYellow16");
      size16Fonts[1] = theGame.Content.Load<SpriteFont>(@"fonts\FontGreen16");
      size16Fonts[2] = theGame.Content.Load<SpriteFont>(@"fonts\FontRed16");
      size16Fonts[3] = theGame.Content.Load<SpriteFont>(@"fonts\FontBlue16");
      size16Fonts[4] = theGame.Content.Load<SpriteFont>(@"fonts\FontOrange16");
      for (int i = 0; i < numColouredFonts; i++) {
        size16Fonts[i].Spacing = -8f;
      }

      // As with 16pt, the yellow, green and orange entries are shared with the bonus fields, which
      // also use -9.
      size24Fonts[0] = theGame.Content.Load<SpriteFont>(@"fonts\FontYellow24");
      size24Fonts[1] = theGame.Content.Load<SpriteFont>(@"fonts\FontGreen24");
      size24Fonts[2] = theGame.Content.Load<SpriteFont>(@"fonts\FontRed24");
      size24Fonts[3] = theGame.Content.Load<SpriteFont>(@"fonts\FontBlue24");
      size24Fonts[4] = theGame.Content.Load<SpriteFont>(@"fonts\FontOrange24");
      for (int i = 0; i < numColouredFonts; i++) {
        size24Fonts[i].Spacing = -9f;
      }

      size48Fonts[0] = theGame.Content.Load<SpriteFont>(@"fonts\FontYellow48");
      size48Fonts[1] = theGame.Content.Load<SpriteFont>(@"fonts\FontGreen48");
      size48Fonts[2] = theGame.Content.Load<SpriteFont>(@"fonts\FontRed48");
      size48Fonts[3] = theGame.Content.Load<SpriteFont>(@"fonts\FontBlue48");
      size48Fonts[4] = theGame.Content.Load<SpriteFont>(@"fonts\FontOrange48");
      // These are the same font objects as the 48pt mega-bonus fonts above, so they keep -12.
      for (int i = 0; i < numColouredFonts; i++) {
        size48Fonts[i].Spacing = -12f;
      }
    }

    /// <summary>
    /// Fixed at 300 and, together with numFramesToAnimate, only reported to the base class.
    /// </summary>
    public override int AnimateSpeed {
      get {
        return animateSpeed;
      }
    }
  }
}
