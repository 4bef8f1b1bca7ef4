using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace IxsaNia
{
    /// <summary>
    /// A short-lived pooled sprite that finishes by itself: after its frames have played, once it
    /// has faded out, or once its move is done. TransientSprites returns it to the pool when
    /// IsFinished turns true.
    /// </summary>
    public class KickSprite : AutomatedSprite
    {
        /// <summary>
        /// What ends the sprite. Init sets animateToFinish; the InitMode methods pick the others.
        /// </summary>
        public enum mode
        {
            moveToFinish,
            moveAndFadeToFinish,
            fadeToFinish,
            animateToFinish,
        }

        private mode currentMode;
        private bool isFinished;
        private int alpha;

        private int numFramesToAnimate;
        private int numFramesAnimated;

        private int fadeIncrement;
        private float fadeDelay;
        private float initialFadeDelay;
        private float timeSinceLastFade;

        private Vector2 moveStart;
        private Vector2 moveDistance;
        private float initialMoveDelay;
        private bool isMoveFinished;

        public mode Mode
        {
            get { return currentMode; }
            set { currentMode = value; }
        }

        public bool IsFinished
        {
            get { return isFinished; }
            set { isFinished = value; }
        }

        /// <summary>
        /// 0 to 255, applied to the colour's alpha at once.
        /// </summary>
        public int Alpha
        {
            set
            {
                alpha = value;
                SetAlpha((byte)alpha);
            }
        }

        /// <summary>
        /// Frame changes to play before an animateToFinish sprite finishes.
        /// </summary>
        public int NumFramesToAnimate
        {
            set { numFramesToAnimate = value; }
        }

        public KickSprite()
            : base()
        {

        }

        /// <summary>
        /// Pooled sprites come back as they were left, so everything the modes use is reset here
        /// along with the base state. Every caller passes false for repeat and it is not read.
        /// </summary>
        public void Init(Texture2D textureImage, Vector2 position, Point frameSize, int collisionOffset, Point currentFrame,
               Point sheetSize, Vector2 speed, int millisecondsPerFrame, string collisionCueName, int scoreValue, bool repeat)
        {
            base.Init(textureImage, position, frameSize, collisionOffset, currentFrame, sheetSize, speed, millisecondsPerFrame, collisionCueName, scoreValue);
            SpriteFont = null;
            Text = null;
            StoppedMoving = false;
            currentMode = mode.animateToFinish;
            isFinished = false;
            numFramesAnimated = 0;
            Alpha = 255;
        }

        /// <summary>
        /// After initialFadeDelay seconds, alpha drops by fadeIncrement each time more than
        /// fadeDelay seconds have passed (at most once per update); the sprite finishes at 0.
        /// </summary>
        public void InitModeFadeToFinish(int fadeIncrement, float fadeDelay, float initialFadeDelay)
        {
            currentMode = mode.fadeToFinish;
            SetFade(fadeIncrement, fadeDelay, initialFadeDelay);
        }

        /// <summary>
        /// Fades as InitModeFadeToFinish does. After initialMoveDelay seconds it also moves by
        /// moveSpeed pixels a second until it is moveDistance from where it was, or along the
        /// MoveController when one is set.
        /// </summary>
        public void InitModeMoveAndFadeToFinish(Vector2 moveSpeed, Vector2 moveDistance, int fadeIncrement, float fadeDelay, float initialFadeDelay, float initialMoveDelay)
        {
            currentMode = mode.moveAndFadeToFinish;
            SetMove(moveSpeed, moveDistance, initialMoveDelay);
            SetFade(fadeIncrement, fadeDelay, initialFadeDelay);
        }

        /// <summary>
        /// Moves as InitModeMoveAndFadeToFinish does, without fading, and finishes when the move
        /// is done: when the MoveController has finished, or without one, once moveDistance has
        /// been covered. The animation keeps looping meanwhile.
        /// </summary>
        public void InitModeMoveToFinish(Vector2 moveSpeed, Vector2 moveDistance, float initialMoveDelay)
        {
            currentMode = mode.moveToFinish;
            SetMove(moveSpeed, moveDistance, initialMoveDelay);
        }

        private void SetFade(int fadeIncrement, float fadeDelay, float initialFadeDelay)
        {
            this.fadeIncrement = fadeIncrement;
            this.fadeDelay = fadeDelay;
            this.initialFadeDelay = initialFadeDelay;
            timeSinceLastFade = 0;
        }

        private void SetMove(Vector2 moveSpeed, Vector2 moveDistance, float initialMoveDelay)
        {
            speed = moveSpeed;
            this.moveDistance = moveDistance;
            this.initialMoveDelay = initialMoveDelay;
            moveStart = position;
            isMoveFinished = false;
        }

        private bool IsMoveMode
        {
            get { return currentMode == mode.moveToFinish || currentMode == mode.moveAndFadeToFinish; }
        }

        public override void Update(GameTime gameTime, Rectangle clientBounds)
        {
            // A finished sprite waits, unchanged, for TransientSprites to take it away.
            if (isFinished)
                return;

            float seconds = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (IsMoveMode)
            {
                if (initialMoveDelay > 0)
                {
                    initialMoveDelay -= seconds;
                    StoppedMoving = true;
                }
                else
                {
                    StoppedMoving = isMoveFinished;
                }
            }

            int frame = CurrentFrame;
            base.Update(gameTime, clientBounds);
            if (CurrentFrame != frame)
                numFramesAnimated++;

            // The MoveController has its own end; a plain move stops at moveDistance.
            if (IsMoveMode && MoveController == null && !isMoveFinished
                && Vector2.Distance(moveStart, position) >= moveDistance.Length())
            {
                position = moveStart + moveDistance;
                isMoveFinished = true;
            }

            switch (currentMode)
            {
                case mode.moveToFinish:
                    if (MoveController != null ? MoveController.Finished : isMoveFinished)
                        isFinished = true;
                    break;

                case mode.moveAndFadeToFinish:
                case mode.fadeToFinish:
                    UpdateFade(seconds);
                    break;

                case mode.animateToFinish:
                    if (numFramesAnimated >= numFramesToAnimate)
                        isFinished = true;
                    break;
            }
        }

        private void UpdateFade(float seconds)
        {
            if (initialFadeDelay > 0)
            {
                initialFadeDelay -= seconds;
                return;
            }

            timeSinceLastFade += seconds;
            if (timeSinceLastFade > fadeDelay)
            {
                timeSinceLastFade = 0;
                alpha -= fadeIncrement;
                if (alpha <= 0)
                {
                    alpha = 0;
                    isFinished = true;
                }
                SetAlpha((byte)alpha);
            }
        }
    }
}
