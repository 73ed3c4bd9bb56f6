using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Game2
{
    /// <summary>
    /// Base class for effects applied to one particle per update. elapsed is the time step handed
    /// down by the caller.
    /// </summary>
    public abstract class Modifier
    {
        #region Enable/Disable Modifier
        /// <summary>
        /// If the Modifier is not enabled there will be no change to any particle when the
        /// Update call is made
        /// </summary>
        protected bool enabled = false;
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }
        #endregion

        /// <summary>
        /// Implementations are expected to leave the particle unchanged when Enabled is false.
        /// </summary>
        public abstract void Update(Particle particle, float elapsed);
    }
}
