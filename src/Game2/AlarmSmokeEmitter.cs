/*
 * Emits a steady stream of smoke particles from one point. While Started is true, each Update adds
 * a particle once more than a millisecond has gathered, runs every live particle through the
 * modifiers, and removes particles whose Age has reached lifeTime. Reset sets the spawn point and
 * the direction around which each particle's random spread is built. Every new particle's
 * direction then replaces that stored orientation.
 */
#region Using Statements

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace Game2
{
    public class AlarmSmokeEmitter : Emitter
    {
        // fields
        int k = 0;
        /// <summary>
        /// Milliseconds gathered since the last particle was added; set back to zero on each spawn.
        /// </summary>
        private float timer;
        private Vector2 orientation;
        /// <summary>
        /// Spawn threshold in milliseconds; at 1, a particle is added on almost every frame, e.g.
        /// once per 16.7 ms frame at 60 updates per second.
        /// </summary>
        private int speed = 1;

        

        // constructor
        public AlarmSmokeEmitter(Texture2D texture, Vector2 position, float lifeTime, int maxRadius)
        {
            this.texture = texture;
            this.position = position;
            this.lifeTime = lifeTime;
            this.MaxRadius = maxRadius;


        }
        
        // methods
        public override void ChangeLifeTime(float lifeTime)
        {
            for (int i = 0; i < particles.Count; i++)
                particles[i].LifeTime = lifeTime;
        }

        public override void ChangePosition(Vector2 position)
        {
            // Only live particles move; new particles still spawn at this.position, which only
            // Reset changes.
            for (int i = 0; i < particles.Count; i++)
                particles[i].Position = position;
        }

        public override void Reset(Vector2 position, Vector2 orientation)
        {
            this.position = position;
            this.orientation = orientation;
        }

        private void AddParticle()
        {
            // The orientation's two perpendiculars, negated and normalized, mark the edges of the
            // spread; for orientation (0,1) the first becomes (-1,0) and the second (1,0).
            Vector2 firstOrientation = Vector2.Normalize((-Rotate(orientation, -MathHelper.PiOver2)));
            Vector2 secondOrientation = Vector2.Normalize((-Rotate(orientation, MathHelper.PiOver2)));

            // Scaling by 1000 keeps three decimals after the int casts; the (0,1) example passes X
            // bounds -1000 and 1000 and Y bounds 0 and 0.
            float randomMin = firstOrientation.X * 1000;
            float randomMax = secondOrientation.X * 1000;
            float randomminY = firstOrientation.Y * 1000;
            float randommaxY = secondOrientation.Y * 1000;

            // The stored orientation is replaced by this random direction, so the next call builds
            // its bounds around it rather than around the value given to Reset.
            this.orientation = Vector2.Normalize(-RandomVector((int)randomMin, (int)randomMax, (int)randomminY, (int)randommaxY));

            particles.Add(new Particle(lifeTime, position, this.orientation, random.Next(360), Color.White, 1));

            float PIx2 = MathHelper.TwoPi * 1000;

            // k is particles.Count - 1 here, the particle just added, because Update sets k to the
            // count after each removal.
            particles[k].Age = 0.0f;
            // TwoPi * 1000 truncates to 6283, so the rotation falls between 0 and 6.282 radians in
            // steps of 0.001.
            particles[k].Rotation = random.Next((int)PIx2) / 1000.0f;
            particles[k].Velocity = this.orientation;
            // The speed is a whole number from 0 to MaxRadius - 1; a MaxRadius of 0 leaves the
            // particle still.
            particles[k].Velocity *= random.Next(MaxRadius);

            k++;
        }

        // update method
        public override void Update(GameTime gameTime)
        {
            float totalTimeElapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (Started)
            {
                timer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (timer > speed)
                {
                    AddParticle();
                    timer = 0;
                }
            }
            

            // This ageing runs even when the emitter is not started, so existing smoke keeps
            // moving until it expires.
            for (int i = 0; i < particles.Count; i++)
            {
                // The test uses the emitter's lifeTime, not the LifeTime that ChangeLifeTime sets
                // on each particle.
                if (particles[i].Age < lifeTime)
                {
                    for (int j = 0; j < modifiers.Count; j++)
                    {
                        modifiers[j].Update(particles[i], totalTimeElapsed);
                    }
                    particles[i].Update(totalTimeElapsed, 0.2f);
                }
                else
                {
                    // Removing at i shifts the next particle into i, so i steps back to visit it.
                    particles.RemoveAt(i);
                    k = particles.Count;
                    i--;
                }
            }
            if (particles.Count == 0)
            {
                start = false;
            }

        }

        // draw method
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

        Vector2 Rotate(Vector2 vector, double angle)
        {
            float x = vector.X;
            // x is saved first because vector.X is overwritten before Y is computed; this rotates
            // counter-clockwise by angle radians, e.g. (0,1) by -PiOver2 gives (1,0).
            vector.X = x * (float)Math.Cos(angle) - vector.Y * (float)Math.Sin(angle);
            vector.Y = x * (float)Math.Sin(angle) + vector.Y * (float)Math.Cos(angle);

            return vector;
        }
    }
}
