namespace KaleidoscopeShared
{
    /// <summary>
    /// Names a player's controller. The game is for one player, and callers name that player's
    /// controller in several ways; every name means player one.
    /// </summary>
    public enum PlayerInputController
    {
        One = 0,
        PlayerOne = 0,
        PLAYER_ONE = 0,
        Master = 0,
        Primary = 0
    }
}
