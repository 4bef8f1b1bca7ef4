using Microsoft.Xna.Framework;

namespace Basic2DParticleSystem
{
    /// <summary>
    /// Defines a property modifier.
    /// </summary>
    public abstract class Modifier
    {
        /// <summary>
        /// Whether this modifier is enabled or not.
        /// </summary>
        protected bool _enabled;

        /// <summary>
        /// Updates a single particle.
        /// </summary>
        /// <param name="particle">Particle to update.</param>
        /// <param name="elapsed">Seconds elapsed since last frame.</param>
        public abstract void Update(Particle particle, float elapsed);

        /// <summary>
        /// Nothing here reads the flag. Code that calls Update decides whether disabled modifiers
        /// run.
        /// </summary>
        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }
    }
}
