using System;
using Microsoft.Xna.Framework;

namespace LevelPipelineContent
{
    /// <summary>
    /// Custom EventArgs which includes the index of the player who triggered the event.
    /// </summary>
    class PlayerIndexEventArgs : EventArgs
    {
        /// <summary>
        /// The value is set once in the constructor and exposed read-only.
        /// </summary>
        PlayerIndex playerIndex;


        /// <summary>
        /// Constructor.
        /// </summary>
        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }


        /// <summary>
        /// Gets the index of the player who triggered the event.
        /// </summary>
        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }
    }
}
