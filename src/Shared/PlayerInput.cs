using Microsoft.Xna.Framework;

namespace KaleidoscopeShared
{
    /// <summary>
    /// Maps a controller name to the PlayerIndex whose pad and keyboard are read. It needs no game
    /// state, so field initializers may call it while a level is being read from its file.
    /// </summary>
    public static class PlayerInput
    {
        public static PlayerIndex GetPlayerIndex(PlayerInputController controller)
        {
            // Controller values are player numbers counted from 0, as PlayerIndex is.
            return (PlayerIndex)controller;
        }
    }
}
