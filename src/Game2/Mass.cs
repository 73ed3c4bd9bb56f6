/*
 * Represents one point mass in a rope simulation. Each step, Initialize clears the force,
 * ApplyForce calls add to it, and Simulate turns it into a change of velocity and position with a
 * unit time step. Only a mass whose id is ROPE gets a collision geom, which is tagged with the
 * mass and follows its position after each Simulate. Draw renders the rope sprite only while the
 * owning player's info is active and the mass is within the camera view.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Game2
{
    class Mass : DrawableComponent
    {
        public int id;
        public int playerId;
        public float mass;
        public Vector2 velocity;
        public Vector2 force;

        public Mass(int id, int playerTeam, float mass)
        {
            this.id = id;
            // The team number passed in is stored as playerId. Draw uses it to index playerInfo,
            // and the rope geom uses it as its team.
            this.playerId = playerTeam;
            this.mass = mass;

            texture = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Particles/rope");
            scale = 1.1f;
            origin = new Vector2(texture.Width / 2, texture.Height / 2);

            // Masses with any other id have no geom, so code that reaches geom must check the id
            // first.
            if (id == (int)MassId.ROPE)
            {
                geom = new Geom();
                geom.CreateRectangleGeom(texture, Vector2.Zero);
                geom.collisionCategory = (int)CollisionCategory.HELI_HOOK;
                geom.team = playerTeam;
                geom.tag = this;
                geom.name = "rope";
            }
        }

        /// <summary>
        /// Must run before each round of ApplyForce calls, otherwise forces from the previous step
        /// are counted again.
        /// </summary>
        public void Initialize()
        {
            force = Vector2.Zero;
        }

        public void ApplyForce(Vector2 force)
        {
            this.force += force;
        }

        public void Simulate()
        {
            // For example, a force of (0,10) on a mass of 2 adds (0,5) to the velocity. The
            // position then moves by the new velocity, not the old one.
            velocity += force / mass;
            position += velocity;

            if (id == (int)MassId.ROPE)
            {
                geom.position = position;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // playerId must be a valid index into playerInfo, and the owning player must be
            // active, or nothing is drawn.
            if (GameInfo.Instance.playerInfo[playerId].active && texture != null && Active && Camera.Instance.IsObjectVisibleCamera(position, texture))
            {
                Matrix transfoMatrix = Camera.Instance.CreateTransfoMatrix(1, 1);

                GameInfo.Instance.ScreenManager.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied,
                    null, null, null, null, transfoMatrix);

                GameInfo.Instance.ScreenManager.SpriteBatch.Draw(texture, position, null, Color.White, 0, origin, scale,
                    SpriteEffects.None, 0f);

                GameInfo.Instance.ScreenManager.SpriteBatch.End();
            }
        }

    }
}
