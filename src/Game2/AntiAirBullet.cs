/*
 * Runs one reusable anti-air projectile. The constructor builds its collision shape but leaves it
 * inactive. Reset arms it at a new position, direction and angle and plays the firing sound. While
 * active, Update moves it a fixed step per call along its direction and switches it off once more
 * than 2000 ms have passed since Reset. Draw renders it red with additive blending through the
 * camera matrix. The collision callback makes it explode, and takes 3 life from a helicopter it
 * hits.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System;

namespace Game2
{
    class AntiAirBullet : DrawableComponent
    {

        /// <summary>
        /// Distance moved on each Update call. It is not scaled by elapsed time, so the bullet's
        /// real speed depends on how often Update is called.
        /// </summary>
        private float speed = 30;
        private Vector2 direction;
        private int side;
        /// <summary>
        /// Milliseconds accumulated since the last Reset.
        /// </summary>
        public float timer;
        private int id;

        /// <summary>
        /// The bullet starts inactive, so it is neither moved nor drawn until Reset is called.
        /// </summary>
        public AntiAirBullet(Vector2 position, Vector2 direction, float angle, int side, int id)
            : base((int)DrawableComponentType.Explosion)
        {
            this.side = side;
            this.id = id;
            this.direction = direction;
            texture = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Helicopter/bullet");
            origin = new Vector2(texture.Width / 2, texture.Height / 2);
            geom = new Geom();

            // The rectangle is sized from the bullet texture. The geom's position is assigned a
            // few lines below.
            geom.CreateRectangleGeom(texture, geom.position);

            geom.OnCollision += OnCollision;
            geom.angle = angle;
            geom.team = (int)EntityTeam.NPC;
            geom.position = position;

            geom.name = "antiairbullet";
            geom.collisionCategory = 7;
            this.Active = false;
        }

        /// <summary>
        /// Re-arms the bullet for reuse. The timer is zeroed before Active is set, so the 2000 ms
        /// lifetime restarts from this call.
        /// </summary>
        public void Reset(Vector2 position, Vector2 direction, float angle, int side, int id)
        {
            timer = 0;
            Active = true;

            this.side = side;
            this.id = id;
            this.direction = direction;
            this.geom.angle = angle;
            this.geom.position = position;
            // geom.Update runs after the new angle and position are set, so it works with the new
            // pose.
            geom.Update();
            SoundManagerInGame.Instance.PlaySound(SoundInGame.antiairfire);
        }

        public void Update(GameTime gameTime)
        {
            if (Active)
            {
                timer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                // The comparison is strict. On the update where the timer passes 2000 the bullet
                // is switched off, but it still takes this frame's step, because the move below is
                // not in an else branch.
                if (timer > 2000)
                {
                    this.Active = false;
                }

                // Normalizing keeps each step exactly speed long, whatever the length of the
                // direction passed in. For example, a direction of (3,4) becomes (0.6,0.8), and
                // the step is (18,24).
                direction = Vector2.Normalize(direction);
                geom.position += direction * speed;
            }


            base.Update(gameTime);
        }

        public void Draw(GameTime gameTime)
        {
            if (texture != null && Active)
            {
                // The camera matrix is rebuilt on every draw, so the bullet follows the current
                // camera pan and zoom.
                transfoMatrix = Camera.Instance.CreateTransfoMatrix(1, 1);

                GameInfo.Instance.ScreenManager.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive,
                    null, null, null, null, transfoMatrix);

                // The sprite is drawn in red at 2.5 times its size and rotated by the geom angle
                // around the texture centre.
                GameInfo.Instance.ScreenManager.SpriteBatch.Draw(texture, geom.position, null, Color.Red, geom.angle, origin, 2.5f,
                    SpriteEffects.None, 0f);

                GameInfo.Instance.ScreenManager.SpriteBatch.End();
            }
        }
        /// <summary>
        /// Plays the hit sound, restarts the shared bullet-explosion emitter at the bullet's
        /// position, and deactivates the bullet.
        /// </summary>
        private void Explode()
        {
            SoundManagerInGame.Instance.PlaySound(SoundInGame.antiairhit);
            ParticleManager.Instance.bulletExplosionEmitter.Reset(geom.position, Vector2.Zero);
            ParticleManager.Instance.bulletExplosionEmitter.Start();
            Active = false;
        }

        /// <summary>
        /// Any collision explodes the bullet and sets Colliding to false on the other geom. Only a
        /// geom named "helico" also loses life, and its tag is cast to Helicopter to subtract 3.
        /// </summary>
        private void OnCollision(Geom geom1, Geom geom2)
        {
            Explode();
            geom2.Colliding = false;
            if (geom2.name == "helico")
            {
                ((Helicopter)geom2.tag).life -= 3;
            }
        }

    }
}
