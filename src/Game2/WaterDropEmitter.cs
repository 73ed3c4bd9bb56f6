/*
 * Emits water drops in a spread around a reversed orientation and uses them to weaken fires. While
 * Started, Update adds about one drop per 30 ms up to 200 drops. It also ages and moves every
 * drop, removes drops older than lifeTime, and lowers each fire slot that a drop is within 200
 * units of. Reset only sets the emitter position and orientation and leaves existing drops in
 * place.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace Game2
{
    public class WaterDropEmitter : Emitter
    {
        /// <summary>
        /// Kept equal to particles.Count before each Add, so the new drop sits at index k;
        /// AddParticle increments it and removals reset it to Count.
        /// </summary>
        int k; // Indice du lastParticleCreated
        float timer;
        Vector2 orientation;
        int speed = 30; // temps entre 2 créations de particule


        public WaterDropEmitter(Texture2D texture, Vector2 position, float lifeTime, int maxRadius)
        {
            this.texture = texture;
            this.position = position;
            this.lifeTime = lifeTime;
            particleCount = 200;
            this.MaxRadius = maxRadius;
        }

        /// <summary>
        /// Only existing drops get the new lifetime; the emitter's lifeTime field, which new drops
        /// and removal use, is unchanged.
        /// </summary>
        public override void ChangeLifeTime(float lifeTime)
        {
            for (int i = 0; i < particles.Count; i++)
            {
                particles[i].LifeTime = lifeTime;
            }
        }

        /// <summary>
        /// Moves every existing drop onto one point; the emitter's own position is untouched.
        /// </summary>
        public override void ChangePosition(Vector2 position)    //permet de changer la position de l'emetteur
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

        private void AddParticle()  // Ajoute une nouvelle Particule
        {
            // Orientation is rotated both ways by the same angle and negated, giving the two edge
            // directions of the spray; these are scaled by 1000 and truncated to ints for
            // RandomVector.
            Vector2 left = Vector2.Normalize(-Rotate(orientation, -2.9919932225542167));
            Vector2 right = Vector2.Normalize(-Rotate(orientation, +2.9919932225542167));
            float leftX = left.X * 1000;
            float rightX = right.X * 1000;
            float leftY = left.Y * 1000;
            float rightY = right.Y * 1000;
            Vector2 direction = -Vector2.Normalize(RandomVector((int)leftX, (int)rightX, (int)leftY, (int)rightY));
            particles.Add(new Particle(lifeTime, position, direction, random.Next(360), Color.White, 1f));
            float PI2 = MathHelper.TwoPi * 1000;
            particles[k].Age = 0;
            // 2π is scaled by 1000 so the random integer can be mapped back to radians.
            particles[k].Rotation = random.Next((int)PI2) / 1000f;
            particles[k].Velocity = direction;
            // Drop speed is the unit direction times a random whole number from 0 to MaxRadius −
            // 1.
            particles[k].Velocity *= random.Next(MaxRadius);
            // A drop whose Y speed is below 20 gets 20 added, so 5 becomes 25 and -30 becomes -10.
            if (particles[k].Velocity.Y < 20)
            {
                particles[k].Velocity = new Vector2(particles[k].Velocity.X, particles[k].Velocity.Y + 20);
            }
            k++;
        }

        public override void Update(GameTime gameTime) // s'occupe de l'age des particules et de leur suppression si trop âgée
        {
            float elapsed;
            elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (Started)
            {
                timer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                // About one drop every 30 ms while Started is set, and only below the particle cap.
                if (timer > speed && particles.Count < particleCount)
                {
                    AddParticle();
                    // The timer is zeroed rather than reduced, so at most one drop is added per
                    // Update whatever the frame length.
                    timer = 0;
                }
            }

            for (int i = 0; i < particles.Count; i++)
            {
                // Drops younger than lifeTime move and test fires each frame.
                if (particles[i].Age < lifeTime)
                {
                    particles[i].Update(elapsed, 0.1f);

                    VerifyFireCollision(particles[i].Position);

                }
                else
                {
                    // Removing at i shifts the next particle into i, so i steps back to visit it.
                    particles.RemoveAt(i);
                    k = particles.Count;
                    i--;
                }
            }

        }

        public override void Draw() // dessin des particules
        {
            if (particles.Count != 0)
            {
                for (int i = 0; i < particles.Count; i++)
                {
                    particles[i].Draw(texture);
                }
            }
        }

        private Vector2 Rotate(Vector2 vector, double angle)
        {
            float x = vector.X;
            vector.X = x * (float)Math.Cos(angle) - vector.Y * (float)Math.Sin(angle);
            vector.Y = x * (float)Math.Sin(angle) + vector.Y * (float)Math.Cos(angle);
            return vector;
        }



        private void VerifyFireCollision(Vector2 position)
        {
            for (int i = 0; i < 4; i++)
            {
                // Slots holding Vector2.Zero are treated as empty; the squared distance is
                // compared with 200² = 40000, which avoids a square root.
                if ((GameInfo.Instance.firePositions[i] != Vector2.Zero) && (Vector2.DistanceSquared(position, GameInfo.Instance.firePositions[i]) < Math.Pow(200, 2)))
                {
                    // Applied per drop per frame, so ten drops in range lower that fire by ten
                    // times waterStrength in one frame.
                    GameInfo.Instance.fireStrength[i] -= GameInfo.Instance.waterStrength;
                }
            }
        }

    }
}
