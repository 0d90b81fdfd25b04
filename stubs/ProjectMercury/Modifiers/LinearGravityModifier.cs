// Part of a small replacement for the ProjectMercury particle API used by the game.
using Microsoft.Xna.Framework;

namespace ProjectMercury.Modifiers
{
    /// <summary>
    /// Accelerates particles by a constant Gravity, in pixels per second squared.
    /// </summary>
    public class LinearGravityModifier : Modifier
    {
        public Vector2 Gravity;

        public override void Process(float elapsedSeconds, ref Particle particle)
        {
            particle.Velocity += Gravity * elapsedSeconds;
        }
    }
}
