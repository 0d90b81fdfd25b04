// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices.SignedInGamer (absent from MonoGame). No
// one ever signs in, so none is created; the members exist for the purchase checks to compile.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// A signed-in profile: not on LIVE and not allowed to buy.
    /// </summary>
    public class SignedInGamer
    {
        #region Initialization

        internal SignedInGamer()
        {
        }

        #endregion

        #region Properties

        public bool IsSignedInToLive
        {
            get { return false; }
        }

        public GamerPrivileges Privileges { get; } = new GamerPrivileges();

        #endregion
    }
}
