/*
 * Applies gravity to a particle: when the modifier is enabled, each Update adds the gravity value
 * times the elapsed time to the particle's Y velocity and leaves X unchanged.
 */
using Microsoft.Xna.Framework;

namespace Basic2DParticleSystem
{
    public class ModifierGravity : Modifier
    {
        float _gravity = 100;
        public ModifierGravity(float gravity)
        {
            _gravity = gravity;
        }
        public override void Update(Particle particle, float elapsed)
        {
            if (_enabled)
            {
                particle.velocity = new Vector2(particle.velocity.X, particle.velocity.Y + (_gravity * elapsed));
            }
        }
    }
}
