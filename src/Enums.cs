/*
 * Enumerations shared by level content: facing direction, player ground state and current action,
 * terrain, item, character and key kinds, and three color sets. Vision and PlayerVision declare
 * the same two members as separate types, so a value of one must be cast or mapped to use it as
 * the other.
 */
namespace LevelPipelineContent
{
    public enum Vision
    {
        LookingLeft,
        LookingRight
    }
    public enum PlayerState
    {
        OnGround,
        InAir
    }
    /// <summary>
    /// HorizontalMoving carries a player standing on it only while the action is Idle; any other
    /// action, such as Run, leaves the player in place.
    /// </summary>
    public enum PlayerAction
    {
        Idle,
        Run,
        Jump,
        DoubleJump,
        Float,
        Fall,
        Dance,
        CloseBlackHole
    }
    public enum PlayerVision
    {
        LookingLeft,
        LookingRight
    }
    public enum TerrainType
    {
        Ground,
        Hazard
    }
    public enum ItemType
    {
        Pigment,
        PigmentUpgrade,
        LostColor
    }
    public enum CharacterType
    {
        Friend,
        Walker,
        Hopper,
        Pusher,
        Copycat,
        Samurai,
        Shooter
    }
    public enum KeyType
    {
        World1,
        World2,
        World3,
        World4
    }
    /// <summary>
    /// The member order differs between ColorOrbType, ColorType and LanternType, so
    /// their numeric values do not match across these enums.
    /// </summary>
    public enum ColorOrbType
    {
        Purple,
        Orange,
        Green
    }
    public enum ColorType
    {
        Green,
        Orange,
        Purple
    }
    public enum LanternType
    {
        Green,
        Purple,
        Orange
    }
}
