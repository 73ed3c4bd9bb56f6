using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Game2
{
    /// <summary>
    /// Objet allant composer les différents émetteurs en particules
    /// </summary>
    public class Particle
    {
        private Vector2 velocity = Vector2.Zero, position = Vector2.Zero;
        private float rotation, lifeTime, opacity = 1.0f;
        private Color color;
        private float age = 0;

        /// <summary>
        /// Constructeur avec valeurs initiales et rotations en deg
        /// </summary>
        public Particle(float lifeTime, Vector2 position, Vector2 velocity,
                        int rotation, Color color, float opacity)
        {
            this.lifeTime = lifeTime;
            this.position = position;
            this.velocity = velocity;
            // The rotation is given in degrees and stored in radians; 90 becomes about 1.571.
            this.rotation = MathHelper.ToRadians(rotation);
            this.color = color;
            this.opacity = opacity;
        }
        /// <summary>
        /// constructeur sans rotation
        /// </summary>
        public Particle(float lifeTime, Vector2 position, Vector2 velocity, Color color, float opacity)
        {
            this.lifeTime = lifeTime;
            this.position = position;
            this.velocity = velocity;
            this.color = color;
            this.opacity = opacity;
        }

        /// <summary>
        /// Méthode de mise a jour de la particule.
        /// </summary>
        /// <param name="elapsed">Temps passe depuis la derniere image</param>
        /// <param name="rotSpeed">vitesse de rotation</param>
        public void Update(float elapsed, float rotSpeed)
        {
            // Velocity is doubled, so a velocity of (10, 0) moves 20 pixels per second.
            position += velocity * elapsed * 2;
            // rotSpeed is in turns per second; 0.02 gives about 0.126 radians per second.
            rotation += MathHelper.TwoPi * elapsed * rotSpeed;

            //darken 
            age += elapsed;
            // Opacity falls linearly from 1 at birth to 0 at lifeTime; at age 1.5 of 3 it is 0.5.
            opacity = (1 - (age / lifeTime));
            // The colour keeps its 0 to 1 channels; only the alpha from opacity varies.
            color = new Color(new Vector4(color.ToVector3(), opacity));
        }
        /// <summary>
        /// Méthode d'affichage de la particule.
        /// </summary>
        /// <param name="texture"></param>
        public void Draw(Texture2D texture)
        {
            // Particles past their lifetime are skipped here even if the emitter has not removed
            // them yet.
            if (age <= lifeTime)
                GameInfo.Instance.ScreenManager.SpriteBatch.Draw(texture, position, null, color,
                                                rotation, new Vector2(texture.Width / 2, texture.Height / 2), 1.0f,
                                                SpriteEffects.None, 0);
        }


        /// <summary>
        /// Age actuelle de la particule
        /// </summary>
        public float Age
        {
            get { return age; }
            set { age = value; }
        }
        /// <summary>
        /// duree de vie.
        /// </summary>
        public float LifeTime
        {
            get { return lifeTime; }
            set { lifeTime = value; }
        }
        /// <summary>
        /// Position a l'écran.
        /// </summary>
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }
        /// <summary>
        /// Angle de l'axe de rotation
        /// </summary>
        public float Rotation
        {
            get { return rotation; }
            set { rotation = value; }
        }
        /// <summary>
        /// Vélocité de la particule
        /// </summary>
        public Vector2 Velocity
        {
            get { return velocity; }
            set { velocity = value; }
        }
    }
}
