/*
 * A particle moves in a straight line at constant velocity and pulses its alpha with its age.
 * Update advances its position and age and recomputes the alpha, and Draw renders it only while
 * its age has not passed its lifetime. An owner reusing a particle sets Age, LifeTime, Position,
 * velocity and Color directly.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Basic2DParticleSystem
{
    public class Particle
    {
        //**********************************
        //INSTANCE VARIABLES
        //**********************************

        //flickering opacity
        float opacity = 1;
        /// <summary>
        /// Alpha last written into color; it starts at 0, so the first Update writes the alpha
        /// unless the new value is also 0.
        /// </summary>
        byte prevOpacity;

        //what color should I be?
        Color color = Color.White;

        //age check
        public float _age = 0;
        /// <summary>
        /// Public so callers can compare age against lifetime directly, the same test Finished
        /// makes.
        /// </summary>
        public float _lifeTime = 0;

        //-----------------------------
        // position
        //-----------------------------
        Vector2 _position = Vector2.Zero;
        
        //-----------------------------
        // velocity
        //-----------------------------
        public Vector2 velocity = Vector2.Zero;

        public Color Color
        {
            set { this.color = value; }
        }
        //-----------------------------
        // isFinished
        //-----------------------------
        public bool Finished
        {
            get
            {
                return (_age >= _lifeTime);
            }
        }

        //-----------------------------
        // age
        //-----------------------------
        public float Age
        {
            get
            {
                return _age;
            }
            set
            {
                _age = value;
            }
           
        }

        //-----------------------------
        // lifeTime
        //-----------------------------
        public float LifeTime
        {
            get
            {
                return _lifeTime;
            }
            set
            {
                _lifeTime = value;
            }
        }

        //-----------------------------
        // position
        //-----------------------------
        public Vector2 Position
        {
            get
            {
                return _position;
            }
            set
            {
                _position = value;
            }
        }
        
       //**********************************************
       //  INSTANCE OPERATIONS
       //**********************************************
        //Constructor 
       public Particle(float lifeTime, Vector2 position, Vector2 velocity, Color color)
        {
            this.Color = color;
            _lifeTime = lifeTime;
            _position = position;
            this.velocity = velocity;


        }


       /// <summary>
       /// Leaves _age unchanged, so a caller reusing the particle must zero Age itself.
       /// </summary>
       public void Reset()
       {
           this.Color = Color.White;
           _lifeTime = 0;
           _position = Vector2.Zero;
           
           velocity = Vector2.Zero;

       }

       public void Update(float elapsed)
       {
           // Simple Euler step: a velocity of (600, -300) with elapsed 0.016 moves the particle by
           // (9.6, -4.8).
           _position += velocity * elapsed;
           _age += elapsed;
           // Maps sin(age) from [-1, 1] to [0, 1]. Age 0 gives 0.5, which becomes alpha 127; age
           // π/2 gives 1, which becomes alpha 255. The particle therefore fades in and out with a
           // period of 2π in age units.
           opacity = (float)Math.Sin(_age);
           opacity += 1;
           opacity /= 2;
           

           byte opacityByte = (byte)(255 * opacity);

           // Only the alpha channel changes; red, green and blue stay as set through Color.
           if (opacityByte != prevOpacity)
           {
               prevOpacity = opacityByte;
               color.A = opacityByte;
           }



       }


       //DRAW
       public void Draw(SpriteBatch spriteBatch, Texture2D texture, float layerDepth)
       {
           // Uses <=, so a particle is still drawn on the frame its age equals its lifetime, while
           // Emitter already counts it as done.
           if (_age <= _lifeTime)
           {
               // Draws unrotated and unscaled, with the texture's top-left corner at the position
               // and at the given layer depth.
               spriteBatch.Draw(texture, _position, null, color, 0, Vector2.Zero, 1.0f, SpriteEffects.None, layerDepth);
            }

       }


       //DRAW
       public void Draw(SpriteBatch spriteBatch, Texture2D texture)
       {
           if (_age <= _lifeTime)
           {
               spriteBatch.Draw(texture, _position, color);
           }

       }




       
    }
}
