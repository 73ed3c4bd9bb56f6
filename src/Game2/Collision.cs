#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace Game2
{
    /// <summary>
    /// This structure is used for storing all collisions happening each frames, and then resolving them all together
    /// </summary>
    struct Collision
    {
        public int geom1;
        public int geom2;
        /// <summary>
        /// This records one pair of colliding geoms by their int identifiers, kept in the order
        /// given, so a frame's collisions can be resolved together.
        /// </summary>
        public Collision(int geom1, int geom2)
        {
            this.geom1 = geom1;
            this.geom2 = geom2;
        }
    }
}
