// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices.GamerPrivileges (absent from MonoGame):
// buying is never allowed.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// What a profile may do.
    /// </summary>
    public class GamerPrivileges
    {
        #region Initialization

        internal GamerPrivileges()
        {
        }

        #endregion

        #region Properties

        public bool AllowPurchaseContent
        {
            get { return false; }
        }

        #endregion
    }
}
