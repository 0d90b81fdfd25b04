namespace KaleidoscopeShared
{
    /// <summary>
    /// Settings shared by the whole game.
    /// </summary>
    public static class GameConstants
    {
        /// <summary>
        /// The controller that drives the player character.
        /// </summary>
        public static readonly PlayerInputController PlayerIndexInControl = PlayerInputController.One;
    }
}
