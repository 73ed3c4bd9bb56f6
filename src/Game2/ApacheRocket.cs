/*
 * Drives one pooled rocket: the constructor builds its collision geom and leaves it inactive,
 * Reset launches it from a given spot, and Update moves it in a straight line until 3000 ms have
 * passed or it collides. Each rocket is tied to one of ten shared smoke-trail emitters, chosen by
 * playerId (0 or any other value) and id (0 to 4). The trail emitter is restarted at the rocket's
 * tail on every active frame and stopped when the rocket times out, is inactive, or explodes. A
 * collision plays the explosion effects through Explode and takes 20 life from a helicopter it
 * hits.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Game2
{
    /// <summary>
    /// This class represents an apache rocket
    /// </summary>
    class ApacheRocket : DrawableComponent
    {
        /// <summary>
        /// Movement vector; Update normalizes it, so only its direction matters and it must not be
        /// zero, since normalizing a zero vector gives NaN.
        /// </summary>
        private Vector2 direction;
        /// <summary>
        /// Launch side, 1 or -1 per the constructor docs; it mirrors the launch offset and the
        /// smoke-trail offset along X.
        /// </summary>
        private int side;
        /// <summary>
        /// Distance moved per Update call; it is not scaled by elapsed time, so the distance
        /// covered depends on the frame rate.
        /// </summary>
        private float speed = 15.0f;
        /// <summary>
        /// Milliseconds since the last Reset; Update deactivates the rocket once it passes 3000.
        /// </summary>
        private float timer;
        /// <summary>
        /// 0 selects the emitters whose names end in 0; any other value selects those ending in 1.
        /// </summary>
        private int playerId;
        /// <summary>
        /// Slot in 0..4 that picks one of the five smoke emitters for this player; any other value
        /// matches no emitter, so no trail is shown.
        /// </summary>
        private int id;

        /// <summary>
        /// Initializes a new instance of the <see cref="ApacheRocket"/> class.
        /// </summary>
        /// <param name="playerId">The player's index</param>
        /// <param name="position">Position of the rocket</param>
        /// <param name="direction">Direction of the rocket</param>
        /// <param name="angle">Angle of the rocket</param>
        /// <param name="side">Side of the rocket (right = 1, left = -1)</param>
        /// <param name="id">Index of the rocket</param>
        public ApacheRocket(int playerId, Vector2 position, Vector2 direction, float angle, int side, int id)
            : base(0)
        {
            // The geom built below also gets playerId as its team.
            this.playerId = playerId;
            this.side = side;
            this.id = id;

            this.direction = direction;

            // texture, origin and geom are members of the DrawableComponent base.
            texture = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Helicopter/rocket");
            origin = new Vector2(texture.Width / 2, texture.Height / 2);

            geom = new Geom();
            // geom.position is still the default here; the real position is set a few lines down.
            geom.CreateRectangleGeom(texture, geom.position);
            geom.OnCollision += OnCollision;
            geom.angle = angle;
            geom.team = playerId;
            geom.collisionCategory = (int)CollisionCategory.Rocket;
            // The launch offset (25 * side, 25) is rotated by the rocket's angle, so it stays in
            // the same place relative to the launcher however it is turned; at angle 0 with side 1
            // the offset is (25, 25), and at angle pi/2 the same vector becomes (-25, 25).
            Matrix rotationMatrix = Matrix.CreateRotationZ(geom.angle);
            Vector2 offset = Vector2.Transform(new Vector2(25 * side, 25), rotationMatrix);
            geom.position = position + offset;
            geom.name = "rocket";

            // Rockets are created idle and only fly after Reset, so one instance can be launched
            // again and again.
            Active = false;
        }

        /// <summary>
        /// Reset the parameters of the ApacheRocket
        /// </summary>
        /// <param name="position">Position of the rocket</param>
        /// <param name="direction">Direction of the rocket</param>
        /// <param name="angle">Angle of the rocket</param>
        /// <param name="side">Side of the rocket (right = 1, left = -1)</param>
        public void Reset(Vector2 position, Vector2 direction, float angle, int side)
        {
            SoundManagerInGame.Instance.PlaySound(SoundInGame.rocketLauch);

            // Clearing timer gives each launch a fresh 3000 ms lifetime.
            Active = true;
            timer = 0.0f;
            
            this.side = side;
            this.direction = direction;

            geom.angle = angle;
            // Same offset rule as the constructor, so a reused rocket starts from the same spot
            // relative to the launcher as a new one would.
            Matrix rotationMatrix = Matrix.CreateRotationZ(geom.angle);
            Vector2 offset = Vector2.Transform(new Vector2(25 * side, 25), rotationMatrix);
            geom.position = position + offset;
            // Unlike the constructor, Reset calls geom.Update after placing the geom.
            geom.Update();
        }
        /// <summary>
        /// Updates the specified game time.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public void Update(GameTime gameTime)
        {
            if (Active == true)
            {
                // Called every active frame, so the trail emitter keeps following the rocket's
                // current position.
                ChooseEmitter();

                direction = Vector2.Normalize(direction);
                // Example at 60 frames per second: 15 units a frame gives about 900 units a
                // second, so roughly 2700 units over the 3000 ms lifetime.
                geom.position += direction * speed;

                timer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                // Lifetime is measured in real elapsed milliseconds, while movement counts frames.
                if (timer > 3000.0f)
                {
                    RemoveEmitter(id);
                    Active = false;
                }
            }
            else
            {
                // An idle rocket stops its trail emitter again on every frame.
                RemoveEmitter(id);
            }

            // Runs in both branches, so the base component updates even while the rocket is idle.
            base.Update(gameTime);
        }
        /// <summary>
        /// Draws the specified game time.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }
        /// <summary>
        /// Removes the emitter.
        /// </summary>
        /// <param name="id">The id.</param>
        public void RemoveEmitter(int id)
        {
            // The emitter names combine slot and player: the first digit is id + 1 and the last is
            // 0 for player 0 or 1 for any other player, e.g. id 2 of player 1 is
            // rocketSmokeEmitter31.
            if (playerId == 0)
            {
                switch (id)
                {
                    case 0:
                        ParticleManager.Instance.rocketSmokeEmitter10.Stop();
                        break;
                    case 1:
                        ParticleManager.Instance.rocketSmokeEmitter20.Stop();
                        break;
                    case 2:
                        ParticleManager.Instance.rocketSmokeEmitter30.Stop();
                        break;
                    case 3:
                        ParticleManager.Instance.rocketSmokeEmitter40.Stop();
                        break;
                    case 4:
                        ParticleManager.Instance.rocketSmokeEmitter50.Stop();
                        break;
                }
                id = -1;
            }
            else
            {
                switch (id)
                {
                    case 0:
                        ParticleManager.Instance.rocketSmokeEmitter11.Stop();
                        break;
                    case 1:
                        ParticleManager.Instance.rocketSmokeEmitter21.Stop();
                        break;
                    case 2:
                        ParticleManager.Instance.rocketSmokeEmitter31.Stop();
                        break;
                    case 3:
                        ParticleManager.Instance.rocketSmokeEmitter41.Stop();
                        break;
                    case 4:
                        ParticleManager.Instance.rocketSmokeEmitter51.Stop();
                        break;
                }
                id = -1;
            }
        }

        /// <summary>
        /// Each call both resets and starts the emitter, using the same playerId/id mapping as
        /// RemoveEmitter.
        /// </summary>
        private void ChooseEmitter()
        {
            if (playerId == 0)
            {
                switch (id)
                {
                    case 0:
                        // The trail source sits 10 units behind the rocket along X, against its
                        // side: at (100, 50) with side 1 it is (90, 50), and with side -1 it is
                        // (110, 50).
                        ParticleManager.Instance.rocketSmokeEmitter10.Reset(new Vector2(geom.position.X - (10 * side), geom.position.Y), direction);
                        ParticleManager.Instance.rocketSmokeEmitter10.Start();
                        break;
                    case 1:
                        ParticleManager.Instance.rocketSmokeEmitter20.Reset(new Vector2(geom.position.X - (10 * side), geom.position.Y), direction);
                        ParticleManager.Instance.rocketSmokeEmitter20.Start();
                        break;
                    case 2:
                        ParticleManager.Instance.rocketSmokeEmitter30.Reset(new Vector2(geom.position.X - (10 * side), geom.position.Y), direction);
                        ParticleManager.Instance.rocketSmokeEmitter30.Start();
                        break;
                    case 3:
                        ParticleManager.Instance.rocketSmokeEmitter40.Reset(new Vector2(geom.position.X - (10 * side), geom.position.Y), direction);
                        ParticleManager.Instance.rocketSmokeEmitter40.Start();
                        break;
                    case 4:
                        ParticleManager.Instance.rocketSmokeEmitter50.Reset(new Vector2(geom.position.X - (10 * side), geom.position.Y), direction);
                        ParticleManager.Instance.rocketSmokeEmitter50.Start();
                        break;
                }
            }
            else
            {
                switch (id)
                {
                    case 0:
                        ParticleManager.Instance.rocketSmokeEmitter11.Reset(new Vector2(geom.position.X - (10 * side), geom.position.Y), direction);
                        ParticleManager.Instance.rocketSmokeEmitter11.Start();
                        break;
                    case 1:
                        ParticleManager.Instance.rocketSmokeEmitter21.Reset(new Vector2(geom.position.X - (10 * side), geom.position.Y), direction);
                        ParticleManager.Instance.rocketSmokeEmitter21.Start();
                        break;
                    case 2:
                        ParticleManager.Instance.rocketSmokeEmitter31.Reset(new Vector2(geom.position.X - (10 * side), geom.position.Y), direction);
                        ParticleManager.Instance.rocketSmokeEmitter31.Start();
                        break;
                    case 3:
                        ParticleManager.Instance.rocketSmokeEmitter41.Reset(new Vector2(geom.position.X - (10 * side), geom.position.Y), direction);
                        ParticleManager.Instance.rocketSmokeEmitter41.Start();
                        break;
                    case 4:
                        ParticleManager.Instance.rocketSmokeEmitter51.Reset(new Vector2(geom.position.X - (10 * side), geom.position.Y), direction);
                        ParticleManager.Instance.rocketSmokeEmitter51.Start();
                        break;
                }
            }
        }
        /// <summary>
        /// Handles the visible and audible end of a rocket; OnCollision calls it for every
        /// collision, whatever the other geom is.
        /// </summary>
        private void Explode()
        {
            SoundManagerInGame.Instance.PlaySound(SoundInGame.rocketExplosion);

            // The explosion and its smoke use single emitters shared by all rockets, placed at the
            // impact point with a zero direction.
            ParticleManager.Instance.rocketExplosionEmitter.Reset(geom.position, Vector2.Zero);
            ParticleManager.Instance.rocketExplosionEmitter.Start();

            ParticleManager.Instance.rocketSmokeExEmitter.Reset(geom.position, Vector2.Zero);
            ParticleManager.Instance.rocketSmokeExEmitter.Start();

            // Stops this rocket's trail emitter and deactivates it; Active becomes false whichever
            // player fired it.
            if (playerId == 0)
            {
                switch (id)
                {
                    case 0:
                       ParticleManager.Instance.rocketSmokeEmitter10.Stop();
                       break;
                    case 1:
                        ParticleManager.Instance.rocketSmokeEmitter20.Stop();
                        break;
                    case 2:
                        ParticleManager.Instance.rocketSmokeEmitter30.Stop();
                        break;
                    case 3:
                        ParticleManager.Instance.rocketSmokeEmitter40.Stop();
                        break;
                    case 4:
                        ParticleManager.Instance.rocketSmokeEmitter50.Stop();
                        break;
                }
                Active = false;
            }
            else
            {
                switch (id)
                {
                    case 0:
                        ParticleManager.Instance.rocketSmokeEmitter11.Stop();
                        break;
                    case 1:
                        ParticleManager.Instance.rocketSmokeEmitter21.Stop();
                        break;
                    case 2:
                        ParticleManager.Instance.rocketSmokeEmitter31.Stop();
                        break;
                    case 3:
                        ParticleManager.Instance.rocketSmokeEmitter41.Stop();
                        break;
                    case 4:
                        ParticleManager.Instance.rocketSmokeEmitter51.Stop();
                        break;
                }
                Active = false;
            }
        }
        /// <summary>
        /// geom2 is the other geom in the collision; its tag is expected to hold the Helicopter
        /// when its category is Helicopter.
        /// </summary>
        private void OnCollision(Geom geom1, Geom geom2)
        {
            Explode();
            //Line to avoid multiple collisions per rocket
            geom2.Colliding = false;
            // Only helicopter hits do damage, 20 life per rocket, but the explosion effects play
            // for anything the rocket hits.
            if (geom2.collisionCategory == (int)CollisionCategory.Helicopter)
            {
                ((Helicopter)geom2.tag).life -= 20.0f;
            }
        }
    }
}
