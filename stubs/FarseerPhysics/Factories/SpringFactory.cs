// Part of a small replacement for the Farseer Physics 2.x API used by the game: creates springs
// and adds them to a simulator.
using FarseerGames.FarseerPhysics.Dynamics;

namespace FarseerGames.FarseerPhysics.Factories
{
    /// <summary>
    /// Creates springs.
    /// </summary>
    public class SpringFactory
    {
        static readonly SpringFactory instance = new SpringFactory();

        SpringFactory()
        {
        }

        public static SpringFactory Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// A spring holding the body at its current rotation.
        /// </summary>
        public FixedAngleSpring CreateFixedAngleSpring(PhysicsSimulator physicsSimulator, Body body, float springConstant, float dampingConstant)
        {
            FixedAngleSpring spring = new FixedAngleSpring(body, springConstant, dampingConstant);
            physicsSimulator.Springs.Add(spring);
            return spring;
        }
    }
}
