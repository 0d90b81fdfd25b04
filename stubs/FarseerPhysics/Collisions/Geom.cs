// Part of a small replacement for the Farseer Physics 2.x API used by the game: a collision
// shape attached to a body, and the two callback delegates it raises.
using System;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Dynamics;

namespace FarseerGames.FarseerPhysics.Collisions
{
    /// <summary>Raised on every step while two geoms touch. The return value is not used.</summary>
    public delegate bool CollisionEventHandler(Geom geometry1, Geom geometry2, ContactList contactList);

    /// <summary>Raised once when two geoms that touched stop touching.</summary>
    public delegate void SeparationEventHandler(Geom geometry1, Geom geometry2);

    /// <summary>
    /// A convex polygon fixed to a body (circles are regular polygons). It follows its body at
    /// once whenever the body moves or turns.
    /// </summary>
    public class Geom
    {
        #region Fields

        /// <summary>The game object that owns the geom, for the handlers to identify it.</summary>
        public object Tag;
        /// <summary>What the geom is.</summary>
        public CollisionCategory CollisionCategories = CollisionCategory.All;
        /// <summary>What the geom accepts; a pair collides if either geom accepts the other.</summary>
        public CollisionCategory CollidesWith = CollisionCategory.All;
        /// <summary>Geoms sharing a non-zero group never collide.</summary>
        public int CollisionGroup;
        /// <summary>False: the geom takes part in no new pair.</summary>
        public bool CollisionEnabled = true;
        /// <summary>False: contacts and callbacks still happen, but nothing is pushed.</summary>
        public bool CollisionResponseEnabled = true;
        /// <summary>A pair uses the average of both coefficients.</summary>
        public float FrictionCoefficient;
        /// <summary>A pair uses the average of both coefficients.</summary>
        public float RestitutionCoefficient;
        public CollisionEventHandler OnCollision;
        public SeparationEventHandler OnSeparation;

        internal readonly Body Body;
        internal readonly int Id;
        /// <summary>Corners in world space, wound so that the edge normals point outwards.</summary>
        internal readonly Vector2[] WorldVertices;
        /// <summary>WorldNormals[i] is the outward normal of the edge from corner i to corner i + 1.</summary>
        internal readonly Vector2[] WorldNormals;
        internal Vector2 Min, Max;

        static int nextId;
        readonly Vector2[] localVertices;
        readonly Vector2[] localNormals;

        #endregion

        #region Initialization

        /// <summary>
        /// Recentres the vertices on their centroid, turns them by rotationOffset and moves them
        /// by offset, both in the body's frame, then attaches the geom to the body.
        /// </summary>
        internal Geom(Body body, Vertices vertices, Vector2 offset, float rotationOffset)
        {
            Body = body;
            Id = nextId++;
            Vector2 centroid = Vector2.Zero;
            foreach (Vector2 vertex in vertices)
            {
                centroid += vertex / vertices.Count;
            }
            Matrix transform = Matrix.CreateRotationZ(rotationOffset) * Matrix.CreateTranslation(offset.X, offset.Y, 0);
            int count = vertices.Count;
            localVertices = new Vector2[count];
            float area = 0;
            for (int i = 0; i < count; i++)
            {
                localVertices[i] = Vector2.Transform(vertices[i] - centroid, transform);
                area += Body.Cross(vertices[i], vertices[(i + 1) % count]);
            }
            if (area < 0)
            {
                Array.Reverse(localVertices);
            }
            localNormals = new Vector2[count];
            for (int i = 0; i < count; i++)
            {
                Vector2 edge = localVertices[(i + 1) % count] - localVertices[i];
                localNormals[i] = Vector2.Normalize(new Vector2(edge.Y, -edge.X));
            }
            WorldVertices = new Vector2[count];
            WorldNormals = new Vector2[count];
            body.Geoms.Add(this);
            Update();
        }

        #endregion

        #region Internal Methods

        /// <summary>Recomputes the world corners, normals and bounding box from the body.</summary>
        internal void Update()
        {
            Matrix transform = Matrix.CreateRotationZ(Body.Rotation) * Matrix.CreateTranslation(Body.Position.X, Body.Position.Y, 0);
            Min = new Vector2(float.MaxValue);
            Max = new Vector2(float.MinValue);
            for (int i = 0; i < localVertices.Length; i++)
            {
                WorldVertices[i] = Vector2.Transform(localVertices[i], transform);
                WorldNormals[i] = Vector2.TransformNormal(localNormals[i], transform);
                Min = Vector2.Min(Min, WorldVertices[i]);
                Max = Vector2.Max(Max, WorldVertices[i]);
            }
        }

        /// <summary>Whether the bounding boxes overlap.</summary>
        internal bool Overlaps(Geom other)
        {
            return Min.X <= other.Max.X && other.Min.X <= Max.X && Min.Y <= other.Max.Y && other.Min.Y <= Max.Y;
        }

        /// <summary>
        /// The pair filter: both bodies enabled and not disposed, not the same body, not both
        /// static, no shared non-zero group, and either geom accepting the other's categories.
        /// CollisionEnabled is not part of it: it only stops new pairs, so a pair already
        /// touching goes on until it separates.
        /// </summary>
        internal bool CanCollideWith(Geom other)
        {
            Body a = Body, b = other.Body;
            return a != b && a.Enabled && b.Enabled && !a.IsDisposed && !b.IsDisposed && !(a.IsStatic && b.IsStatic)
                && (CollisionGroup == 0 || CollisionGroup != other.CollisionGroup)
                && ((CollisionCategories & other.CollidesWith) != CollisionCategory.None
                    || (other.CollisionCategories & CollidesWith) != CollisionCategory.None);
        }

        #endregion
    }
}
