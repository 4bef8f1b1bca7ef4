using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace IxsaNia
{
    /// <summary>
    /// Keeps a list of animated strings and drives each one by its mode every frame. Effects are
    /// only ever added, never removed, so each one is updated and drawn until the owner drops this
    /// object.
    /// </summary>
    public class TextEffects
    {
        /// <summary>
        /// EventHandler to fire events
        /// </summary>
        /// <param name="sender">Object that created us</param>
        /// <param name="e">Arguments</param>
        public delegate void TextEffectEventHandler(object sender, EventArgs e);

        /// <summary>
        /// Indicates that Zoom has completed
        /// </summary>
        public event TextEffectEventHandler ZoomFinishedEvent;

        /// <summary>
        /// Indicates that Rotate has finished
        /// </summary>
        public event TextEffectEventHandler RotateFinishedEvent;

        /// <summary>
        /// Indicates that totally finished rotating
        /// </summary>
        public event TextEffectEventHandler RotateTotalFinishedEvent;

        /// <summary>
        /// Indicates that GrowShrink has completed
        /// </summary>
        public event TextEffectEventHandler ShrinkCompleteEvent;

        /// <summary>
        /// Occurs when grow has completed
        /// </summary>
        public event TextEffectEventHandler GrowCompleteEvent;

        /// <summary>
        /// List of all text effects being processed
        /// </summary>
        private List<TextEffect> lstEffects;

        /// <summary>
        /// Represents the game
        /// </summary>
        private Game theGame;

        /// <summary>
        /// Class to process text effects defined below.
        /// </summary>
        /// <param name="theGame">The game class that contains the global visual area</param>
        public TextEffects(Game theGame)
        {
            this.theGame = theGame;
            // The capacity of 20 only presizes the list; more effects can still be added.
            lstEffects = new List<TextEffect>(20);
        }

        #region Initialization
        /// <summary>
        /// Performs normal initializations
        /// </summary>
        /// <param name="te">The te.</param>
        /// <param name="spriteFont">The sprite font.</param>
        /// <param name="message">The message.</param>
        /// <param name="pos">The pos.</param>
        /// <param name="layerDepth">The layer depth.</param> 
        private void InitNormal(TextEffect te, SpriteFont spriteFont, string message, Vector2 pos, float layerDepth)
        {
            // Every effect starts at scale 1 and at the given position. The zoom and grow-shrink
            // init steps that follow may overwrite scale and pos.
            te.scale = 1.0f;
            te.spriteFont = spriteFont;
            te.message = message;
            // origPos keeps the caller's position so that each scaled position is worked out from
            // it, not from the last frame's scaled value.
            te.origPos = pos;
            te.pos = pos;
            te.layerDepth = layerDepth;
        }

        /// <summary>
        /// Initializes the rotate.
        /// </summary>
        /// <param name="te">The te.</param>
        /// <param name="rotateTime">The rotate time in seconds from (0 to 360) degress or (360 to 0) degrees.</param>
        /// <param name="rotateTotalTime">The rotate total time.</param>
        /// <param name="rotateClockwise">If set to <c>true</c> [rotate clockwise].</param>
        /// <param name="smoothStepRotate">If set to <c>true</c> [smooth step rotate].</param>
        private void InitRotate(TextEffect te, float rotateTime, float rotateTotalTime, bool rotateClockwise, bool smoothStepRotate)
        {
            // Both rotation timers start at zero. rotateTime is the length of one full turn and
            // rotateTotalTime is how long turning goes on in all, so the text turns until a full
            // turn ends after the total has passed.
            te.rotateTimeElapsed = 0;
            te.rotateTime = rotateTime;
            te.rotateTotalTime = rotateTotalTime;
            te.rotateTotalTimeElapsed = 0;
            te.rotateClockwise = rotateClockwise;
            // Rotation begins at 0 even for counter-clockwise text. The first UpdateRotate then
            // sets the angle from the elapsed time, so on that first frame a counter-clockwise
            // effect shows close to 360 degrees.
            te.rotation = 0.0f;
            te.smoothStepRotate = smoothStepRotate;
            te.isFinishedRotating = false;
        }

        /// <summary>
        /// Initializes the grow shrink.
        /// </summary>
        /// <param name="te">The te.</param>
        /// <param name="growZoomTime">The grow zoom time.</param>
        /// <param name="growEndZoom">The grow end zoom.</param>
        /// <param name="smoothStepGrow">If set to <c>true</c> [smooth step grow].</param>
        private void InitGrowShrink(TextEffect te, float growZoomTime, float growEndZoom, bool smoothStepGrow)
        {
        
            // A grow-shrink always begins by growing, from scale 1 toward growEndZoom, then swaps
            // direction every growZoomTime seconds.
            te.growZoomTime = growZoomTime;
            te.growZoomTimeElapsed = 0;
            // growStartZoom is fixed at 1 here. The shrink half returns the text to this value,
            // not to any earlier zoom level.
            te.growStartZoom = 1.0f;
            // This resets scale to 1. When it runs after InitZoom, it overwrites the startZoom
            // scale that InitZoom set.
            te.scale = 1.0f;
            te.growEndZoom = growEndZoom;
            te.isGrowing = true;
            te.smoothStepGrow = smoothStepGrow;
        }

        /// <summary>
        /// Initializes the zoom.
        /// </summary>
        /// <param name="te">The te.</param>
        /// <param name="zoomTime">The zoom time.</param>
        /// <param name="startZoom">The start zoom.</param>
        /// <param name="endZoom">The end zoom.</param>
        /// <param name="smoothStepZoom">If set to <c>true</c> [smooth step zoom].</param>
        private void InitZoom(TextEffect te, float zoomTime, float startZoom, float endZoom, bool smoothStepZoom)
        {
            te.zoomTime = zoomTime;
            te.zoomTimeElapsed = 0;
            te.startZoom = startZoom;
            // scale must hold startZoom before GetScaledPos runs, because that method reads
            // te.scale.
            te.scale = startZoom;
            te.endZoom = endZoom;
            te.smoothStepZoom = smoothStepZoom;
            // This uses the viewport size, so the graphics device must already exist when a zoom
            // effect is added.
            te.pos = GetScaledPos(te);
        }
        #endregion Initialization

        #region Public methods
        /// <summary>
        /// Adds the normal - simple text displayed in the middle of the screen
        /// </summary>
        /// <param name="spriteFont">The sprite font.</param>
        /// <param name="message">The message.</param>
        /// <param name="pos">The pos.</param>
        /// <param name="layerDepth">The layer depth.</param>
        public void AddNormal(SpriteFont spriteFont, string message, Vector2 pos, float layerDepth)
        {
            TextEffect te = new TextEffect();
            InitNormal(te, spriteFont, message, pos, layerDepth);

            // Normal mode has no case in Update, so the text is drawn at a fixed position, scale 1
            // and no rotation.
            te.mode = eModes.Normal;
            lstEffects.Add(te);
        }

        /// <summary>
        /// Adds the rotate - simple text that rotates once or more
        /// </summary>
        /// <param name="spriteFont">The sprite font.</param>
        /// <param name="message">The message.</param>
        /// <param name="pos">The pos.</param>
        /// <param name="layerDepth">The layer depth.</param>
        /// <param name="rotateTime">The rotate time in seconds from (0 to 360) degress or (360 to 0) degrees.</param>
        /// <param name="rotateTotalTime">The rotate total time.</param>
        /// <param name="rotateClockwise">If set to <c>true</c> [rotate clockwise].</param>
        /// <param name="smoothStepRotate">If set to <c>true</c> [smooth step rotate].</param>
        public void AddRotate(SpriteFont spriteFont, string message, Vector2 pos, float layerDepth, float rotateTime,
                              float rotateTotalTime, bool rotateClockwise, bool smoothStepRotate)
        {
            TextEffect te = new TextEffect();
            InitNormal(te, spriteFont, message, pos, layerDepth);
            InitRotate(te, rotateTime, rotateTotalTime, rotateClockwise, smoothStepRotate);

            te.mode = eModes.Rotate;
            lstEffects.Add(te);
        }

        /// <summary>
        /// Adds the grow shrink - simple text that grows and shrinks once or more
        /// </summary>
        /// <param name="spriteFont">The sprite font.</param>
        /// <param name="message">The message.</param>
        /// <param name="pos">The pos.</param>
        /// <param name="layerDepth">The layer depth.</param>
        /// <param name="growZoomTime">The grow zoom time in seconds..</param>
        /// <param name="growEndZoom">The grow end zoom.</param>
        /// <param name="smoothStepGrow">If set to <c>true</c> [smooth step grow].</param>
        public void AddGrowShrink(SpriteFont spriteFont, string message, Vector2 pos, float layerDepth, float growZoomTime, float growEndZoom, bool smoothStepGrow)
        {
            TextEffect te = new TextEffect();
            InitNormal(te, spriteFont, message, pos, layerDepth);
            InitGrowShrink(te, growZoomTime, growEndZoom, smoothStepGrow);

            te.mode = eModes.GrowShrink;
            lstEffects.Add(te);
        }

        /// <summary>
        /// Adds the zoom - simple text that zooms in and out from its current position
        /// </summary>
        /// <param name="spriteFont">The sprite font.</param>
        /// <param name="message">The message.</param>
        /// <param name="pos">The pos.</param>
        /// <param name="layerDepth">The layer depth.</param>
        /// <param name="zoomTime">The zoom time.</param>
        /// <param name="startZoom">The start zoom.</param>
        /// <param name="endZoom">The end zoom.</param>
        /// <param name="smoothStepZoom">If set to <c>true</c> [smooth step zoom].</param>
        public void AddZoom(SpriteFont spriteFont, string message, Vector2 pos, float layerDepth, float zoomTime,
                            float startZoom, float endZoom, bool smoothStepZoom)
        {
            TextEffect te = new TextEffect();
            InitNormal(te, spriteFont, message, pos, layerDepth);
            InitZoom(te, zoomTime, startZoom, endZoom, smoothStepZoom);

            te.mode = eModes.Zoom;
            lstEffects.Add(te);
        }

        /// <summary>
        /// Adds the zoom rotate - simple text that zooms in, and then zooms out then rotates
        /// </summary>
        /// <param name="spriteFont">The sprite font.</param>
        /// <param name="message">The message.</param>
        /// <param name="pos">The pos.</param>
        /// <param name="layerDepth">The layer depth.</param>
        /// <param name="zoomTime">The zoom time.</param>
        /// <param name="startZoom">The start zoom.</param>
        /// <param name="endZoom">The end zoom.</param>
        /// <param name="rotateTime">The rotate time in seconds from (0 to 360) degress or (360 to 0) degrees.</param>
        /// <param name="rotateTotalTime">The rotate total time.</param>
        /// <param name="rotateClockwise">If set to <c>true</c> [rotate clockwise].</param>
        /// <param name="smoothStepZoom">If set to <c>true</c> [smooth step zoom].</param>
        /// <param name="smoothStepRotate">If set to <c>true</c> [smooth step rotate].</param>
        public void AddZoomRotate(SpriteFont spriteFont, string message, Vector2 pos, float layerDepth, float zoomTime, float startZoom, float endZoom,
                                        float rotateTime, float rotateTotalTime, bool rotateClockwise, bool smoothStepZoom, bool smoothStepRotate)
        {
            TextEffect te = new TextEffect();
            InitNormal(te, spriteFont, message, pos, layerDepth);
            InitZoom(te, zoomTime, startZoom, endZoom, smoothStepZoom);
            // Zoom and rotation run together each frame (see UpdateZoomRotate), so both are set up
            // here.
            InitRotate(te, rotateTime, rotateTotalTime, rotateClockwise, smoothStepRotate);

            te.mode = eModes.ZoomRotate;
            lstEffects.Add(te);
        }

        /// <summary>
        /// Adds the zoom rotate grow shrink - simple text that zooms, rotates and grows shrinks
        /// </summary>
        /// <param name="spriteFont">The sprite font.</param>
        /// <param name="message">The message.</param>
        /// <param name="pos">The pos.</param>
        /// <param name="layerDepth">The layer depth.</param>
        /// <param name="zoomTime">The zoom time.</param>
        /// <param name="startZoom">The start zoom.</param>
        /// <param name="endZoom">The end zoom.</param>
        /// <param name="rotateTime">The rotate time in seconds from (0 to 360) degress or (360 to 0) degrees.</param>
        /// <param name="rotateTotalTime">The rotate total time.</param>
        /// <param name="rotateClockwise">If set to <c>true</c> [rotate clockwise].</param>
        /// <param name="growZoomTime">The grow zoom time.</param>
        /// <param name="growEndZoom">The grow end zoom.</param>
        /// <param name="smoothStepZoom">If set to <c>true</c> [smooth step zoom].</param>
        /// <param name="smoothStepRotate">If set to <c>true</c> [smooth step rotate].</param>
        /// <param name="smoothStepGrow">If set to <c>true</c> [smooth step grow].</param>
        public void AddZoomRotateGrowShrink(SpriteFont spriteFont, string message, Vector2 pos, float layerDepth, float zoomTime, float startZoom, float endZoom,
                                        float rotateTime, float rotateTotalTime, bool rotateClockwise, float growZoomTime,
                                        float growEndZoom, bool smoothStepZoom, bool smoothStepRotate, bool smoothStepGrow)
        {
            TextEffect te = new TextEffect();
            InitNormal(te, spriteFont, message, pos, layerDepth);
            InitZoom(te, zoomTime, startZoom, endZoom, smoothStepZoom);
            InitRotate(te, rotateTime, rotateTotalTime, rotateClockwise, smoothStepRotate);
            // InitGrowShrink runs last and sets scale back to 1. The first frame's UpdateZoom sets
            // scale from startZoom again, since grow-shrink does not start until zoom and rotation
            // are both done.
            InitGrowShrink(te, growZoomTime, growEndZoom, smoothStepGrow);

            te.mode = eModes.ZoomRotateGrowShrink;
            lstEffects.Add(te);
        }

        /// <summary>
        /// Adds the rotate grow shrink - simple text that rotates and grows/shrinks
        /// </summary>
        /// <param name="spriteFont">The sprite font.</param>
        /// <param name="message">The message.</param>
        /// <param name="pos">The pos.</param>
        /// <param name="layerDepth">The layer depth.</param>
        /// <param name="rotateTime">The rotate time in seconds from (0 to 360) degress or (360 to 0) degrees.</param>
        /// <param name="rotateTotalTime">The rotate total time.</param>
        /// <param name="rotateClockwise">If set to <c>true</c> [rotate clockwise].</param>
        /// <param name="growZoomTime">The grow zoom time.</param>
        /// <param name="growEndZoom">The grow end zoom.</param>
        /// <param name="smoothStepRotate">If set to <c>true</c> [smooth step rotate].</param>
        /// <param name="smoothStepGrow">If set to <c>true</c> [smooth step grow].</param>
        public void AddRotateGrowShrink(SpriteFont spriteFont, string message, Vector2 pos, float layerDepth, 
                                        float rotateTime, float rotateTotalTime, bool rotateClockwise, float growZoomTime,
                                        float growEndZoom, bool smoothStepRotate, bool smoothStepGrow)
        {
            TextEffect te = new TextEffect();
            InitNormal(te, spriteFont, message, pos, layerDepth);
            InitRotate(te, rotateTime, rotateTotalTime, rotateClockwise, smoothStepRotate);
            InitGrowShrink(te, growZoomTime, growEndZoom, smoothStepGrow);

            te.mode = eModes.RotateGrowShrink;
            lstEffects.Add(te);
        }

        /// <summary>
        /// Adds the zoom grow shrink - simple text that zooms then grows, shrinks.
        /// </summary>
        /// <param name="spriteFont">The sprite font.</param>
        /// <param name="message">The message.</param>
        /// <param name="pos">The pos.</param>
        /// <param name="layerDepth">The layer depth.</param>
        /// <param name="zoomTime">The zoom time.</param>
        /// <param name="startZoom">The start zoom.</param>
        /// <param name="endZoom">The end zoom.</param>
        /// <param name="growZoomTime">The grow zoom time.</param>
        /// <param name="growEndZoom">The grow end zoom.</param>
        /// <param name="smoothStepZoom">If set to <c>true</c> [smooth step zoom].</param>
        /// <param name="smoothStepGrow">If set to <c>true</c> [smooth step grow].</param>
        public void AddZoomGrowShrink(SpriteFont spriteFont, string message, Vector2 pos, float layerDepth, float zoomTime, float startZoom, float endZoom,
                                        float growZoomTime, float growEndZoom, bool smoothStepZoom, bool smoothStepGrow)
        {
            TextEffect te = new TextEffect();
            InitNormal(te, spriteFont, message, pos, layerDepth);
            InitZoom(te, zoomTime, startZoom, endZoom, smoothStepZoom);
            // InitGrowShrink also sets scale back to 1 here. The first UpdateZoom sets the zoom
            // scale again before anything is drawn.
            InitGrowShrink(te, growZoomTime, growEndZoom, smoothStepGrow);

            te.mode = eModes.ZoomGrowShrink;
            lstEffects.Add(te);
        }

        /// <summary>
        /// Loads the content.
        /// </summary>
        public void LoadContent()
        {
            // Add content here to load as required
        }

        /// <summary>
        /// Draws the specified game time.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        /// <param name="spriteBatch">The sprite batch.</param>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            foreach (TextEffect te in lstEffects)
            {
                // Rotation and scale work around origin, so origin * scale is added to pos to keep
                // the top-left corner at pos. origin stays zero until UpdateRotate measures the
                // text, so modes without rotation scale from the top-left corner.
                spriteBatch.DrawString(te.spriteFont, te.message, te.pos + (te.origin * te.scale), Color.White, te.rotation, te.origin, te.scale, SpriteEffects.None, te.layerDepth);
            }
        }

        /// <summary>
        /// Updates the specified game time.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public void Update(GameTime gameTime)
        {
            // Only Zoom, Rotate and ZoomRotate stop once their animations are done. Grow-shrink
            // modes pulse forever, and combined grow-shrink modes hand over to the pulse instead
            // of stopping.
            foreach (TextEffect te in lstEffects)
            {
                if (te.mode == eModes.Zoom && te.isFinishedZooming)
                {
                    continue;
                }

                if (te.mode == eModes.Rotate && te.isFinishedRotating)
                {
                    continue;
                }

                if (te.mode == eModes.ZoomRotate && te.isFinishedZooming && te.isFinishedRotating)
                {
                    continue;
                }

                switch (te.mode)
                {
                    case eModes.Zoom:
                        {
                            UpdateZoom(gameTime, te);
                            break;
                        }
                    case eModes.GrowShrink:
                        {
                            UpdateGrowShrink(gameTime, te);
                            break;
                        }
                    case eModes.Rotate:
                        {
                            UpdateRotate(gameTime, te);
                            break;
                        }
                    case eModes.ZoomRotate:
                        {
                            UpdateZoomRotate(gameTime, te);
                            break;
                        }
                    case eModes.ZoomRotateGrowShrink:
                        {
                            UpdateZoomRotateGrowShrink(gameTime, te);
                            break;
                        }
                    case eModes.RotateGrowShrink:
                        {
                            UpdateRotateGrowShrink(gameTime, te);
                            break;
                        }
                    case eModes.ZoomGrowShrink:
                        {
                            UpdateZoomGrowShrink(gameTime, te);
                            break;
                        }
                }
            }
        }
        #endregion Public methods

        #region Private methods
        /// <summary>
        /// Updates the rotate grow shrink.  Will update the rotate then the grow shrink.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        /// <param name="te">The te.</param>
        private void UpdateRotateGrowShrink(GameTime gameTime, TextEffect te)
        {
            // Rotation and grow-shrink run one after the other: the pulse starts only after the
            // last full turn is finished.
            if (!te.isFinishedRotating)
            {
                UpdateRotate(gameTime, te);
                return;
            }

            UpdateGrowShrink(gameTime, te);
        }

        /// <summary>
        /// Updates the zoom grow shrink.  Will update the zoom then the grow shrink.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        /// <param name="te">The te.</param>
        private void UpdateZoomGrowShrink(GameTime gameTime, TextEffect te)
        {
            // Zoom comes first. Once isFinishedZooming is set, scale is left entirely to the
            // grow-shrink, which starts again from 1.
            if (!te.isFinishedZooming)
            {
                UpdateZoom(gameTime, te);
                return;
            }

            UpdateGrowShrink(gameTime, te);
        }

        /// <summary>
        /// Updates the zoom rotate grow shrink - updates the zoom rotate then the grow shrink.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        /// <param name="te">The te.</param>
        private void UpdateZoomRotateGrowShrink(GameTime gameTime, TextEffect te)
        {
            // Grow-shrink waits until both the zoom and the rotation are done, whichever takes
            // longer.
            if (!te.isFinishedZooming || !te.isFinishedRotating)
            {
                UpdateZoomRotate(gameTime, te);
                return;
            }

            UpdateGrowShrink(gameTime, te);
        }

        /// <summary>
        /// Updates the zoom rotate - updates the zoom at the same time as the rotation.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        /// <param name="te">The te.</param>
        private void UpdateZoomRotate(GameTime gameTime, TextEffect te)
        {
            if (!te.isFinishedZooming)
            {
                UpdateZoom(gameTime, te);
            }

            if (!te.isFinishedRotating)
            {
                UpdateRotate(gameTime, te);
            }
        }

        /// <summary>
        /// Updates the rotate.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        /// <param name="te">The te.</param>
        private void UpdateRotate(GameTime gameTime, TextEffect te)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // The total timer never resets, so the count of full turns is roughly rotateTotalTime
            // / rotateTime, rounded up to a whole turn.
            te.rotateTimeElapsed += dt;
            te.rotateTotalTimeElapsed += dt;
            // A turn ends only once the timer has passed rotateTime and the angle from the
            // previous frame has reached the end angle, so the last frame of a turn is drawn at
            // the full angle before it wraps.
            if (te.rotateTimeElapsed >= te.rotateTime)
            {
                if (te.rotateClockwise)
                {
                    // Lerp and SmoothStep with an amount of 1 or more reach 360 here. A frame can
                    // overshoot rotateTime slightly; Lerp then goes a little past 360, which still
                    // counts as done.
                    if (MathHelper.ToDegrees(te.rotation) >= 360.0f)
                    {
                        if (RotateFinishedEvent != null)
                            RotateFinishedEvent(this, EventArgs.Empty);

                        te.rotateTimeElapsed = 0;
                        te.rotation = 0.0f;

                        if (te.rotateTotalTimeElapsed >= te.rotateTotalTime)
                        {
                            if (RotateTotalFinishedEvent != null)
                                RotateTotalFinishedEvent(this, EventArgs.Empty);

                            te.isFinishedRotating = true;
                        }
                    }
                }
                else
                {
                    if (MathHelper.ToDegrees(te.rotation) <= 0.0f)
                    {
                        if (RotateFinishedEvent != null)
                            RotateFinishedEvent(this, EventArgs.Empty);

                        te.rotateTimeElapsed = 0;
                        // This sets the restart value in radians (about 57 degrees), but the angle
                        // is worked out again below from the reset timer, so only the test above
                        // ever reads it.
                        te.rotation = 1.0f;

                        if (te.rotateTotalTimeElapsed >= te.rotateTotalTime)
                        {
                            if (RotateTotalFinishedEvent != null)
                                RotateTotalFinishedEvent(this, EventArgs.Empty);

                            // Once this is set the timers stop moving. The last frame keeps the
                            // angle from the moment the timer was reset, which is the start angle
                            // of a turn.
                            te.isFinishedRotating = true;
                        }
                    }
                }
            }

            float angle;

            if (te.rotateClockwise)
            {
                if (te.smoothStepRotate)
                {
                    // SmoothStep eases in and out over the turn. Lerp keeps a constant angular
                    // speed. Both take the same time for one turn.
                    angle = MathHelper.SmoothStep(0.0f, 360.0f, te.rotateTimeElapsed / te.rotateTime);
                }
                else
                {
                    angle = MathHelper.Lerp(0.0f, 360.0f, te.rotateTimeElapsed / te.rotateTime);
                }
            }
            else
            {
                if (te.smoothStepRotate)
                {
                    angle = MathHelper.SmoothStep(360.0f, 0.0f, te.rotateTimeElapsed / te.rotateTime);
                }
                else
                {
                    angle = MathHelper.Lerp(360.0f, 0.0f, te.rotateTimeElapsed / te.rotateTime);
                }
            }

            te.rotation = MathHelper.ToRadians(angle);
            
            // The text is measured every frame so that origin follows the current message. The
            // origin is the unscaled centre, and Draw scales it.
            Vector2 textSize = te.spriteFont.MeasureString(te.message);
            te.origin = textSize / 2.0f;
        }

        /// <summary>
        /// Updates the grow shrink.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        /// <param name="te">The te.</param>
        private void UpdateGrowShrink(GameTime gameTime, TextEffect te)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            te.growZoomTimeElapsed += dt;
            // At each growZoomTime boundary the event for the half just finished fires, then the
            // direction flips. Example: time 0.5 with growEndZoom 2 gives 1 to 2 over 0.5 s, then
            // 2 to 1 over the next 0.5 s, and so on.
            if (te.growZoomTimeElapsed >= te.growZoomTime)
            {
                if (te.isGrowing)
                {
                    if (GrowCompleteEvent != null) 
                        GrowCompleteEvent(this, EventArgs.Empty);
                }
                else
                {
                    if (ShrinkCompleteEvent != null)
                        ShrinkCompleteEvent(this, EventArgs.Empty);

                }
                // Resetting to 0 drops any overshoot past growZoomTime, so each half lasts at
                // least growZoomTime.
                te.growZoomTimeElapsed = 0;
                te.isGrowing = !te.isGrowing;
            }

            if (te.smoothStepGrow)
            {
                if (te.isGrowing)
                {
                    te.scale = MathHelper.SmoothStep(te.growStartZoom, te.growEndZoom, te.growZoomTimeElapsed / te.growZoomTime);
                }
                else
                {
                    te.scale = MathHelper.SmoothStep(te.growEndZoom, te.growStartZoom, te.growZoomTimeElapsed / te.growZoomTime);
                }
            }
            else
            {
                if (te.isGrowing)
                {
                    te.scale = MathHelper.Lerp(te.growStartZoom, te.growEndZoom, te.growZoomTimeElapsed / te.growZoomTime);
                }
                else
                {
                    te.scale = MathHelper.Lerp(te.growEndZoom, te.growStartZoom, te.growZoomTimeElapsed / te.growZoomTime);
                }
            }
                
             // Same sum as GetScaledPos: the screen is scaled about its centre. Example: for
             // 800x600 at scale 2, origPos (100,50) becomes (-400,-300)+(200,100) = (-200,-200).
             Viewport vp = theGame.GraphicsDevice.Viewport;
            Vector2 v1 = new Vector2(vp.Width, vp.Height);
            Vector2 v2 = v1 * te.scale;
            te.pos = (v1 - v2) / 2 + te.origPos * te.scale;
        }

        /// <summary>
        /// Updates the zoom.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        /// <param name="te">The te.</param>
        private void UpdateZoom(GameTime gameTime, TextEffect te)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
            te.zoomTimeElapsed += dt;
            // Elapsed time is clamped to zoomTime so the last frame lands exactly on endZoom. The
            // event fires on that one frame only, because Update skips finished zoom modes and the
            // combined modes stop calling UpdateZoom.
            if (te.zoomTimeElapsed >= te.zoomTime)
            {
                if (ZoomFinishedEvent != null)
                    ZoomFinishedEvent(this, EventArgs.Empty);

                te.zoomTimeElapsed = te.zoomTime;
                te.isFinishedZooming = true;
            }

            if (te.smoothStepZoom)
            {
                te.scale = MathHelper.SmoothStep(te.startZoom, te.endZoom, te.zoomTimeElapsed / te.zoomTime);
            }
            else
            {
                te.scale = MathHelper.Lerp(te.startZoom, te.endZoom, te.zoomTimeElapsed / te.zoomTime);
            }

            te.pos = GetScaledPos(te);
        }

        /// <summary>
        /// Gets the scaled pos.
        /// </summary>
        /// <param name="te">The te.</param>
        /// <returns>New scaled position</returns>
        private Vector2 GetScaledPos(TextEffect te)
        {
            // This scales origPos about the viewport centre, so the text grows or shrinks toward
            // the middle of the screen. At scale 1 it returns origPos unchanged.
            Viewport vp = theGame.GraphicsDevice.Viewport;
            Vector2 v1 = new Vector2(vp.Width, vp.Height);
            Vector2 v2 = v1 * te.scale;
            return (v1 - v2) / 2 + te.origPos * te.scale;
        }
        #endregion Private methods

        /// <summary>
        /// Private class to hold current effect values
        /// </summary>
        private class TextEffect
        {
            public SpriteFont spriteFont;
            public string message;

            public Vector2 origPos;
            public Vector2 pos;

            public float rotation;
            public float rotateTotalTime;
            public float rotateTime;

            public float rotateTotalTimeElapsed;
            public float rotateTimeElapsed;

            public bool rotateClockwise;
            public Vector2 origin;
            public bool isFinishedRotating;

            public float scale;
            public float startZoom;
            public float endZoom;
            public float zoomTime;
            public float zoomTimeElapsed;

            public float growZoomTime;
            public float growZoomTimeElapsed;

            // when growing always grow from 1.0f (never change)
            public float growStartZoom;

            // the amount to grow to, when full grow has been met, the class starts to shrink from growEndZoom to 1.0f
            public float growEndZoom;

            public float layerDepth;

            // zooming has reached its end zoom
            public bool isFinishedZooming;

            // current effect is growing (not shrinking)
            public bool isGrowing;

            // use smooth step
            public bool smoothStepZoom;

            // use smooth step
            public bool smoothStepRotate;

            // use smooth step
            public bool smoothStepGrow;

            // What mode to process.
            public eModes mode;
        }

        /// <summary>
        /// What modes can we be in
        /// </summary>
        private enum eModes {Normal, Zoom, GrowShrink, Rotate, ZoomRotate, ZoomRotateGrowShrink, RotateGrowShrink, ZoomGrowShrink} ;
    }
}
