// Part of a small replacement for the ProjectMercury particle API used by the game.
using Microsoft.Xna.Framework;

namespace ProjectMercury.Modifiers
{
    /// <summary>
    /// Fades particles from Initial opacity at release to Ultimate at the end of their term.
    /// </summary>
    public class OpacityModifier : Modifier
    {
        public float Initial;
        public float Ultimate;

        public override void Process(float elapsedSeconds, ref Particle particle)
        {
            particle.Opacity = MathHelper.Lerp(Initial, Ultimate, particle.Age);
        }
    }
}
