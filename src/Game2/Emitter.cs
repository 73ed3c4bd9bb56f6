/*
 * Base type for particle emitters, holding the particle and modifier lists, texture, position,
 * lifetime, particle count and radius. The virtual Reset, Update, Draw, ChangeLifeTime and
 * ChangePosition hooks are empty here. Start and Stop only toggle the flag read through Started.
 * RandomVector gives integer-valued random offsets from the emitter's own Random.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Game2
{
    public class Emitter
    {
        protected List<Particle> particles = new List<Particle>();
        protected List<Modifier> modifiers = new List<Modifier>();

        protected Texture2D texture;

        protected Vector2 position = Vector2.Zero;
        protected float lifeTime = 5.0f;

        protected int particleCount = 100;

        /// <summary>
        /// Set by Start and cleared by Stop; nothing in this class acts on it.
        /// </summary>
        protected bool start = false;

        protected Random random = new Random();

        int maxRadius = 150;

        public Emitter()
        {
        }

        public virtual void Reset(Vector2 position, Vector2 orientation)
        {

        }

        public virtual void Update(GameTime gameTime)
        {
            

        }

        public virtual void Draw()
        {
            
        }

        public virtual void ChangeLifeTime(float lifeTime)
        {

        }

        public virtual void ChangePosition(Vector2 position)
        {

        }

        public void Start()
        {
            this.start = true;
        }

        public void Stop()
        {
            this.start = false;
        }

        public bool Started
        {
            get { return start; }
        }

        public List<Modifier> Modifiers
        {
            get { return modifiers; }
            set { modifiers = value; }
        }

        public Texture2D Texture
        {
            get { return texture; }
            set { texture = value; }
        }

        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        public float LifeTime
        {
            get { return lifeTime; }
            set { lifeTime = value; }
        }

        public int ParticleCount
        {
            get { return particleCount; }
            set { particleCount = value; }
        }

        public int MaxRadius
        {
            get { return maxRadius; }
            set { maxRadius = value; }
        }

        /// <summary>
        /// Next excludes its upper bound, so RandomVector(0, 10) gives components from 0 to 9.
        /// </summary>
        protected Vector2 RandomVector(int minValue, int maxValue)
        {
            return new Vector2(random.Next(minValue, maxValue), random.Next(minValue, maxValue));
        }

        /// <summary>
        /// Bounds given in either order are swapped first. Example: minValueX 5 and maxValueX -5
        /// become Next(-5, 5), giving -5 to 4. Equal bounds return that value.
        /// </summary>
        protected Vector2 RandomVector(int minValueX, int maxValueX, int minValueY, int maxValueY)
        {
            int temp = 0;
            if (maxValueX < minValueX)
            {
                temp = maxValueX;
                maxValueX = minValueX;
                minValueX = temp;
            }

            if (maxValueY < minValueY)
            {
                temp = maxValueY;
                maxValueY = minValueY;
                minValueY = temp;
            }

            return new Vector2(random.Next(minValueX, maxValueX), random.Next(minValueY, maxValueY));
        }
    }
}
