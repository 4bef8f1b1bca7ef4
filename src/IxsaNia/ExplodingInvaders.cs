using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace IxsaNia
{
    /// <summary>
    /// Breaks each destroyed invader into four sprites that fly outward diagonally. Each sprite
    /// goes back to a pool once it leaves clientRect.
    /// </summary>
    public class ExplodingInvaders
    {
        // works for all invaders
        private const int tl_width = 33;
        private const int tl_height = 28;
        // works for all invaders
        private const int bl_width = 33;
        private const int bl_height = 27;
        // works for all invaders
        private const int tr_width = 32;
        private const int tr_height = 28;
        // works for all invaders
        private const int br_width = 32;
        private const int br_height = 27;

        /// <summary>
        /// These are static, so every instance shares them. LoadContent on any instance replaces
        /// them for all, and Add must not run before LoadContent has been called once.
        /// </summary>
        static Texture2D invaderTLTexture;
        static Texture2D invaderBLTexture;
        static Texture2D invaderTRTexture;
        static Texture2D invaderBRTexture;
        static Texture2D invader2TLTexture;
        static Texture2D invader2BLTexture;
        static Texture2D invader2TRTexture;
        static Texture2D invader2BRTexture;
        static Texture2D invader3TLTexture;
        static Texture2D invader3BLTexture;
        static Texture2D invader3TRTexture;
        static Texture2D invader3BRTexture;

        public int NumActiveInvaderPieces
        {
            // Grows by four on each Add and shrinks only when pieces leave the screen in Update.
            get { return invaderPieces.Count; }
        }

        // The pieces that make up the exploding invaders
        protected List<DelayedSprite> invaderPieces = new List<DelayedSprite>();

        // game state
        private Rectangle clientRect;
        private Game1 theGame;

        // pool to make the program more efficient
        private ResourcePool.Pool<DelayedSprite> invaderPiecesPool;
        /// <summary>
        /// Holds the pieces to drop during Update, because removing from invaderPieces inside its
        /// own foreach would throw. The capacity of 20 is only a starting size.
        /// </summary>
        private List<DelayedSprite> toRemove = new List<DelayedSprite>(20);

        // invader members
        private float speed = 1600.0f;
        protected float moveDelay = 0.5f;

        // Speeds of the four pieces
        Vector2 invaderTLSpeed;
        Vector2 invaderBLSpeed;
        Vector2 invaderTRSpeed;
        Vector2 invaderBRSpeed;


        // Constructor
        public ExplodingInvaders(Rectangle clientRect, Game1 theGame)
        {
            // set members
            this.clientRect = clientRect;
            this.theGame = theGame;

            // set the invader pool
            invaderPiecesPool = new ResourcePool.Pool<DelayedSprite>(null, PoolConstants.explodingInvadersCapacity, true);

            // init the speeds.  All invaders have their delays set to the same value
            // and all invaders travel in the same directions.
            
                invaderTLSpeed = new Vector2(-speed, -speed);
                invaderBLSpeed = new Vector2(-speed, speed);
                invaderTRSpeed = new Vector2(speed, -speed);
                invaderBRSpeed = new Vector2(speed, speed);
           
        } // end constructor


        // Load images for this object
        public void LoadContent()
        {
            // All invader pieces share one texture
                // One texture is loaded and shared by all twelve fields, so the invader type only
                // changes the origins that Add uses.
                invaderTLTexture = theGame.Content.Load<Texture2D>(@"images\bigTexture1");
                invaderBLTexture = invaderTLTexture;
                invaderTRTexture = invaderTLTexture;
                invaderBRTexture = invaderTLTexture;
                invader2TLTexture = invaderTLTexture;
                invader2BLTexture = invaderTLTexture;
                invader2TRTexture = invaderTLTexture;
                invader2BRTexture = invaderTLTexture;
                invader3TLTexture = invaderTLTexture;
                invader3BLTexture = invaderTLTexture;
                invader3TRTexture = invaderTLTexture;
                invader3BRTexture = invaderTLTexture;
        } // end LoadContent


        // Add a shattered invader to the invader pieces
        public void Add(Vector2 pos, float scale, int id)
        {
            // Declare vars
            Texture2D tlTexture = invaderTLTexture;
            Texture2D blTexture = invaderBLTexture;
            Texture2D trTexture = invaderTRTexture;
            Texture2D brTexture = invaderBRTexture;
            Point TLOrigin = new Point(390, 258);
            Point BLOrigin = new Point(423, 286);
            Point TROrigin = new Point(812, 0);
            Point BROrigin = new Point(812, 84);
            DelayedSprite ds;
            Vector2 newPos;

            // Pick the texture origins for this invader type
            switch (id)
            {
                // Any id other than 2 or 3 keeps the default origins set above.
                case 2:
                    TLOrigin = new Point(390, 286);
                    BLOrigin = new Point(456, 258);
                    TROrigin = new Point(812, 28);
                    BROrigin = new Point(328, 588);
                    break;

                case 3:
                    TLOrigin = new Point(423, 258);
                    BLOrigin = new Point(456, 285);
                    TROrigin = new Point(812, 56);
                    BROrigin = new Point(812, 111);
                    break;
            }// end switch id

            // Top Left piece of invader - get a new sprite from the pool
            ds = invaderPiecesPool.New("Exploding Invader");

            // Init the delayed sprite
            ds.Init(tlTexture, pos, new Point(tl_width, tl_height), 0, new Point(0, 0), new Point(1, 1), invaderTLSpeed, 0, "", 0, moveDelay);

            // Set the origin
            ds.origin.X = TLOrigin.X;
            ds.origin.Y = TLOrigin.Y;
            ds.LayerDepth = 0.8f;
            ds.ModifyScale(scale);

            // Add it to the list
            invaderPieces.Add(ds);

            // Bottom Left piece of invader - get a new sprite from the pool
            newPos = new Vector2(pos.X, pos.Y + tl_height * scale);
            ds = invaderPiecesPool.New("Exploding Invader");

            // Init the delayed sprite
            ds.Init(blTexture, newPos, new Point(bl_width, bl_height), 0, new Point(0, 0), new Point(1, 1), invaderBLSpeed, 0, "", 0, moveDelay);

            // Set the origin
            ds.origin.X = BLOrigin.X;
            ds.origin.Y = BLOrigin.Y;
            ds.LayerDepth = 0.8f;
            ds.ModifyScale(scale);

            // Add it to the list
            invaderPieces.Add(ds);

            // Top Right piece of invader - get a new sprite from the pool
            newPos = new Vector2(pos.X + tl_width * scale, pos.Y);
            ds = invaderPiecesPool.New("Exploding Invader");

            // Init the delayed sprite
            ds.Init(trTexture, newPos, new Point(tr_width, tr_height), 0, new Point(0, 0), new Point(1, 1), invaderTRSpeed, 0, "", 0, moveDelay);

            // Set the origin
            ds.origin.X = TROrigin.X;
            ds.origin.Y = TROrigin.Y;
            ds.LayerDepth = 0.8f;
            ds.ModifyScale(scale);

            // Add it to the list
            invaderPieces.Add(ds);

            // Bottom Right piece of invader - get a new sprite from the pool
            newPos = new Vector2(pos.X + tl_width * scale, pos.Y + tl_height * scale);
            ds = invaderPiecesPool.New("Exploding Invader");

            // Init the delayed sprite
            ds.Init(brTexture, newPos, new Point(br_width, br_height), 0, new Point(0, 0), new Point(1, 1), invaderBRSpeed, 0, "", 0, moveDelay);

            // Set the origin
            ds.origin.X = BROrigin.X;
            ds.origin.Y = BROrigin.Y;
            ds.LayerDepth = 0.8f;
            ds.ModifyScale(scale);

            // Add it to the list
            invaderPieces.Add(ds);

        } // end function Add


        // Draw the invader shatter pieces
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            int i;
           
            // draw the invader shatter pieces
            for (i = 0; i < invaderPieces.Count; i++)
            {
                invaderPieces[i].Draw(gameTime, spriteBatch);
            }            
        } // end Draw


        // Move the pieces and drop those that left the screen
        public void Update(GameTime gameTime)
        {
            // Cleared every frame, so pieces dropped in an earlier frame are not removed or
            // returned to the pool a second time.
            toRemove.Clear();

            // Update the pieces
            foreach (DelayedSprite spr in invaderPieces)
            {
                spr.Update(gameTime, clientRect);

                // Each piece is tested right after it moves, so one that leaves this frame is not
                // drawn again.
                if (spr.IsOutOfBounds(clientRect))
                    toRemove.Add(spr);
            }

            // Remove all deleted invader pieces
            foreach (DelayedSprite spr in toRemove)
            {
                invaderPieces.Remove(spr);
                // Each piece returns to the pool only after it has left invaderPieces, so a pooled
                // sprite is not still in the live list.
                invaderPiecesPool.Return(spr);
            }
        } // end Update


    } // end class ExplodingInvaders
} // end namespace IxsaNia
