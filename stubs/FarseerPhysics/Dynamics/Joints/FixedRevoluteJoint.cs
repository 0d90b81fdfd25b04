// Part of a small replacement for the Farseer Physics 2.x API used by the game: a pin that holds
// a point of a body on a fixed world point.
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Dynamics.Joints
{
    /// <summary>
    /// Pins the body point that lay on the anchor at creation to that world point, leaving the
    /// body free to turn about it. It does nothing to a static or disabled body.
    /// </summary>
    public class FixedRevoluteJoint
    {
        #region Fields

        internal readonly Body Body;
        readonly Vector2 anchor;
        readonly Vector2 localAnchor;

        // The anchor's offset from the body centre this step, and the inverse of the 2×2
        // effective mass matrix (symmetric: m11, m12 = m21, m22).
        Vector2 offset;
        float m11, m12, m22;

        #endregion

        #region Initialization

        internal FixedRevoluteJoint(Body body, Vector2 worldAnchor)
        {
            Body = body;
            anchor = worldAnchor;
            localAnchor = Vector2.Transform(worldAnchor - body.Position, Matrix.CreateRotationZ(-body.Rotation));
        }

        #endregion

        #region Internal Methods

        internal void Prepare()
        {
            offset = Vector2.Transform(localAnchor, Matrix.CreateRotationZ(Body.Rotation));
            float inverseMass = Body.InverseMass, inverseInertia = Body.InverseInertia;
            float k11 = inverseMass + inverseInertia * offset.Y * offset.Y;
            float k12 = -inverseInertia * offset.X * offset.Y;
            float k22 = inverseMass + inverseInertia * offset.X * offset.X;
            float determinant = k11 * k22 - k12 * k12;
            float inverse = determinant > 0 ? 1 / determinant : 0;
            m11 = k22 * inverse;
            m12 = -k12 * inverse;
            m22 = k11 * inverse;
        }

        /// <summary>
        /// One solver pass: stops the anchor point's motion, or on the push-out velocities moves
        /// it back by part of its drift from the world point.
        /// </summary>
        internal void Solve(bool bias, float dt)
        {
            if (!Body.Moves)
            {
                return;
            }
            Vector2 error = -Body.VelocityAt(offset, bias);
            if (bias)
            {
                error -= (Body.Position + offset - anchor) * (PhysicsSimulator.Baumgarte / dt);
            }
            Body.ApplyImpulseAt(new Vector2(m11 * error.X + m12 * error.Y, m12 * error.X + m22 * error.Y), offset, bias);
        }

        #endregion
    }
}
