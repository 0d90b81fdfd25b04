// Part of a small replacement for the Farseer Physics 2.x API used by the game: creates bodies
// and adds them to a simulator.
using FarseerGames.FarseerPhysics.Dynamics;

namespace FarseerGames.FarseerPhysics.Factories
{
    /// <summary>
    /// Creates bodies at the origin, unrotated, with the moment of inertia of their shape.
    /// </summary>
    public class BodyFactory
    {
        static readonly BodyFactory instance = new BodyFactory();

        BodyFactory()
        {
        }

        public static BodyFactory Instance
        {
            get { return instance; }
        }

        public Body CreateRectangleBody(PhysicsSimulator physicsSimulator, float width, float height, float mass)
        {
            return Add(physicsSimulator, new Body(mass, mass * (width * width + height * height) / 12));
        }

        public Body CreateCircleBody(PhysicsSimulator physicsSimulator, float radius, float mass)
        {
            return Add(physicsSimulator, new Body(mass, mass * radius * radius / 2));
        }

        static Body Add(PhysicsSimulator physicsSimulator, Body body)
        {
            physicsSimulator.Bodies.Add(body);
            return body;
        }
    }
}
