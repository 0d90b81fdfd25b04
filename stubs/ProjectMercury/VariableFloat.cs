// Part of a small replacement for the ProjectMercury particle API used by the game.
using System;

namespace ProjectMercury
{
    /// <summary>
    /// A release value: an anchor and how far each particle's value may stray from it either way.
    /// </summary>
    public struct VariableFloat
    {
        public float Anchor;
        public float Variation;

        public static implicit operator VariableFloat(float value)
        {
            return new VariableFloat { Anchor = value };
        }

        /// <summary>
        /// A value drawn evenly between Anchor - Variation and Anchor + Variation.
        /// </summary>
        internal float Sample(Random random)
        {
            return Anchor + Variation * (float)(random.NextDouble() * 2 - 1);
        }
    }
}
