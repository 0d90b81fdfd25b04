// Part of a small replacement for the ProjectMercury particle API used by the game.
using System;
using Microsoft.Xna.Framework;

namespace ProjectMercury.Emitters
{
    /// <summary>
    /// Releases particles anywhere along a line centred on the trigger point, moving in random directions.
    /// </summary>
    public class LineEmitter : Emitter
    {
        /// <summary>Length of the line in pixels.</summary>
        public int Length;
        /// <summary>Angle of the line in radians; 0 is horizontal.</summary>
        public float Angle;

        protected override void GenerateOffsetAndDirection(out Vector2 offset, out Vector2 direction)
        {
            float along = Length * (float)(Random.NextDouble() - 0.5);
            offset = new Vector2((float)Math.Cos(Angle), (float)Math.Sin(Angle)) * along;
            direction = RandomDirection();
        }
    }
}
