/*
 * Emits a capped stream of particles for a fire effect. While Started is true, Update adds one
 * particle each time more than 30 ms have built up, until 200 particles exist. It then updates the
 * living particles and removes those whose Age has reached lifeTime. Each new particle moves in a
 * direction built by RandomVector from bounds taken from the two perpendiculars of the current
 * orientation. That direction then becomes the orientation, so Reset must set a non-zero
 * orientation before emission starts.
 */
#region Using Statements
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using MenuGameState;
#endregion

namespace Game2
{
    public class ForestFire : Emitter
    {
        /// <summary>
        /// Caps the emitter at 200 particles; MaxRadius bounds the speed given to each new
        /// particle.
        /// </summary>
        public ForestFire(Texture2D texture, Vector2 position, float lifeTime, int maxRadius)
        {
            this.texture = texture;
            this.position = position;
            this.lifeTime = lifeTime;
            this.particleCount = 200;
            MaxRadius = maxRadius;
        }

        /// <summary>
        /// Changes LifeTime only on particles that already exist. Update still removes particles by
        /// comparing Age with the emitter's lifeTime field, which this method leaves unchanged.
        /// </summary>
        public override void ChangeLifeTime(float lifeTime)
        {
            for (int i = 0; i < particles.Count; i++)
                particles[i].LifeTime = lifeTime;
        }

        /// <summary>
        /// Moves every existing particle to the same point; the emission position used for new
        /// particles is not changed.
        /// </summary>
        public override void ChangePosition(Vector2 position)
        {
            for (int i = 0; i < particles.Count; i++)
                particles[i].Position = position;
        }

        /// <summary>
        /// Milliseconds that must build up in timer before another particle is added.
        /// </summary>
        int speed = 30;
        /// <summary>
        /// Sets where new particles start and the direction they are spread around; existing
        /// particles and the timer are left as they are.
        /// </summary>
        public override void Reset(Vector2 position, Vector2 orientation)
        {
            this.position = position;
            this.orientation = orientation;
        }

        float timer;
        Vector2 orientation;

        private void AddParticle()
        {
            // Example: orientation (0, 1) rotates to (1, 0) and (-1, 0), which are negated to (-1,
            // 0) and (1, 0). That gives RandomVector X bounds of -1000 and 1000 and Y bounds of 0
            // and 0.
            Vector2 firstOrientation = Vector2.Normalize(-Rotate(this.orientation, -MathHelper.PiOver2));
            Vector2 secondOrientation = Vector2.Normalize(-Rotate(this.orientation, MathHelper.PiOver2));

            float tempX1 = firstOrientation.X * 1000;
            float tempX2 = secondOrientation.X * 1000;
            float tempY1 = firstOrientation.Y * 1000;
            float tempY2 = secondOrientation.Y * 1000;

            // The new direction replaces orientation, so the next particle's bounds are built
            // around this particle's direction rather than the value set by Reset.
            this.orientation = -Vector2.Normalize(RandomVector((int)tempX1, (int)tempX2, (int)tempY1, (int)tempY2));

            particles.Add(new Particle(lifeTime, position,
                            orientation, random.Next(360), Color.White, 1f));

            //Particle Configuration
            float maxRotation = MathHelper.TwoPi * 1000;
            // k is the index of the particle just added, because it counts additions and is reset
            // to Count after each removal.
            particles[k].Age = 0;
            // A random angle from 0 to 2π in steps of 0.001.
            particles[k].Rotation = (random.Next((int)maxRotation) / 1000f);
            particles[k].Velocity = orientation;
            // Random.Next gives an integer speed from 0 up to MaxRadius - 1; a MaxRadius of 0
            // gives speed 0, and a negative one throws.
            particles[k].Velocity *= random.Next(MaxRadius);
            k++;
        }

        int k;
        public override void Update(GameTime gameTime)
        {

            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (Started)
            {
                // Example: at 60 frames per second (about 16.7 ms each), timer passes 30 on every
                // second frame, so one particle is added every two frames.
                timer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                if (timer > speed && particles.Count < particleCount)
                {
                    AddParticle();
                    timer = 0;
                }
            }

            for (int i = 0; i < particles.Count; i++)
            {
                //Verifie si la particule est morte
                if (particles[i].Age < lifeTime)
                {
                    particles[i].Update(elapsed, .1f);
                }
                else
                {
                    // The following particle shifts into slot i, so i is stepped back to avoid
                    // skipping it, and k is set to match the shorter list.
                    particles.RemoveAt(i);
                    k = particles.Count;
                    i--;
                }
            }
        }


        public override void Draw()
        {
            if (particles.Count != 0)
            {
                for (int i = 0; i < particles.Count; i++)
                {
                    particles[i].Draw(texture);
                }
            }
        }

        /// <summary>
        /// Rotates counter-clockwise by angle radians in standard axes. x is saved first because
        /// vector.X is overwritten before the Y formula needs its old value.
        /// </summary>
        Vector2 Rotate(Vector2 vector, double angle)
        {
            float x = vector.X;
            vector.X = (float)(vector.X * Math.Cos(angle) - vector.Y * Math.Sin(angle));
            vector.Y = (float)(x * Math.Sin(angle) + vector.Y * Math.Cos(angle));
            return vector;
        }
    }
}
