// Part of a small replacement for the Farseer Physics 2.x API used by the game: creates geoms
// and adds them to a simulator.
using System;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;

namespace FarseerGames.FarseerPhysics.Factories
{
    /// <summary>
    /// Creates polygon and circle geoms on a body. The collision grid size is not used.
    /// </summary>
    public class GeomFactory
    {
        static readonly GeomFactory instance = new GeomFactory();

        GeomFactory()
        {
        }

        public static GeomFactory Instance
        {
            get { return instance; }
        }

        public Geom CreatePolygonGeom(PhysicsSimulator physicsSimulator, Body body, Vertices vertices, float collisionGridSize)
        {
            return CreatePolygonGeom(physicsSimulator, body, vertices, Vector2.Zero, 0, collisionGridSize);
        }

        /// <summary>
        /// The polygon is recentred on its centroid, then turned and offset in the body's frame.
        /// </summary>
        public Geom CreatePolygonGeom(PhysicsSimulator physicsSimulator, Body body, Vertices vertices, Vector2 positionOffset, float rotationOffset, float collisionGridSize)
        {
            Geom geom = new Geom(body, vertices, positionOffset, rotationOffset);
            physicsSimulator.Geoms.Add(geom);
            return geom;
        }

        /// <summary>
        /// A circle as a regular polygon with numberOfEdges corners on the radius, the first one
        /// on the +X axis (4 edges make a diamond).
        /// </summary>
        public Geom CreateCircleGeom(PhysicsSimulator physicsSimulator, Body body, float radius, int numberOfEdges)
        {
            Vertices vertices = new Vertices();
            for (int i = 0; i < numberOfEdges; i++)
            {
                double angle = 2 * Math.PI * i / numberOfEdges;
                vertices.Add(new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * radius);
            }
            return CreatePolygonGeom(physicsSimulator, body, vertices, 0);
        }
    }
}
