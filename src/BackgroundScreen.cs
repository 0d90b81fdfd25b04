using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace LevelPipelineContent
{
    public class BackgroundScreen : GameScreen
    {
        //Content Manager for when the pipeline is not running
        ContentManager content;

        //Load Texture
        Texture2D backgroundTexture;
        public BackgroundScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.0);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }


        public override void LoadContent()
        {
            // The screen keeps its own ContentManager so UnloadContent releases only the
            // background, leaving the shared Game.Content untouched.
            if (content == null)
            {
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            }
            
            backgroundTexture = content.Load<Texture2D>("Textures/global_screen_main");
        }

        public override void UnloadContent()
        {
            content.Unload();
        }


        /// <summary>
        /// Updates the background screen. Unlike most screens, this should not
        /// transition off even if it has been covered by another screen: it is
        /// supposed to be covered, after all! This overload forces the
        /// coveredByOtherScreen parameter to false in order to stop the base
        /// Update method wanting to transition off.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, false);
        }


        /// <summary>
        /// Draws the background screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Get window size.
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            // Create a rectangle to correctly place the picture in.
            Rectangle screen = new Rectangle(0, 0, viewport.Width, viewport.Height);

            // Toggle background fade.
            byte fade = TransitionAlpha;

            // Using spritebatch to draw picures.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque);
            spriteBatch.Draw(backgroundTexture, screen, new Color(fade, fade, fade));
            spriteBatch.End();

            // If the game is transitioning on or off, fade it out.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }
    }
}
