using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Game2
{
    /// <summary>
    /// Smoke trail for one helicopter; id picks the entry in GameInfo.Instance.playerInfo whose
    /// vertical speed bends the particles.
    /// </summary>
    public class HeliSmokeEmitter : Emitter
    {
        int k = 0;
        float timer = 0;
        int speed = 20, id;
        Vector2 orientation;


        //utilise par la fumee d'helico
        public HeliSmokeEmitter(int id, Texture2D texture, Vector2 position, float lifeTime, int maxRadius)
        {
            this.id = id;
            this.texture = texture;
            this.position = position;
            this.lifeTime = lifeTime;
            this.particleCount = particleCount;
            this.MaxRadius = maxRadius;
            // Starting the timer above speed makes the first Update after Start emit a particle at
            // once instead of waiting 20 ms.
            timer = speed + 1;
        }

        /// <summary>
        /// Met a jour le temps de vie
        /// </summary>
        /// <param name="lifeTime"></param>
        public override void ChangeLifeTime(float lifeTime)
        {
            for (int i = 0; i < particles.Count; i++)
            {
                particles[i].LifeTime = lifeTime;
            }
        }

        /// <summary>
        /// Met a jour la position de l'emitter
        /// </summary>
        /// <param name="position"></param>
        public override void ChangePosition(Vector2 position)
        {
            for (int i = 0; i < particles.Count; i++)
            {
                particles[i].Position = position;
            }
        }

        /// <summary>
        /// Restet position et orientation en partant
        /// </summary>
        /// <param name="position"></param>
        /// <param name="orientation"></param>
        public override void Reset(Vector2 position, Vector2 orientation)
        {
            this.position = position;
            this.orientation = orientation;
        }

        /// <summary>
        /// Ajoute particule
        /// </summary>
        private void AddParticle()
        {
            // recupere la position de la tail de l'helico
            Vector2 normPoint1 = Vector2.Normalize(new Vector2((1f)*100f, (1f)*10));
            // The two points are opposite unit vectors scaled by 1000 below, about (995, 99) and
            // (-995, -99), which bound the random direction.
            Vector2 normPoint2 = Vector2.Normalize(new Vector2(-(1f)*100f, -(1f)*10));

            // gras x et y
            float point1x = normPoint1.X*1000f;
            float point2x = normPoint2.X*1000f;
            float point1y = normPoint1.Y*1000f;
            float point2y = normPoint2.Y*1000f;

            // num x et y aleatoire
            orientation = -Vector2.Normalize(RandomVector((int)point1x, (int)point2x, 
                                                          (int)point1y, (int)point2y));

            particles.Add(new Particle(lifeTime, position, orientation, Color.White, 1f));

            // The angle is drawn as an integer up to 2π·1000 and divided by 1000, so Rotation gets
            // a random angle from 0 to 2π.
            float rotationCap = MathHelper.Pi * 2 * 1000;

            // k indexes the particle just added, so it must equal particles.Count before the Add;
            // Update resets it after removals.
            particles[k].Age = 0;
            particles[k].Rotation = random.Next((int)rotationCap) / 1000f;
            particles[k].Velocity = orientation;
            // Speed is a random integer in [MaxRadius-10, MaxRadius); MaxRadius must be above 10
            // for Random.Next to accept the range.
            particles[k].Velocity *= random.Next(MaxRadius-10, MaxRadius);
            // Particles drifting right get the helicopter's vertical speed added and those
            // drifting left get it subtracted.
            if (particles[k].Velocity.X > 0)
                particles[k].Velocity += new Vector2(0f, GameInfo.Instance.playerInfo[id].Velocity.Y);
            else
                particles[k].Velocity -= new Vector2(0f, GameInfo.Instance.playerInfo[id].Velocity.Y);

            k++;
        }

        /// <summary>
        /// Update les particules
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // temps passe depuis la derniere image
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;


            if (Started)
            {
                // timer counts milliseconds, so speed = 20 means at most one new particle every 20
                // ms, whatever the frame rate.
                timer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                // si le computer roule plus d'un certain fps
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
                        modifiers[j].Update(particles[i], elapsed);
                    }
                    particles[i].Update(elapsed, 0.02f);
                }
                else
                {
                    // After RemoveAt the next particle shifts into index i, so i steps back to
                    // visit it.
                    particles.RemoveAt(i);
                    k = particles.Count;
                    i--;
                }
            }

            // Once every particle has expired the emitter stops itself.
            if (particles.Count == 0)
                start = false;

        }
        /// <summary>
        /// Draw particules
        /// </summary>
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
        /// Rotation d'un vecteur
        /// </summary>
        /// <param name="vector"></param>
        /// <param name="angle"></param>
        /// <returns></returns>
        private Vector2 Rotate(Vector2 vector, double angle)
        {
            // x is kept because vector.X is overwritten before the Y formula needs the old value.
            float x = vector.X;
            vector.X = x * (float)Math.Cos(angle) - vector.Y * (float)Math.Sin(angle);
            vector.Y = x * (float)Math.Sin(angle) + vector.Y * (float)Math.Cos(angle);

            return vector;
        }

    }
}
