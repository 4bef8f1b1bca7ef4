// A stand-in for the Project Mercury particle engine, written for this port to MonoGame
// DesktopGL. Only the types and members the game calls are here. Each effect is one emitter:
// a trigger releases a burst of particles that fly outwards, change colour, fade and retire.
//
// The effects are the Content/Emitters/*.xnb files, read by ParticleEffectReader (type name
// "ProjectMercury.ParticleEffectReader, IxsaNia"). After the XNB header the payload is:
//   string  texture asset name
//   int32   particles released per trigger
//   float   lifetime in seconds
//   float   top speed in pixels per second
//   4 bytes colour at release (R, G, B, A)
//   4 bytes colour at the end of life (R, G, B, A)
//   float   scale of the texture

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectMercury
{
    public class ParticleEffect
    {
        internal struct Particle
        {
            public Vector2 Position;
            public Vector2 Velocity;
            public float Age;
        }

        private static readonly Random random = new Random();

        internal string TextureAssetName;
        internal int ReleaseQuantity;
        internal float Lifetime;
        internal float Speed;
        internal Color ReleaseColour;
        internal Color EndColour;
        internal float Scale;

        internal Texture2D Texture;
        internal readonly List<Particle> Particles = new List<Particle>();

        /// <summary>
        /// An effect with no particles to release.
        /// </summary>
        public ParticleEffect()
        {
        }

        public void LoadContent(ContentManager content)
        {
            Texture = content.Load<Texture2D>(TextureAssetName);
        }

        /// <summary>
        /// Retires every live particle.
        /// </summary>
        public void Initialise()
        {
            Particles.Clear();
        }

        /// <summary>
        /// Releases a burst at the position, each particle in a random direction at up to the
        /// top speed.
        /// </summary>
        public void Trigger(Vector2 position)
        {
            for (int i = 0; i < ReleaseQuantity; i++)
            {
                double angle = random.NextDouble() * MathHelper.TwoPi;
                float speed = Speed * (float)random.NextDouble();
                Particle particle = new Particle();
                particle.Position = position;
                particle.Velocity = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * speed;
                Particles.Add(particle);
            }
        }

        public void Update(float seconds)
        {
            for (int i = Particles.Count - 1; i >= 0; i--)
            {
                Particle particle = Particles[i];
                particle.Age += seconds;
                if (particle.Age >= Lifetime)
                {
                    Particles.RemoveAt(i);
                    continue;
                }
                particle.Position += particle.Velocity * seconds;
                Particles[i] = particle;
            }
        }
    }

    /// <summary>
    /// Reads a ParticleEffect from an .xnb file; the layout is at the top of this file.
    /// </summary>
    public class ParticleEffectReader : ContentTypeReader<ParticleEffect>
    {
        protected override ParticleEffect Read(ContentReader input, ParticleEffect existingInstance)
        {
            ParticleEffect effect = new ParticleEffect();
            effect.TextureAssetName = input.ReadString();
            effect.ReleaseQuantity = input.ReadInt32();
            effect.Lifetime = input.ReadSingle();
            effect.Speed = input.ReadSingle();
            effect.ReleaseColour = input.ReadColor();
            effect.EndColour = input.ReadColor();
            effect.Scale = input.ReadSingle();
            return effect;
        }
    }
}

namespace ProjectMercury.Renderers
{
    public abstract class Renderer
    {
        public abstract void LoadContent(ContentManager content);

        public abstract void RenderEffect(ParticleEffect effect);
    }

    /// <summary>
    /// Draws the particles additively with its own SpriteBatch, so it is called outside any
    /// other batch.
    /// </summary>
    public class SpriteBatchRenderer : Renderer
    {
        private SpriteBatch spriteBatch;

        public IGraphicsDeviceService GraphicsDeviceService { get; set; }

        public override void LoadContent(ContentManager content)
        {
            spriteBatch = new SpriteBatch(GraphicsDeviceService.GraphicsDevice);
        }

        public override void RenderEffect(ParticleEffect effect)
        {
            if (effect.Particles.Count == 0)
            {
                return;
            }

            Vector2 origin = new Vector2(effect.Texture.Width / 2f, effect.Texture.Height / 2f);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
            foreach (ParticleEffect.Particle particle in effect.Particles)
            {
                float age = particle.Age / effect.Lifetime;
                Color colour = Color.Lerp(effect.ReleaseColour, effect.EndColour, age) * (1f - age);
                spriteBatch.Draw(effect.Texture, particle.Position, null, colour, 0f, origin, effect.Scale, SpriteEffects.None, 0f);
            }
            spriteBatch.End();
        }
    }
}
