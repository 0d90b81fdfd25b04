using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;

namespace KaleidoscopeShared
{
    /// <summary>
    /// The physics debug view. The level creates it and loads its content but never draws it, so
    /// it holds and does nothing.
    /// </summary>
    public class PhysicsSimulatorView
    {
        #region Initialization

        public PhysicsSimulatorView(PhysicsSimulator physicsSimulator)
        {
        }

        public void LoadContent(GraphicsDevice graphicsDevice, ContentManager content)
        {
        }

        #endregion
    }
}
