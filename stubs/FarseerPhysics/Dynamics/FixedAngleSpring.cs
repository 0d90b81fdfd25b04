// Part of a small replacement for the Farseer Physics 2.x API used by the game: a spring that
// turns a body back to its starting angle.
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Dynamics
{
    /// <summary>
    /// Each step adds the torque springConstant × (starting angle − angle) − dampingConstant ×
    /// angular velocity, the angle difference taken the short way round.
    /// </summary>
    public class FixedAngleSpring
    {
        #region Fields

        internal readonly Body Body;
        readonly float springConstant;
        readonly float dampingConstant;
        readonly float targetAngle;

        #endregion

        #region Initialization

        internal FixedAngleSpring(Body body, float springConstant, float dampingConstant)
        {
            Body = body;
            this.springConstant = springConstant;
            this.dampingConstant = dampingConstant;
            targetAngle = body.Rotation;
        }

        #endregion

        #region Internal Methods

        internal void Apply()
        {
            if (Body.Moves)
            {
                Body.ApplyTorque(springConstant * MathHelper.WrapAngle(targetAngle - Body.Rotation) - dampingConstant * Body.AngularVelocity);
            }
        }

        #endregion
    }
}
