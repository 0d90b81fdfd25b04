// Part of a small replacement for the Farseer Physics 2.x API used by the game: the inactivity
// controller's settings.
namespace FarseerGames.FarseerPhysics.Controllers
{
    /// <summary>
    /// Holds the settings the level writes. The game never adds it to the simulator, so it
    /// idles no bodies.
    /// </summary>
    public class InactivityController
    {
        public float ActivationDistance;
        /// <summary>In milliseconds.</summary>
        public float MaxIdleTime;
        public bool Enabled;

        public InactivityController(PhysicsSimulator physicsSimulator)
        {
        }
    }
}
