// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices.Gamer (absent from MonoGame): only its
// list of signed-in gamers, which is always empty.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Gamer profiles; nobody can sign in.
    /// </summary>
    public static class Gamer
    {
        #region Properties

        /// <summary>
        /// The gamer signed in on each pad: always nobody.
        /// </summary>
        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();

        #endregion
    }
}
