// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices.SignedInGamerCollection (absent from
// MonoGame): nobody is signed in on any pad.
using System;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The signed-in gamers, looked up by pad.
    /// </summary>
    public class SignedInGamerCollection
    {
        #region Initialization

        internal SignedInGamerCollection()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Null: nobody is signed in on that pad.
        /// </summary>
        public SignedInGamer this[PlayerIndex player]
        {
            get { return null; }
        }

        #endregion
    }
}
