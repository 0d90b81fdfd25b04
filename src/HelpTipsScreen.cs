using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LevelPipelineContent
{
    /// <summary>
    /// The main menu's "Controls" page: lists the buttons the game reads, over the dimmed menu
    /// backdrop, until the player cancels.
    /// </summary>
    class HelpTipsScreen : GameScreen
    {
        #region Fields

        const string title = "Controls";

        const string controls =
            "Left Stick - Run\n" +
            "A - Jump, and again in the air to double jump\n" +
            "Y - Float (hold, uses yellow)\n" +
            "X - Sprint (hold, uses blue)\n" +
            "B - Shield (hold, uses red)\n" +
            "LB and RB in turn - Close a black hole you are caught in\n" +
            "Start or Back - Pause\n" +
            "\n" +
            "Map: Up / Down - Choose a level, A - Play, B - Back, Y - Help\n" +
            "Menus: D-Pad or Left Stick - Move, A - Select, B - Back\n" +
            "Keyboard: Arrows - Move, Enter or Space - Select, Escape - Back or Pause";

        // The sign texture
        Texture2D signTex;

        #endregion

        #region Initialization

        public HelpTipsScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            signTex = ScreenManager.Game.Content.Load<Texture2D>("Textures/global_sign_back");
        }

        #endregion

        #region Handle Input

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                ExitScreen();
            }
        }

        #endregion

        #region Draw

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont titleFont = ScreenManager.MediumFont;
            SpriteFont font = ScreenManager.SmallFont;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            // Darken the menu backdrop below, as the popups do.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            // Colours are premultiplied, so the fade scales the whole colour.
            Color color = Color.White * (TransitionAlpha / 255f);
            Vector2 titleSize = titleFont.MeasureString(title);
            Vector2 textSize = font.MeasureString(controls);

            // The list is centred below the title and shrunk if the font would not fit it there.
            float scale = Math.Min(1f, Math.Min((viewport.Width - 80) / textSize.X, (viewport.Height - 200) / textSize.Y));
            Vector2 textCenter = new Vector2(viewport.Width / 2, (viewport.Height + 120) / 2);

            spriteBatch.Begin();
            spriteBatch.Draw(signTex, new Vector2(30f, 30f), null, color, 0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(titleFont, title, new Vector2((viewport.Width - titleSize.X) / 2, 60), color);
            spriteBatch.DrawString(font, controls, textCenter, color, 0f, textSize / 2, scale, SpriteEffects.None, 0f);
            spriteBatch.End();
        }

        #endregion
    }
}
