// Part of a small replacement for the ProjectMercury particle API used by the game.
using Microsoft.Xna.Framework;

namespace ProjectMercury
{
    /// <summary>
    /// One live particle. Age runs from 0 at release to 1 at the end of the emitter's term.
    /// </summary>
    public struct Particle
    {
        public Vector2 Position;
        public Vector2 Velocity;
        public Vector3 Colour;
        public float Scale;
        public float Opacity;
        public float Age;
    }
}
