// Part of a small replacement for the ProjectMercury particle API used by the game.
using System;
using Microsoft.Xna.Framework;

namespace ProjectMercury.Emitters
{
    /// <summary>
    /// Releases particles on the edge of a circle (Ring) or anywhere inside it, moving outward
    /// from the centre (Radiate) or in random directions.
    /// </summary>
    public class CircleEmitter : Emitter
    {
        public float Radius;
        public bool Ring;
        public bool Radiate;

        protected override void GenerateOffsetAndDirection(out Vector2 offset, out Vector2 direction)
        {
            Vector2 outward = RandomDirection();
            // The square root spreads disc particles evenly over the area.
            float distance = Ring ? Radius : Radius * (float)Math.Sqrt(Random.NextDouble());
            offset = outward * distance;
            direction = Radiate ? outward : RandomDirection();
        }
    }
}
