/*
 * Runs a fixed pool of particles that all start at one point with random velocities, fade in and
 * out, and die when their age reaches their lifetime. Init, or the constructor that takes a
 * texture, fills the pool. Update first waits out Delay, then raises EmitterStartedEvent once,
 * then passes each live particle through every modifier before moving and ageing it. Draw renders
 * the first ParticleCount particles with one texture and one layer depth. Finished turns true once
 * as many particles have died as ParticleCount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Basic2DParticleSystem
{
    public class Emitter
    {
        /// <summary>
        /// Bounds passed to Random.Next, whose upper bound is exclusive, so each default velocity
        /// component ranges from -600 to 599.
        /// </summary>
        private const int defaultMinVelocity = -600;
        private const int defaultMaxVelocity = 600;


        //-----------------------------
        // List of the particles
        //-----------------------------
        List<Particle> _particles = new List<Particle>(5000);

        //-----------------------------
        // Modifiers
        //-----------------------------
        List<Modifier> _modifiers = new List<Modifier>(10);

        /// <summary>
        /// Raised from Update on the first call after any delay has run out, not at construction;
        /// Init and Reset set it to null and drop every subscriber, so subscribe after calling
        /// them.
        /// </summary>
        public event EmitterStartedEventHandler EmitterStartedEvent;
        public delegate void EmitterStartedEventHandler(object sender, EventArgs e);

        //-----------------------------
        // position
       
        //-----------------------------
        Vector2 _position = Vector2.Zero;
        float _lifeTime = 5;

        Random _random = new Random();

        /// <summary>
        /// Limits EmitterStartedEvent to one raise per run; the constructors, Init and Reset clear
        /// it.
        /// </summary>
        bool emitterStartedEventFired = false;


        Color color = Color.White;

        public Color Color
        {
            set { color = value; }
        }


        int minVelocity = defaultMinVelocity;
        int maxVelocity = defaultMaxVelocity;

        /// <summary>
        /// Velocities are drawn only in Init and Reset, so a change takes effect at the next of
        /// those calls; MinVelocity must not exceed MaxVelocity, or Random.Next throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public int MinVelocity
        {
            get { return minVelocity; }
            set { minVelocity = value; }
        }


        public int MaxVelocity
        {
            get { return maxVelocity; }
            set { maxVelocity = value; }
        }


        /// <summary>
        /// Counts the particles that have died since the last Init or Reset; a particle adds one
        /// only on the Update in which its age first reaches its lifetime.
        /// </summary>
        int numParticlesFinished = 0;

        float layerDepth;

        public float LayerDepth
        {
            get { return layerDepth; }
            set { layerDepth = value; }
        }

        float delay = 0;

        /// <summary>
        /// Time left before the emitter starts, in the same units as the elapsed value passed to
        /// Update; while it is positive, Update only counts it down and Draw draws nothing.
        /// </summary>
        public float Delay
        {
            get { return delay; }
            set { delay = value; }
        }


        Vector2 RandomVector(int minValue, int maxValue)
        {
            // Each component is drawn separately, so with the defaults a velocity such as (-600,
            // 599) can occur while 600 never can.
            return new Vector2(_random.Next(minValue, maxValue), _random.Next(minValue, maxValue));

        }





        //-----------------------------
        // Modifiers
        //-----------------------------
        public List<Modifier> Modifiers
        {
            get
            {
                return _modifiers;
            }
            set
            {
                // Replaces the list object itself, and Init later clears whichever list is held at
                // that time, so add modifiers after Init.
                _modifiers = value;
            }

        }



        //-----------------------------
        // texture
        //-----------------------------
        Texture2D _texture;
        public Texture2D Texture
        {
            get
            {
                return _texture;
            }
            set
            {
                _texture = value;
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
        // ParticleCount
        //-----------------------------
        long _particleCount;
        public long ParticleCount
        {
            get
            {
                return _particleCount;
            }
            set
            {
                _particleCount = value;
            }
        }




        //-----------------------------
        // true if all of the particles are dead
        //-----------------------------
        public bool Finished
        {
            get
            {
                // The default constructor leaves both counts at zero, so a fresh, empty emitter
                // reports Finished at once.
                return (numParticlesFinished == this._particleCount);
            }
        }


        //-----------------------------
        // true if particles are allocated
        //-----------------------------
        public bool ParticlesAllocated
        {
            get
            {
                // Update, Reset and Draw index the pool from 0 to ParticleCount - 1, so
                // ParticleCount must not exceed the pool size or the list index throws
                // ArgumentOutOfRangeException.
                return ( _particleCount > 0 && _particleCount <= _particles.Count);
            }
        }


        //****************************
        //MEMBER OPERATIONS
        //****************************
        //Basic2DParticle Constructor for items that don't need a texture or a position
        public Emitter()
        {
            // Leaves the pool empty and ParticleCount at zero, so nothing is drawn or updated
            // until Init runs.
            this.EmitterStartedEvent = null;
            this.emitterStartedEventFired = false;
            this.minVelocity = defaultMinVelocity;
            this.maxVelocity = defaultMaxVelocity;
            this.numParticlesFinished = 0;
            this.delay = 0;
            this.layerDepth = 0;
            this._modifiers.Clear();
            this._texture = null;
            this._position = Vector2.Zero;
            this._lifeTime = 0;
            this._particleCount = 0;
        }

        //Basic2DParticle Constructor
        public Emitter(Texture2D texture, Vector2 position, float lifeTime,  long particleCount, Color color)
        {
            // Passes true for allocateParticles, so a new pool of particleCount particles is
            // built.
            this.Init(texture, position, lifeTime, particleCount, true, color);

        }


        public void Init(Texture2D texture, Vector2 position, float lifeTime,  long particleCount, bool allocateParticles, Color color)
        {
            this.emitterStartedEventFired = false;
            this.EmitterStartedEvent = null;
            this.delay = 0;
            this.layerDepth = 0;
            this.numParticlesFinished = 0;
            this._modifiers.Clear();
            this._texture = texture;
            this._position = position;
            this._lifeTime = lifeTime;
            this._particleCount = particleCount;
            this.color = color;

            //Allocate the particles
            if (!allocateParticles)
            {
                // This path reuses the pool: every particle already in it is reset, including any
                // beyond the new particleCount, and gets the new colour, lifetime, start point and
                // a fresh random velocity. It needs the pool to already hold at least
                // particleCount particles, for example from an earlier Init that allocated.
                foreach (Particle particle in _particles)
                {
                    // Particle.Reset does not touch the age, which is why Age is zeroed separately
                    // below.
                    particle.Reset();
                    particle.Color = color;
                    particle.LifeTime = _lifeTime;
                    particle.Age = 0;
                    particle.Position = _position;
                    particle.velocity = RandomVector(minVelocity, maxVelocity);
                }
            }
            if (allocateParticles)
            {
                // Velocities use the MinVelocity and MaxVelocity set before Init, or the defaults.
                this._particles.Clear();
                    
                // Builds exactly particleCount particles that share a lifetime, start point and
                // colour but each get their own random velocity.
                for (int i = 0; i < this._particleCount; i++)
                {
                    
                    //create similar particles
                    _particles.Add(new Particle(this._lifeTime, this._position, RandomVector (this.minVelocity, this.maxVelocity), color));
                    
                }
            }
        }

        /// <summary>
        /// Restarts the same particles from the emitter position with zero age and new random
        /// velocities, and keeps the texture, lifetime and modifiers; it also zeroes Delay and
        /// LayerDepth, so set those again after a reset.
        /// </summary>
        public void Reset()
        {
            this.EmitterStartedEvent = null;
            this.emitterStartedEventFired = false;
            this.delay = 0;
            this.layerDepth = 0;
            this.numParticlesFinished = 0;
           
            //Reset the particles            
            for (int i = 0; i < _particleCount; i++)
            {
                _particles[i].LifeTime = _lifeTime;
                _particles[i].Age = 0;
                _particles[i].Position = _position;
                _particles[i].velocity = RandomVector(minVelocity, maxVelocity);
            }
        }


        private void FireEmitterStartedEvent()
        {
            if (EmitterStartedEvent != null)
            {
                EmitterStartedEvent(this, EventArgs.Empty);

            }

            this.emitterStartedEventFired = true;
        }


        public void Update(float elapsed)
        {
            // Example: with Delay 0.5 and elapsed 0.3 per call, the first call leaves 0.2; the
            // second reaches -0.1, which is clamped to 0, and still returns. The start event and
            // particle movement begin on the third call.
            if (this.delay > 0)
            {
                this.delay -= elapsed;
                if (this.delay <= 0)
                {
                    this.delay = 0;

                }
                return;
            }

            if (!emitterStartedEventFired)
            {
                this.FireEmitterStartedEvent();
            }


            
            
                    //Update the other particles
                    for (int i = 0; i < _particleCount; i++)
                    {
                        //Is this particle already dead?
                        bool particleDone = (_particles[i]._age >= _particles[i]._lifeTime);

                        //if finished one time, don't do anything anymore
                        if (!particleDone)
                        {
                            //Let the modifiers check out the particle first
                            for (int modifierIndex = 0; modifierIndex < _modifiers.Count; modifierIndex++)
                            {
                                // Modifiers see each live particle before it moves, in list order,
                                // so a later modifier sees the changes an earlier one made.
                                _modifiers[modifierIndex].Update(_particles[i], elapsed);
                            }

                            _particles[i].Update(elapsed);

                            // Checked again after the step so a death is counted in the same
                            // Update that caused it; the check above keeps it from being counted a
                            // second time.
                            particleDone = (_particles[i]._age >= _particles[i]._lifeTime);

                            if (particleDone)
                            {
                                numParticlesFinished++;
                            }
                        }
                    }
           
        }


        /// <summary>
        /// The caller owns the SpriteBatch and must have begun it; each particle skips drawing
        /// itself once it is past its lifetime.
        /// </summary>
        public void Draw (SpriteBatch spriteBatch)
        {
            if (this.delay > 0)
            {
                return;
            }

            for (int i = 0; i < _particleCount; i++)
            {
                _particles[i].Draw(spriteBatch, _texture, layerDepth);
                
            }

        }



       
    }
}
