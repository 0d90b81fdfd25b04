// Part of a small replacement for the Farseer Physics 2.x API used by the game: the simulator
// that owns every body, geom, joint and spring and advances them one step at a time.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Dynamics.Joints;

namespace FarseerGames.FarseerPhysics
{
    /// <summary>
    /// The physics world, in pixels with Y down and radians. The factories add what they create;
    /// Update advances everything by one step and raises the collision callbacks.
    /// </summary>
    public class PhysicsSimulator
    {
        #region Constants

        /// <summary>Solver passes per step, for velocities and again for position correction.</summary>
        internal const int Iterations = 8;
        /// <summary>Fraction of a penetration or joint drift removed per step.</summary>
        internal const float Baumgarte = 0.5f;
        /// <summary>Penetration in pixels left uncorrected, so resting contacts persist.</summary>
        internal const float Slop = 0.05f;
        /// <summary>Approach speed in pixels per second below which contacts do not bounce.</summary>
        internal const float RestitutionThreshold = 60f;

        #endregion

        #region Fields

        /// <summary>Acceleration applied to every body that does not ignore gravity.</summary>
        public Vector2 Gravity;

        internal readonly List<Body> Bodies = new List<Body>();
        internal readonly List<Geom> Geoms = new List<Geom>();
        internal readonly List<FixedRevoluteJoint> Joints = new List<FixedRevoluteJoint>();
        internal readonly List<FixedAngleSpring> Springs = new List<FixedAngleSpring>();

        readonly List<Arbiter> arbiters = new List<Arbiter>();
        readonly Dictionary<long, Arbiter> arbiterTable = new Dictionary<long, Arbiter>();

        #endregion

        #region Initialization

        public PhysicsSimulator(Vector2 gravity)
        {
            Gravity = gravity;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Removes every body, geom, joint, spring and contact. Gravity is kept.
        /// </summary>
        public void Clear()
        {
            Bodies.Clear();
            Geoms.Clear();
            Joints.Clear();
            Springs.Clear();
            arbiters.Clear();
            arbiterTable.Clear();
        }

        /// <summary>
        /// Advances the world by dt seconds: drops disposed objects and pairs that no longer pass
        /// the filter, finds contacts and raises OnCollision for every touching pair, then
        /// OnSeparation for pairs that stopped touching, then applies forces, solves contacts and
        /// joints, and moves the bodies.
        /// </summary>
        public void Update(float dt)
        {
            Bodies.RemoveAll(b => b.IsDisposed);
            Geoms.RemoveAll(g => g.Body.IsDisposed);
            RemoveArbiters(a => !a.GeomA.CanCollideWith(a.GeomB));

            FindPairs();
            Collide();

            foreach (FixedAngleSpring spring in Springs)
            {
                spring.Apply();
            }
            foreach (Body body in Bodies)
            {
                body.IntegrateVelocity(Gravity, dt);
            }

            Solve(dt);

            foreach (Body body in Bodies)
            {
                if (body.Moves)
                {
                    body.IntegratePosition(dt);
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Creates a pair record for each enabled geom of a moving body whose box overlaps another
        /// enabled geom that passes the filter. Each pair gets one record, keyed by the two geom
        /// ids.
        /// </summary>
        void FindPairs()
        {
            for (int i = 0; i < Geoms.Count; i++)
            {
                Geom a = Geoms[i];
                if (!a.Body.Moves || !a.CollisionEnabled)
                {
                    continue;
                }
                for (int j = 0; j < Geoms.Count; j++)
                {
                    Geom b = Geoms[j];
                    if (j == i || (j < i && b.Body.Moves) || !b.CollisionEnabled || !a.Overlaps(b) || !a.CanCollideWith(b))
                    {
                        continue;
                    }
                    long key = Arbiter.KeyOf(a, b);
                    if (!arbiterTable.ContainsKey(key))
                    {
                        Arbiter arbiter = a.Id < b.Id ? new Arbiter(a, b) : new Arbiter(b, a);
                        arbiters.Add(arbiter);
                        arbiterTable.Add(key, arbiter);
                    }
                }
            }
        }

        /// <summary>
        /// Computes the contacts of every pair and raises OnCollision for the touching ones. Then
        /// pairs without contacts are removed, raising OnSeparation if they touched last step, so
        /// every collision callback of a step comes before its separation callbacks.
        /// </summary>
        void Collide()
        {
            for (int i = 0; i < arbiters.Count; i++)
            {
                Arbiter arbiter = arbiters[i];
                arbiter.Collide();
                if (arbiter.Contacts.Count > 0)
                {
                    Geom a = arbiter.GeomA, b = arbiter.GeomB;
                    if (a.OnCollision != null)
                    {
                        a.OnCollision(a, b, arbiter.Contacts);
                    }
                    if (b.OnCollision != null)
                    {
                        b.OnCollision(b, a, arbiter.Contacts);
                    }
                }
            }

            List<Arbiter> separated = RemoveArbiters(a => a.Contacts.Count == 0);
            foreach (Arbiter arbiter in arbiters)
            {
                arbiter.Touching = true;
            }
            foreach (Arbiter arbiter in separated)
            {
                Geom a = arbiter.GeomA, b = arbiter.GeomB;
                if (arbiter.Touching && a.OnSeparation != null)
                {
                    a.OnSeparation(a, b);
                }
                if (arbiter.Touching && b.OnSeparation != null)
                {
                    b.OnSeparation(b, a);
                }
            }
        }

        /// <summary>
        /// Removes the pair records that match and returns them.
        /// </summary>
        List<Arbiter> RemoveArbiters(Predicate<Arbiter> match)
        {
            List<Arbiter> removed = arbiters.FindAll(match);
            arbiters.RemoveAll(match);
            foreach (Arbiter arbiter in removed)
            {
                arbiterTable.Remove(arbiter.Key);
            }
            return removed;
        }

        /// <summary>
        /// Sequential impulses: first on the velocities (contacts with friction and restitution,
        /// joints), then on separate bias velocities that only remove penetration and joint drift
        /// when positions are integrated, so a push-out adds no lasting speed.
        /// </summary>
        void Solve(float dt)
        {
            foreach (Arbiter arbiter in arbiters)
            {
                arbiter.Prepare();
            }
            foreach (FixedRevoluteJoint joint in Joints)
            {
                joint.Prepare();
            }
            for (int pass = 0; pass < 2 * Iterations; pass++)
            {
                bool bias = pass >= Iterations;
                foreach (FixedRevoluteJoint joint in Joints)
                {
                    joint.Solve(bias, dt);
                }
                foreach (Arbiter arbiter in arbiters)
                {
                    arbiter.Solve(bias, dt);
                }
            }
        }

        #endregion
    }
}
