// Part of a small replacement for the ProjectMercury particle API used by the game.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ProjectMercury.Emitters;

namespace ProjectMercury.Renderers
{
    /// <summary>
    /// Draws an emitter's live particles as textured sprites with a SpriteBatch of its own (there
    /// are no point sprites in XNA 4.0). Each particle is its texture scaled to the particle size,
    /// centred on its position and tinted with its colour and opacity.
    /// </summary>
    public class PointSpriteRenderer
    {
        #region Fields

        public IGraphicsDeviceService GraphicsDeviceService;
        public BlendState BlendMode = BlendState.AlphaBlend;

        SpriteBatch spriteBatch;

        #endregion

        /// <summary>
        /// Creates the sprite batch on the service's graphics device.
        /// </summary>
        public void LoadContent(ContentManager content)
        {
            spriteBatch = new SpriteBatch(GraphicsDeviceService.GraphicsDevice);
        }

        /// <summary>
        /// Draws the emitter in screen space.
        /// </summary>
        public void RenderEmitter(Emitter emitter)
        {
            Matrix identity = Matrix.Identity;
            RenderEmitter(emitter, ref identity);
        }

        /// <summary>
        /// Draws the emitter through the transform, inside a Begin/End of its own.
        /// </summary>
        public void RenderEmitter(Emitter emitter, ref Matrix transform)
        {
            Texture2D texture = emitter.ParticleTexture;
            Vector2 origin = new Vector2(texture.Width, texture.Height) / 2;

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendMode, null, null, null, null, transform);
            for (int i = 0; i < emitter.ActiveParticlesCount; i++)
            {
                Particle particle = emitter.Particles[i];
                spriteBatch.Draw(texture, particle.Position, null, new Color(particle.Colour) * particle.Opacity,
                    0, origin, particle.Scale / texture.Width, SpriteEffects.None, 0);
            }
            spriteBatch.End();
        }
    }
}
