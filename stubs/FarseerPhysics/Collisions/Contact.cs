// Part of a small replacement for the Farseer Physics 2.x API used by the game: one contact
// point between two geoms, with the solver's working values.
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Collisions
{
    /// <summary>
    /// A contact point. The normal points from the pair's first geom to its second; the
    /// separation is negative when the geoms overlap.
    /// </summary>
    public class Contact
    {
        #region Fields

        internal readonly Vector2 Position;
        internal readonly Vector2 Normal;
        internal readonly float Separation;

        // Solver values: offsets from both body centres, effective masses, the bounce target
        // and the impulses accumulated along the normal, the tangent and for the push-out.
        internal Vector2 OffsetA, OffsetB;
        internal float NormalMass, TangentMass, VelocityBias;
        internal float NormalImpulse, TangentImpulse, BiasImpulse;

        #endregion

        #region Initialization

        internal Contact(Vector2 position, Vector2 normal, float separation)
        {
            Position = position;
            Normal = normal;
            Separation = separation;
        }

        #endregion
    }
}
