// Part of a small replacement for the Farseer Physics 2.x API used by the game: a rigid body.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Collisions;

namespace FarseerGames.FarseerPhysics.Dynamics
{
    /// <summary>
    /// A rigid body: position of its centre in pixels, rotation in radians, velocities, mass and
    /// inertia, and the forces gathered for the next step. A static body never moves by itself,
    /// but writing Position or Rotation moves it and its geoms at once.
    /// </summary>
    public class Body
    {
        #region Fields

        /// <summary>Velocity in pixels per second; a field so that .X and .Y can be written.</summary>
        public Vector2 LinearVelocity;
        /// <summary>Drag force per unit of velocity, opposing the motion.</summary>
        public float LinearDragCoefficient = .001f;
        public bool IgnoreGravity;
        /// <summary>A disabled body is neither moved nor collided.</summary>
        public bool Enabled = true;
        /// <summary>Kept for the game's settings; idling is not simulated.</summary>
        public bool IsAutoIdle;
        /// <summary>Kept for the game's settings; idling is not simulated.</summary>
        public float MinimumVelocity = 55;

        internal float AngularVelocity;
        internal bool IsDisposed;
        internal readonly List<Geom> Geoms = new List<Geom>();

        // Velocities used only to push bodies apart during one step, then discarded.
        Vector2 biasVelocity;
        float biasAngularVelocity;

        readonly float mass;
        Vector2 position;
        float rotation;
        Vector2 force;
        float torque;

        #endregion

        #region Properties

        /// <summary>The centre in world pixels. Setting it moves the geoms at once.</summary>
        public Vector2 Position
        {
            get { return position; }
            set { MoveTo(value, rotation); }
        }

        /// <summary>The rotation in radians, kept in [0, 2π). Setting it turns the geoms at once.</summary>
        public float Rotation
        {
            get { return rotation; }
            set { MoveTo(position, value); }
        }

        /// <summary>A static body has infinite mass and inertia and is never integrated.</summary>
        public bool IsStatic { get; set; }

        /// <summary>May be infinite, so that the body never turns.</summary>
        public float MomentOfInertia { get; set; }

        internal float InverseMass
        {
            get { return IsStatic ? 0 : 1 / mass; }
        }

        internal float InverseInertia
        {
            get { return IsStatic ? 0 : 1 / MomentOfInertia; }
        }

        /// <summary>Whether the step integrates and collides this body.</summary>
        internal bool Moves
        {
            get { return Enabled && !IsStatic && !IsDisposed; }
        }

        #endregion

        #region Initialization

        internal Body(float mass, float momentOfInertia)
        {
            this.mass = mass;
            MomentOfInertia = momentOfInertia;
        }

        #endregion

        #region Public Methods

        /// <summary>Adds a force for the next step; forces are cleared after every step.</summary>
        public void ApplyForce(Vector2 force)
        {
            this.force += force;
        }

        public void ApplyForce(ref Vector2 force)
        {
            this.force += force;
        }

        /// <summary>Changes the velocity at once by impulse / mass; static bodies ignore it.</summary>
        public void ApplyImpulse(Vector2 impulse)
        {
            LinearVelocity += impulse * InverseMass;
        }

        public void ApplyImpulse(ref Vector2 impulse)
        {
            LinearVelocity += impulse * InverseMass;
        }

        /// <summary>Zeroes velocities, forces, position and rotation.</summary>
        public void ResetDynamics()
        {
            LinearVelocity = Vector2.Zero;
            AngularVelocity = 0;
            force = Vector2.Zero;
            torque = 0;
            MoveTo(Vector2.Zero, 0);
        }

        /// <summary>Removes the body and its geoms from the simulator at the next step.</summary>
        public void Dispose()
        {
            IsDisposed = true;
        }

        #endregion

        #region Internal Methods

        internal void ApplyTorque(float torque)
        {
            this.torque += torque;
        }

        /// <summary>
        /// Adds gravity and drag to the gathered forces and turns them into velocity, then clears
        /// them. Bodies that do not move only have their forces cleared.
        /// </summary>
        internal void IntegrateVelocity(Vector2 gravity, float dt)
        {
            if (Moves)
            {
                if (!IgnoreGravity)
                {
                    force += gravity * mass;
                }
                force -= LinearVelocity * LinearDragCoefficient;
                LinearVelocity += force * (InverseMass * dt);
                AngularVelocity += torque * InverseInertia * dt;
            }
            force = Vector2.Zero;
            torque = 0;
        }

        /// <summary>Moves the body by its velocity plus this step's push-out velocity.</summary>
        internal void IntegratePosition(float dt)
        {
            MoveTo(position + (LinearVelocity + biasVelocity) * dt, rotation + (AngularVelocity + biasAngularVelocity) * dt);
            biasVelocity = Vector2.Zero;
            biasAngularVelocity = 0;
        }

        /// <summary>Velocity of the point at offset r from the centre.</summary>
        internal Vector2 VelocityAt(Vector2 r, bool bias)
        {
            float w = bias ? biasAngularVelocity : AngularVelocity;
            return (bias ? biasVelocity : LinearVelocity) + new Vector2(-w * r.Y, w * r.X);
        }

        /// <summary>Applies an impulse at offset r from the centre, to the real or the push-out velocities.</summary>
        internal void ApplyImpulseAt(Vector2 impulse, Vector2 r, bool bias)
        {
            Vector2 dv = impulse * InverseMass;
            float dw = Cross(r, impulse) * InverseInertia;
            if (bias)
            {
                biasVelocity += dv;
                biasAngularVelocity += dw;
            }
            else
            {
                LinearVelocity += dv;
                AngularVelocity += dw;
            }
        }

        internal static float Cross(Vector2 a, Vector2 b)
        {
            return a.X * b.Y - a.Y * b.X;
        }

        #endregion

        #region Private Methods

        void MoveTo(Vector2 position, float rotation)
        {
            this.position = position;
            this.rotation = rotation % MathHelper.TwoPi;
            if (this.rotation < 0)
            {
                this.rotation += MathHelper.TwoPi;
            }
            foreach (Geom geom in Geoms)
            {
                geom.Update();
            }
        }

        #endregion
    }
}
