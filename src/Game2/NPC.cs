#region Using Statements

using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace Game2
{
    /// <summary>
    /// Base class from which AI classes inherit
    /// </summary>
    public class NPC : DrawableComponent
    {
        /// <summary>
        /// Null only until the constructor runs; ManageState skips the update while it is null.
        /// </summary>
        private State currentState;
        /// <summary>
        /// Mirrors the X direction, so -1 and 1 face opposite ways.
        /// </summary>
        protected int side; // {-1, 1} side on the grid around the player

        protected int life = 100;

        public Vector2 target;

        public bool attack = false;

        /// <summary>
        /// Begins in a plain State until a subclass switches states through ChangeState.
        /// </summary>
        public NPC()
        {
            currentState = new State();
        }


        public override void Reset()
        {
            // Reset reactivates the NPC and restores full life (100) before running the base
            // reset.
            Active = true;
            life = 100;

            base.Reset();
        }

        public override void Update(GameTime gameTime)
        {
            ManageState(gameTime);

            // Velocity is added to the position and then cut to 90% each frame. For example, 10
            // becomes 9 and then 8.1, so movement fades out unless something pushes again.
            geom.position += geom.velocity;
            geom.velocity *= 0.9f;

            base.Update(gameTime);
        }


        /// <summary>
        /// Call the Execute function of the current state
        /// </summary>
        /// <param name="gameTime"></param>
        public void ManageState(GameTime gameTime)
        {
            if (currentState != null)
            {
                currentState.Execute(gameTime, this);
            }
        }

        /// <summary>
        /// Change state of the NPC
        /// </summary>
        /// <param name="state"></param>
        public void ChangeState(State state)
        {
            // Exit runs on the old state before Enter runs on the new one; the new state must not
            // be null, because Enter is called on it.
            if (currentState != null)
                currentState.Exit(this);

            currentState = state;
            currentState.Enter(this);
        }
    }
}
