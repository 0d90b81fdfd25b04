// Part of a small replacement for the Farseer Physics 2.x API used by the game: the record of a
// pair of geoms whose boxes overlap, which finds their contacts and resolves them.
using System;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Dynamics;

namespace FarseerGames.FarseerPhysics.Collisions
{
    /// <summary>
    /// A pair of geoms (the lower id first). Contacts come from the separating axis test and
    /// clipping of the incident edge against the reference face, at most two per pair, so a
    /// small box on a box thousands of pixels wide gets two solid contacts.
    /// </summary>
    internal class Arbiter
    {
        #region Fields

        internal readonly Geom GeomA;
        internal readonly Geom GeomB;
        internal readonly long Key;
        internal readonly ContactList Contacts = new ContactList();
        /// <summary>Whether the pair had contacts in the previous step.</summary>
        internal bool Touching;

        bool responding;
        float friction;

        #endregion

        #region Initialization

        internal Arbiter(Geom a, Geom b)
        {
            GeomA = a;
            GeomB = b;
            Key = KeyOf(a, b);
        }

        internal static long KeyOf(Geom a, Geom b)
        {
            return ((long)Math.Min(a.Id, b.Id) << 32) | (uint)Math.Max(a.Id, b.Id);
        }

        #endregion

        #region Collision

        /// <summary>
        /// Refills Contacts for the current positions: empty unless the shapes overlap or touch.
        /// </summary>
        internal void Collide()
        {
            Contacts.Clear();
            int edgeA, edgeB;
            float separationA, separationB;
            if (!GeomA.Overlaps(GeomB) || (separationA = MaxSeparation(GeomA, GeomB, out edgeA)) > 0
                || (separationB = MaxSeparation(GeomB, GeomA, out edgeB)) > 0)
            {
                return;
            }

            // The reference face is the one of least penetration, preferring A on near ties.
            bool flip = separationB > separationA + 0.001f;
            Geom reference = flip ? GeomB : GeomA;
            Geom incident = flip ? GeomA : GeomB;
            int edge = flip ? edgeB : edgeA;
            Vector2 normal = reference.WorldNormals[edge];
            Vector2 v1 = reference.WorldVertices[edge];
            Vector2 v2 = reference.WorldVertices[(edge + 1) % reference.WorldVertices.Length];

            // The incident edge is the one facing the reference face most directly.
            int incidentEdge = 0;
            for (int i = 1; i < incident.WorldNormals.Length; i++)
            {
                if (Vector2.Dot(incident.WorldNormals[i], normal) < Vector2.Dot(incident.WorldNormals[incidentEdge], normal))
                {
                    incidentEdge = i;
                }
            }
            Vector2 w1 = incident.WorldVertices[incidentEdge];
            Vector2 w2 = incident.WorldVertices[(incidentEdge + 1) % incident.WorldVertices.Length];

            Vector2 tangent = Vector2.Normalize(v2 - v1);
            if (!Clip(ref w1, ref w2, -tangent, -Vector2.Dot(tangent, v1)) || !Clip(ref w1, ref w2, tangent, Vector2.Dot(tangent, v2)))
            {
                return;
            }
            AddContact(w1, normal, v1, flip);
            AddContact(w2, normal, v1, flip);
        }

        /// <summary>
        /// The largest, over a's edges, of how far b lies outside that edge (negative when b
        /// overlaps it), and the edge that gives it.
        /// </summary>
        static float MaxSeparation(Geom a, Geom b, out int edge)
        {
            edge = 0;
            float best = float.MinValue;
            for (int i = 0; i < a.WorldVertices.Length; i++)
            {
                float separation = float.MaxValue;
                foreach (Vector2 vertex in b.WorldVertices)
                {
                    separation = Math.Min(separation, Vector2.Dot(a.WorldNormals[i], vertex - a.WorldVertices[i]));
                }
                if (separation > best)
                {
                    best = separation;
                    edge = i;
                }
            }
            return best;
        }

        /// <summary>
        /// Cuts the segment p1-p2 to the side where Dot(direction, p) &lt;= offset; false if none
        /// of it is left.
        /// </summary>
        static bool Clip(ref Vector2 p1, ref Vector2 p2, Vector2 direction, float offset)
        {
            float d1 = Vector2.Dot(direction, p1) - offset;
            float d2 = Vector2.Dot(direction, p2) - offset;
            if (d1 > 0 && d2 > 0)
            {
                return false;
            }
            if (d1 > 0)
            {
                p1 += (p2 - p1) * (d1 / (d1 - d2));
            }
            else if (d2 > 0)
            {
                p2 += (p1 - p2) * (d2 / (d2 - d1));
            }
            return true;
        }

        /// <summary>
        /// Adds the incident point as a contact if it lies on or behind the reference face,
        /// placed midway between the two surfaces, with the normal pointing from A to B.
        /// </summary>
        void AddContact(Vector2 point, Vector2 normal, Vector2 faceVertex, bool flip)
        {
            float separation = Vector2.Dot(normal, point - faceVertex);
            if (separation <= 0)
            {
                Contacts.Add(new Contact(point - normal * (separation / 2), flip ? -normal : normal, separation));
            }
        }

        #endregion

        #region Solver

        /// <summary>
        /// Readies the contacts for the solver, unless either geom has its response off.
        /// </summary>
        internal void Prepare()
        {
            responding = GeomA.CollisionResponseEnabled && GeomB.CollisionResponseEnabled;
            if (!responding)
            {
                return;
            }
            Body a = GeomA.Body, b = GeomB.Body;
            friction = (GeomA.FrictionCoefficient + GeomB.FrictionCoefficient) / 2;
            float restitution = (GeomA.RestitutionCoefficient + GeomB.RestitutionCoefficient) / 2;
            foreach (Contact contact in Contacts)
            {
                contact.OffsetA = contact.Position - a.Position;
                contact.OffsetB = contact.Position - b.Position;
                contact.NormalMass = EffectiveMass(a, b, contact, contact.Normal);
                contact.TangentMass = EffectiveMass(a, b, contact, Tangent(contact));
                float approach = Vector2.Dot(RelativeVelocity(a, b, contact, false), contact.Normal);
                contact.VelocityBias = approach < -PhysicsSimulator.RestitutionThreshold ? -restitution * approach : 0;
                contact.NormalImpulse = contact.TangentImpulse = contact.BiasImpulse = 0;
            }
        }

        /// <summary>
        /// One solver pass. On the velocities: a normal impulse that stops the approach (or
        /// bounces), then friction up to the friction coefficient times the normal impulse. On
        /// the push-out velocities: a normal impulse that removes part of the penetration.
        /// </summary>
        internal void Solve(bool bias, float dt)
        {
            if (!responding)
            {
                return;
            }
            Body a = GeomA.Body, b = GeomB.Body;
            foreach (Contact contact in Contacts)
            {
                float target = bias
                    ? PhysicsSimulator.Baumgarte / dt * Math.Max(-contact.Separation - PhysicsSimulator.Slop, 0)
                    : contact.VelocityBias;
                float lambda = contact.NormalMass * (target - Vector2.Dot(RelativeVelocity(a, b, contact, bias), contact.Normal));
                ref float accumulated = ref (bias ? ref contact.BiasImpulse : ref contact.NormalImpulse);
                float total = Math.Max(accumulated + lambda, 0);
                Apply(a, b, contact, contact.Normal * (total - accumulated), bias);
                accumulated = total;
                if (bias)
                {
                    continue;
                }

                Vector2 tangent = Tangent(contact);
                float limit = friction * contact.NormalImpulse;
                lambda = -contact.TangentMass * Vector2.Dot(RelativeVelocity(a, b, contact, false), tangent);
                total = MathHelper.Clamp(contact.TangentImpulse + lambda, -limit, limit);
                Apply(a, b, contact, tangent * (total - contact.TangentImpulse), false);
                contact.TangentImpulse = total;
            }
        }

        static Vector2 Tangent(Contact contact)
        {
            return new Vector2(-contact.Normal.Y, contact.Normal.X);
        }

        static Vector2 RelativeVelocity(Body a, Body b, Contact contact, bool bias)
        {
            return b.VelocityAt(contact.OffsetB, bias) - a.VelocityAt(contact.OffsetA, bias);
        }

        static float EffectiveMass(Body a, Body b, Contact contact, Vector2 direction)
        {
            float ra = Body.Cross(contact.OffsetA, direction), rb = Body.Cross(contact.OffsetB, direction);
            float k = a.InverseMass + b.InverseMass + a.InverseInertia * ra * ra + b.InverseInertia * rb * rb;
            return k > 0 ? 1 / k : 0;
        }

        static void Apply(Body a, Body b, Contact contact, Vector2 impulse, bool bias)
        {
            a.ApplyImpulseAt(-impulse, contact.OffsetA, bias);
            b.ApplyImpulseAt(impulse, contact.OffsetB, bias);
        }

        #endregion
    }
}
