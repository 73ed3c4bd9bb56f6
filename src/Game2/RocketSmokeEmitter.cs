/*
 * Emits smoke particles from a set position. While Started, Update adds one particle each time
 * more than 20 ms have built up, updates live particles through the modifiers, removes those whose
 * age reaches lifeTime, and clears start once none remain. Reset sets where particles appear and
 * the direction they are derived from.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Game2
{
    public class RocketSmokeEmitter : Emitter
    {
        /// <summary>
        /// Index of the particle AddParticle sets up next; it must equal particles.Count before
        /// each add.
        /// </summary>
        private int k = 0;
        private float timer = 0.0f;
        /// <summary>
        /// Milliseconds between added particles.
        /// </summary>
        private int speed = 20;
        Vector2 orientation;
        public RocketSmokeEmitter(Texture2D texture, Vector2 position,
            float lifeTime, int maxRadius)
        {
            this.texture = texture;
            this.position = position;
            this.lifeTime = lifeTime;
            this.particleCount = particleCount;
            this.MaxRadius = maxRadius;
        }

        public override void ChangeLifeTime(float lifeTime)
        {
            for (int i = 0; i < particles.Count; i++)
            {
                this.particles[i].LifeTime = lifeTime;
            }
        }

        public override void ChangePosition(Vector2 position)
        {
            for (int i = 0; i < particles.Count; i++)
            {
                this.particles[i].Position = position;
            }
        }
        public override void Reset(Vector2 position, Vector2 orientation)
        {
            this.position = position;
            this.orientation = orientation;
        }

        /// <summary>
        /// Builds the two perpendiculars of orientation, since negating a -90° turn gives a +90°
        /// turn and the other way round. Their components, scaled by 1000 and cut to ints, bound
        /// RandomVector. The negated result replaces orientation, so each new particle derives from
        /// the one before until Reset sets it again.
        /// </summary>
        private void AddParticle()
        {
            Vector2 posLeft = Vector2.Normalize(-Rotate(orientation, -(Math.PI / 2.0f)));
            Vector2 posRight = Vector2.Normalize(-Rotate(orientation, Math.PI / 2.0f));

            float a1 = posLeft.X * 1000;
            float a2 = posRight.X * 1000;
            float b1 = posLeft.Y * 1000;
            float b2 = posRight.Y * 1000;

            orientation = -Vector2.Normalize(this.RandomVector((int)a1, (int)a2, (int)b1, (int)b2));
            particles.Add(new Particle(lifeTime, position, this.orientation, random.Next(360),
                Color.White, 1.0f));

            float maxRotation = MathHelper.TwoPi * 1000;

            particles[k].Age = 0;
            // Division by 1000 gives a random angle between 0 and 2π.
            particles[k].Rotation = random.Next((int)maxRotation) / 1000f; ;
            particles[k].Velocity = orientation;
            // The speed is a random whole number from 0 up to, but not including, MaxRadius.
            particles[k].Velocity *= random.Next(MaxRadius);
            k++;
        }
         public override void Update(GameTime gameTime)
        {
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (Started)
            {
                timer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (timer > speed)
                {
                    AddParticle();
                    // The timer restarts at zero, so at most one particle is added per frame,
                    // however long the frame.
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
                    particles[i].Update(elapsedTime, 0.2f);
                }
                else
                {
                    // After a removal, index i now holds the next particle, so i steps back to
                    // visit it. k is resynced to the count.
                    particles.RemoveAt(i);
                    k = particles.Count;
                    i--;
                }
            }
            if (this.particles.Count == 0)
            {
                this.start = false;
                
            }


        }

        public override void Draw()
        {
            if (particles.Count != 0)
            {
                for (int p = 0; p < particles.Count; p++)
                {
                    particles[p].Draw(texture);
                }
            }
        }
        /// <summary>
        /// Counterclockwise 2D rotation by angle radians. X is copied first because vector.X is
        /// overwritten before Y uses it. Example: (1, 0) turned by π/2 gives about (0, 1).
        /// </summary>
        private Vector2 Rotate(Vector2 vector, double angle)
        {
            float x = vector.X;
            vector.X = x *
                (float)Math.Cos(angle) -
                vector.Y *
                (float)Math.Sin(angle);
            vector.Y = x *
                (float)Math.Sin(angle) +
                vector.Y *
                (float)Math.Cos(angle);
            return vector;
        }
    }
} 
