// Part of a small replacement for the ProjectMercury particle API used by the game.
namespace ProjectMercury.Modifiers
{
    /// <summary>
    /// Changes live particles every update. One instance may serve several emitters, so a
    /// modifier keeps no per-emitter state.
    /// </summary>
    public abstract class Modifier
    {
        public abstract void Process(float elapsedSeconds, ref Particle particle);
    }
}
