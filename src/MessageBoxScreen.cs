/*
 * Pop-up confirmation box that dims the screens beneath it and shows a message centered on a pause
 * panel. The message can carry "A - OK" and "B - Cancel" hints, and select or cancel from the
 * controlling player raises Accepted or Cancelled before closing the box.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using KaleidoscopeShared;

namespace LevelPipelineContent
{
    class MessageBoxScreen : GameScreen
    {
        public event EventHandler<PlayerIndexEventArgs> Accepted;
        public event EventHandler<PlayerIndexEventArgs> Cancelled;

        string message;
        Texture2D pauseTexture;
       
        /// <summary>
        /// Defaults to showing the A/B hint lines.
        /// </summary>
        public MessageBoxScreen(string message)
            : this(message, true)
        {
        }

        public MessageBoxScreen(string message, bool includeUsageText)
        {
            if (includeUsageText)
            {
                this.message = message + "\nA - OK\nB - Cancel";
            }
            else
            {
                this.message = message;
            }

            IsPopup = true;
            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }
        
        public override void LoadContent()
        {
            // Uses the game's shared content manager, so nothing here is unloaded when the box
            // closes.
            ContentManager content = ScreenManager.Game.Content;
            pauseTexture = content.Load<Texture2D>("Textures/global_screen_pause");
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            // Select is checked first, so if both inputs arrive on the same frame only Accepted is
            // raised.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                if (Accepted != null)
                    Accepted(this, new PlayerIndexEventArgs(playerIndex));

                ExitScreen();
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                if (Cancelled != null)
                    Cancelled(this, new PlayerIndexEventArgs(playerIndex));

                ExitScreen();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.SmallFont;

            // Dims the screens below by up to two thirds, growing with the transition.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 textSize = font.MeasureString(message);
            // Centers the text: for a 1280×720 viewport and a 400×100 message it lands at (440,
            // 310).
            Vector2 textPosition = (viewportSize - textSize) / 2;

            Color color = Color.White * (TransitionAlpha / 255f);

            spriteBatch.Begin();
            spriteBatch.Draw(pauseTexture, new Vector2(200, 40), color);
            spriteBatch.DrawString(font, message, textPosition, color);
            spriteBatch.End();
        }
    }
}
