// Part of a small replacement for the Farseer Physics 2.x API used by the game: creates joints
// and adds them to a simulator.
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Dynamics.Joints;

namespace FarseerGames.FarseerPhysics.Factories
{
    /// <summary>
    /// Creates joints.
    /// </summary>
    public class JointFactory
    {
        static readonly JointFactory instance = new JointFactory();

        JointFactory()
        {
        }

        public static JointFactory Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Pins the body to worldAnchor, taking the body's current position and rotation.
        /// </summary>
        public FixedRevoluteJoint CreateFixedRevoluteJoint(PhysicsSimulator physicsSimulator, Body body, Vector2 worldAnchor)
        {
            FixedRevoluteJoint joint = new FixedRevoluteJoint(body, worldAnchor);
            physicsSimulator.Joints.Add(joint);
            return joint;
        }
    }
}
