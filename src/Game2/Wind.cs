using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Game2
{
    /// <summary>
    /// Wind generator
    /// </summary>
    public class Wind : Modifier
    {
        // Wind that will be applied to particles
        private float wind = 100;

        /// <summary>
        /// Builds a new "wind" particle modifier
        /// </summary>
        /// <param name="wind">The amount of lateral wind to apply</param>
        public Wind(float wind)
        {
            this.wind = wind;
        }

        /// <summary>
        /// Applies wind to the given particle if this modifier it
        /// currently enabled.
        /// </summary>
        /// <param name="particle">A reference to the particle to modify</param>
        /// <param name="elapsed">The amount of elapsed time, in seconds
        /// this frame</param>
        public override void Update(Particle particle, float elapsed)
        {
            if (this.enabled)
            {
                // Wind works as a sideways acceleration: wind × elapsed is added to X velocity
                // each update. For example, wind 100 at 0.016 s adds 1.6 per frame, or 100 per
                // second. Y is untouched, and a negative wind pushes the other way.
                particle.Velocity = new Vector2(particle.Velocity.X +
                    (wind * elapsed), particle.Velocity.Y);
            }
        }
    }
}
