/*
 * Emits smoke particles. While Started, Update adds one particle about every 100 ms. Each particle
 * gets a random heading within about 15 degrees of the orientation, reversed, plus a random
 * rotation and a random speed just under MaxRadius. Every particle younger than lifeTime is passed
 * through each modifier and then advanced. Older ones are removed, and once the list is empty the
 * emitter's start flag is cleared. Reset only moves the spawn point and changes the orientation;
 * particles already emitted are not cleared.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Game2
{
    public class SmokeEmitter : Emitter
    {
        /// <summary>
        /// Index that AddParticle uses for the particle it has just appended. Update sets it back
        /// to the list count after each removal.
        /// </summary>
        private int k;
        private float timer;
        /// <summary>
        /// Milliseconds between new particles.
        /// </summary>
        private int speed = 100;
        private Vector2 orientation;

        public SmokeEmitter(Texture2D texture, Vector2 position, float lifeTime, int maxRadius)
        {
            this.texture = texture;
            this.position = position;
            this.lifeTime = lifeTime;
            this.particleCount = this.particleCount;
            MaxRadius = maxRadius;

            // The timer starts above the interval, so the first Update after starting adds a
            // particle at once.
            timer = speed + 1;
        }

        /// <summary>
        /// Changes the lifetime stored on each existing particle. The emitter's own lifeTime, which
        /// Update compares ages against, is not changed.
        /// </summary>
        public override void ChangeLifeTime(float lifeTime)
        {
            for (int i = 0; i < particles.Count; i++)
            {
                particles[i].LifeTime = lifeTime;
            }
        }

        /// <summary>
        /// Moves every existing particle to one point. The emitter's spawn position stays as it
        /// was.
        /// </summary>
        public override void ChangePosition(Vector2 position)
        {
            for (int i = 0; i < particles.Count; i++)
            {
                particles[i].Position = position;
            }
        }

        public override void Reset(Vector2 position, Vector2 orientation)
        {
            this.position = position;
            this.orientation = orientation;
        }

        private void AddParticle()
        {
            // A new direction is picked at random within plus or minus 15 degrees (0.2617994 rad)
            // of the orientation, then negated.
            Vector2 orient3 = Vector2.Normalize(Rotate(orientation, -0.2617994f));
            Vector2 orient4 = Vector2.Normalize(Rotate(orientation, 0.2617994f));
            // The two edge directions are scaled by 1000 before the int casts, so three decimal
            // places survive truncation. For example, 0.966 becomes 966.
            float x = orient3.X * 1000;
            float w = orient4.X * 1000;
            float y = orient3.Y * 1000;
            float h = orient4.Y * 1000;
            Vector2 direction = -Vector2.Normalize(RandomVector((int)x, (int)w, (int)y, (int)h));

            particles.Add(new Particle(lifeTime, position,
            direction,
            Color.White, 1f));


            // Rotation is a random angle from 0 to 2π in steps of 0.001.
            float maxRotation = (float)(2 * Math.PI) * 1000.0f;
            particles[k].Age = 0;
            particles[k].Rotation = random.Next((int)maxRotation) / 1000f;
            particles[k].Velocity = direction;
            // The upper bound of Random.Next is exclusive. With a MaxRadius of 50, each particle's
            // speed factor is a whole number from 40 to 49.
            particles[k].Velocity *= random.Next(MaxRadius - 10, MaxRadius);
            k++;

        }

        public override void Update(GameTime gameTime)
        {
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (Started)
            {
                timer += (float)(gameTime.ElapsedGameTime.TotalMilliseconds);
                // The timer is reset to 0, not reduced by the interval, so leftover time is
                // dropped and spawns come slightly less often than every 100 ms.
                if (timer > speed)
                {
                    AddParticle();
                    timer = 0;
                }
            }
            for (int i = 0; i < particles.Count; i++)
            {
                if (particles[i].Age < lifeTime)
                {
                    for (int j = 0; j < modifiers.Count; j++)
                    {
                        modifiers[j].Update(particles[i], elapsedTime);
                    }
                    particles[i].Update(elapsedTime, 0.02f);
                }
                else
                {
                    // Removing an item shifts the next particle into i, so i steps back to visit it.
                    // k is kept equal to Count, so AddParticle's index points at the newly added
                    // particle.
                    particles.RemoveAt(i);
                    k = particles.Count;
                    i--;
                }
            }
            // Clears the start flag once no particles remain.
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
        /// Rotates the vector by the angle in radians with the standard 2D rotation formula. X is
        /// saved first because it is overwritten before Y is computed. For example, (1,0) turned by
        /// π/2 gives about (0,1).
        /// </summary>
        private Vector2 Rotate(Vector2 vector, double angle)
        {
            float originalX = vector.X;
            vector.X = originalX * (float)Math.Cos(angle) - vector.Y * (float)Math.Sin(angle);
            vector.Y = originalX * (float)Math.Sin(angle) + vector.Y * (float)Math.Cos(angle);

            return vector;


        }
    }
}
