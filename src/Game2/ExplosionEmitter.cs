/*
 * Produces a one-shot burst of particles. Reset spawns particleCount particles at one point, each
 * with a random vector bounded by MaxRadius. While the emitter is started, Update runs them
 * through the modifiers and removes each once its Age reaches lifeTime. The three constructors
 * differ only in whether color and rotation speed are given; otherwise these default to white and
 * 0.05.
 */
#region Using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace Game2
{
    public class ExplosionEmitter : Emitter
    {
        // fields
        int k = 0;
        private Color color = Color.White;
        /// <summary>
        /// Passed as the second argument to every particle's Update on each frame.
        /// </summary>
        private float rotSpeed = 0.05f;

        // constructor
        public ExplosionEmitter(Texture2D texture, Vector2 position, float lifeTime, int particleCount, int maxRadius)
        {
            this.texture = texture;
            this.position = position;
            this.lifeTime = lifeTime;
            this.particleCount = particleCount;
            this.MaxRadius = maxRadius;
            
            
        }

        public ExplosionEmitter(Texture2D texture, Vector2 position, float lifeTime, int particleCount, int maxRadius, Color color)
        {
            this.texture = texture;
            this.position = position;
            this.lifeTime = lifeTime;
            this.particleCount = particleCount;
            this.MaxRadius = maxRadius;
            this.color = color;

        }

        public ExplosionEmitter(Texture2D texture, Vector2 position, float lifeTime, int particleCount, int maxRadius, Color color, float rotationSpeed)
        {
            this.texture = texture;
            this.position = position;
            this.lifeTime = lifeTime;
            this.particleCount = particleCount;
            this.MaxRadius = maxRadius;
            this.color = color;
            this.rotSpeed = rotationSpeed;

        }

        // methods
        public override void ChangeLifeTime(float lifeTime)
        {
            for (int i = 0; i < particles.Count; i++)
                particles[i].LifeTime = lifeTime;
        }

        public override void ChangePosition(Vector2 position)
        {
            for (int i = 0; i < particles.Count; i++)
                particles[i].Position = position;
        }

        public override void Reset(Vector2 position, Vector2 orientation)
        {

            for (int i = 0; i < particleCount; i++)
            {
                    // New particles are appended to any that are still alive, so a second Reset
                    // before they expire adds another particleCount; -MaxRadius and MaxRadius are
                    // the bounds given to RandomVector.
                    particles.Add(new Particle(lifeTime, position, RandomVector(-MaxRadius, MaxRadius), random.Next(360), color, 1));
            }
            // k follows the particle count here and after each removal in Update.
            k = particles.Count;
        }

        // update method
        public override void Update(GameTime gameTime)
        {
            double totalTimeElapsed = gameTime.ElapsedGameTime.TotalSeconds;

            // Particles only age while started; a stopped burst keeps its particles unchanged, and
            // Draw also skips them.
            if (Started)
            {
                for (int i = 0; i < particles.Count; i++)
                {
                    if (particles[i].Age < lifeTime)
                    {
                        for (int j = 0; j < modifiers.Count; j++)
                        {
                            modifiers[j].Update(particles[i], (float)totalTimeElapsed);
                        }
                        particles[i].Update((float)totalTimeElapsed, rotSpeed);
                    }
                    else
                    {
                        // RemoveAt shifts the next particle into slot i, so i steps back to
                        // update it this frame.
                        particles.RemoveAt(i);
                        k = particles.Count;
                        i--;
                    }

                    
                }
            }
            // Once the last particle is gone, start is cleared, so Draw shows nothing after that.
            if (particles.Count == 0)
            {
                start = false;
            }

        }

        // draw method
        public override void Draw()
        {

            // Nothing is drawn while the emitter is not started, even when particles remain.
            if (Started)
            {
                for (int i = 0; i < particles.Count; i++)
                {
                    particles[i].Draw(texture);
                }
            }


        }
    }
}
