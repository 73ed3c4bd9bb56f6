/*
 * Carries the PlayerIndex of the controller that triggered a menu event. The value is set once in
 * the constructor and can only be read.
 */
using System;
using Microsoft.Xna.Framework;

namespace MenuGameState
{
    class PlayerIndexEventArgs : EventArgs
    {
        private PlayerIndex playerIndex;

        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }

        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }
    }
}
