using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Game2
{
    /// <summary>
    /// Bullet of the Apache's gun, taken from the Apache's pool and fired through Reset.
    /// </summary>
    class ApacheBullet : DrawableComponent
    {
        /// <summary>
        /// Direction
        /// </summary>
        private Vector2 direction;
        /// <summary>
        /// Speed
        /// </summary>
        private float speed = 25;

        /// <summary>
        /// Side
        /// </summary>
        private int side;

        /// <summary>
        /// Timer
        /// </summary>
        public float timer;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="playerId">Team of the shooter, so it does not hit its own helicopter</param>
        /// <param name="position"></param>
        /// <param name="direction"></param>
        /// <param name="angle"></param>
        /// <param name="side"></param>
        /// <param name="id"></param>
        public ApacheBullet(int playerId, Vector2 position, Vector2 direction, float angle, int side, int id)
            : base(id)
        {
            this.side = side;
            this.id = id;
            this.direction = direction;

            texture = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Helicopter/bullet");
            origin = new Vector2(texture.Width / 2, texture.Height / 2);

            geom = new Geom();
            geom.CreateRectangleGeom(texture, geom.position);
            geom.OnCollision += OnCollision;
            geom.angle = angle;
            geom.team = playerId;
            geom.position = position;
            geom.name = "bullet";

            name = "bullet";

            // Category 4: the player's shots that Tank, Gunner and AntiAir take damage from.
            this.geom.collisionCategory = 4;

            // Pooled bullets start inactive and are brought into play only through Reset.
            Active = false;
        }

        /// <summary>
        /// Reset
        /// </summary>
        /// <param name="position"></param>
        /// <param name="direction"></param>
        /// <param name="angle"></param>
        /// <param name="side"></param>
        public void Reset(Vector2 position, Vector2 direction, float angle, int side)
        {
            this.timer = 0;
            Active = true;

            this.side = side;
            this.direction = direction;

            geom.angle = angle;
            geom.position = position;
            geom.Update();

            SoundManagerInGame.Instance.PlaySound(SoundInGame.heliGun);
        }

        /// <summary>
        /// Update
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            if (Active)
            {
                timer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                // After 2 seconds the bullet goes back to the pool even if it hit nothing.
                if (timer > 2000)
                {
                    Active = false;
                }

                direction = Vector2.Normalize(direction);
                this.geom.position += direction * speed;
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Draw
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            if (texture != null && Active)
            {
                this.transfoMatrix = Camera.Instance.CreateTransfoMatrix(1, 1);
                GameInfo.Instance.ScreenManager.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, null, null, null, null, transfoMatrix);
                GameInfo.Instance.ScreenManager.SpriteBatch.Draw(texture, geom.position, null, Color.White, geom.angle, origin, 1.0f, SpriteEffects.None, 0.0f);
                GameInfo.Instance.ScreenManager.SpriteBatch.End();
            }
        }

        /// <summary>
        /// OnCollision event: the bullet explodes on what it hits.
        /// </summary>
        /// <param name="geom1"></param>
        /// <param name="geom2"></param>
        void OnCollision(Geom geom1, Geom geom2)
        {
            SoundManagerInGame.Instance.PlaySound(SoundInGame.bulletImpact1);

            ParticleManager.Instance.bulletExplosionEmitter.Reset(geom.position, Vector2.Zero);
            ParticleManager.Instance.bulletExplosionEmitter.Start();

            Active = false;
            geom2.Colliding = false;
        }
    }
}
