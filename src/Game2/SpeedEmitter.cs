/*
 * Emits an unbounded trail of particles while Started is true, adding one each time more than 50
 * ms have built up. Reset shifts the given position by (5, 85) before storing it as the emission
 * point. Each new particle takes a direction built by RandomVector from bounds based on the
 * perpendiculars of the current orientation, and that direction becomes the next orientation. On
 * each Update, every modifier in modifiers runs on each living particle before the particle
 * updates itself. Particles whose Age reaches lifeTime are dropped, and start is cleared whenever
 * the list is empty.
 */
#region Using Statements
using System;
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
    public class SpeedEmitter : Emitter
    {
        /// <summary>
        /// Sets the texture, emission point, lifetime and speed bound; there is no cap on how many
        /// particles Update adds.
        /// </summary>
        public SpeedEmitter(Texture2D texture, Vector2 position, float lifeTime, int maxRadius)
        {
            this.texture = texture;
            this.position = position;
            this.lifeTime = lifeTime;
            this.particleCount = particleCount;
            MaxRadius = maxRadius;
        }

        /// <summary>
        /// Changes LifeTime only on existing particles; removal in Update compares Age with the
        /// emitter's own lifeTime field.
        /// </summary>
        public override void ChangeLifeTime(float lifeTime)
        {
            for (int i = 0; i < particles.Count; i++)
                particles[i].LifeTime = lifeTime;
        }

        /// <summary>
        /// Moves every existing particle to one point without changing where new particles are
        /// emitted.
        /// </summary>
        public override void ChangePosition(Vector2 position)
        {
            for (int i = 0; i < particles.Count; i++)
                particles[i].Position = position;
        }

        /// <summary>
        /// Milliseconds that must build up in timer before another particle is emitted.
        /// </summary>
        int speed = 50;
        public override void Reset(Vector2 position, Vector2 orientation)
        {
            // Example: a Reset at (100, 200) stores an emission point of (105, 285).
            position.Y += 85;
            position.X += 5;
            this.position = position;
            this.orientation = orientation;
        }

        float timer;
        Vector2 orientation;

        private void AddParticle()
        {
            // Example: orientation (1, 0) rotates to (0, -1) and (0, 1), which are negated to (0,
            // 1) and (0, -1). That gives RandomVector X bounds of 0 and 0 and Y bounds of 1000 and
            // -1000.
            Vector2 firstOrientation = Vector2.Normalize(-Rotate(this.orientation, -MathHelper.PiOver2));
            Vector2 secondOrientation = Vector2.Normalize(-Rotate(this.orientation, MathHelper.PiOver2));

            float tempX1 = firstOrientation.X * 1000;
            float tempX2 = secondOrientation.X * 1000;
            float tempY1 = firstOrientation.Y * 1000;
            float tempY2 = secondOrientation.Y * 1000;

            // The chosen direction becomes the orientation, so each particle's spread is built
            // around the previous particle's direction.
            this.orientation = -Vector2.Normalize(RandomVector((int)tempX1, (int)tempX2, (int)tempY1, (int)tempY2));

            particles.Add(new Particle(lifeTime, position,
                            orientation, random.Next(360), Color.White, 1f));

            //Particle Configuration
            float maxRotation = MathHelper.TwoPi * 1000;
            // k matches the index of the particle just added; Update resets it to Count after
            // every removal.
            particles[k].Age = 0;
            // A random angle from 0 to 2π in steps of 0.001.
            particles[k].Rotation = (random.Next((int)maxRotation) / 1000f);
            particles[k].Velocity = orientation;
            // The speed is an integer from 0 to MaxRadius - 1; Random.Next throws if MaxRadius is
            // negative.
            particles[k].Velocity *= random.Next(MaxRadius);
            k++;
        }

        int k;
        public override void Update(GameTime gameTime)
        {

            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (Started)
            {
                // Example: at about 16.7 ms per frame, timer passes 50 on every fourth frame, so
                // one particle is added every four frames.
                timer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                
                if (timer > speed)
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
                    // Modifiers act on the particle before its own Update, so their changes are
                    // applied in this same frame.
                    for (int j = 0; j < modifiers.Count; j++)
                    {
                        modifiers[j].Update(particles[i], elapsed);
                    }
                    particles[i].Update(elapsed, .2f);
                }
                else
                {
                    // Stepping i back keeps the particle that shifts into slot i from being
                    // skipped; k follows the new Count.
                    particles.RemoveAt(i);
                    k = particles.Count;
                    i--;
                }
            }


            // This check runs every frame, so it also clears start on frames where no particle has
            // been added yet.
            if (particles.Count == 0)
            {
                start = false;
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
        /// Rotates counter-clockwise by angle radians in standard axes; the old X is kept because
        /// the Y formula needs it after vector.X changes.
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
