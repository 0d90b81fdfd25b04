// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices.Guide (absent from MonoGame). The
// marketplace and sign-in overlays are not rebuilt: nothing is shown and the game stays a trial.
using System;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The system overlay: never visible, and the game is never bought.
    /// </summary>
    public static class Guide
    {
        #region Properties

        /// <summary>
        /// True: the game is unpaid, so every trial limit applies. Only tests may change it.
        /// </summary>
        public static bool IsTrialMode { get; internal set; } = true;

        /// <summary>
        /// No overlay is ever shown.
        /// </summary>
        public static bool IsVisible
        {
            get { return false; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// There is no marketplace: shows nothing.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        /// <summary>
        /// There is no sign-in: shows nothing.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
        }

        #endregion
    }
}
