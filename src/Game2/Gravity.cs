using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace Game2
{
    public class Gravity : Modifier
    {
        private float gravity = 100;             //Constante de gravité

        /// <summary>
        /// Positive values pull particles toward +Y, which is down on screen.
        /// </summary>
        public Gravity(float gravity)
        {
            this.gravity = gravity;
        }

        public override void Update(Particle particle, float elapsed) //permet de changer les paramètres d'une particule si elle a passé une certaine dimension
        {
            if (enabled)
            {
                // Added per second of elapsed time, so the result does not depend on the frame
                // rate.
                particle.Velocity = new Vector2(particle.Velocity.X, particle.Velocity.Y + gravity * elapsed);
            }

        }
    }
}
