// Part of a small replacement for the Farseer Physics 2.x API used by the game: an axis-aligned
// box the game uses for range and culling tests.
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Collisions
{
    /// <summary>
    /// An axis-aligned box given by its minimum and maximum corners.
    /// </summary>
    public class AABB
    {
        #region Fields

        Vector2 min;
        Vector2 max;

        #endregion

        #region Initialization

        public AABB(Vector2 min, Vector2 max)
        {
            this.min = min;
            this.max = max;
        }

        #endregion

        #region Properties

        /// <summary>The centre; setting it moves the box without resizing it.</summary>
        public Vector2 Position
        {
            get { return (min + max) / 2; }
            set
            {
                Vector2 shift = value - Position;
                min += shift;
                max += shift;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>Whether the point lies inside the box or on its edge.</summary>
        public bool Contains(Vector2 point)
        {
            return point.X >= min.X && point.X <= max.X && point.Y >= min.Y && point.Y <= max.Y;
        }

        #endregion
    }
}
