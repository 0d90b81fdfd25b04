using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics;

namespace KaleidoscopeShared
{
    /// <summary>
    /// The one physics simulator every level object adds its bodies to. Levels empty it when they
    /// unload and step it from Level.Update.
    /// </summary>
    public static class Physics
    {
        #region Properties

        /// <summary>
        /// Created once, with a downward gravity of 1500 units per second squared: enough to keep
        /// hoppers on the ground and to make floating slow a fall, less than a fan's lift, and
        /// giving jumps of about 200 units plus 155 for the double jump.
        /// </summary>
        public static PhysicsSimulator Simulator { get; } = new PhysicsSimulator(new Vector2(0, 1500));

        #endregion
    }
}
