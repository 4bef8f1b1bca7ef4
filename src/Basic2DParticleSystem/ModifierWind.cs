using Microsoft.Xna.Framework;

namespace Basic2DParticleSystem
{   
    /// <summary>
    /// A modifier that adds a constant horizontal acceleration to each particle while enabled.
    /// </summary>
    public class ModifierWind : Modifier
    {
        float _wind = 100.0f; // Make wind blow at 100.0f pixels per second to the right

        public ModifierWind(float wind)
        {
            _wind = wind;
        }
        #region Public Methods
        public override void Update(Particle particle, float elapsed)
        {
            if (_enabled)
            {
                // Adds wind times elapsed seconds each update, e.g. 100 times 0.5 raises X
                // velocity by 50.
                particle.velocity = new Vector2(particle.velocity.X + _wind * elapsed, particle.velocity.Y);
            }
        }
        #endregion
    }
}
