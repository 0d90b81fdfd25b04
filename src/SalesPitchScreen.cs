/*
 * Pop-up purchase screen. Pressing A with player one's mapped controller raises Accepted, then
 * either opens the marketplace and returns to the main menu or, for a player who cannot buy, asks
 * them to sign in. Pressing Y raises Cancelled and quits the game. Draw shows a full-screen
 * background with the purchase and exit prompts.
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
    class SalesPitchScreen : GameScreen
    {
        public event EventHandler<PlayerIndexEventArgs> Accepted;
        public event EventHandler<PlayerIndexEventArgs> Cancelled;

        Texture2D backgroundTexture;

        public SalesPitchScreen()        
        {
            IsPopup = true;
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            // Loaded through the game's shared content manager.
            ContentManager content = ScreenManager.Game.Content;

            backgroundTexture = content.Load<Texture2D>("Textures/global_screen_sales");
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            // Accepted is raised before the purchase check, so listeners are told whatever happens
            // next.
            if (input.IsMenuSelect(PlayerInput.GetPlayerIndex(PlayerInputController.One), out playerIndex))
            {
                if (Accepted != null)
                    Accepted(this, new PlayerIndexEventArgs(playerIndex));

                if (CanPlayerBuyGame(PlayerInput.GetPlayerIndex(PlayerInputController.One)))
                {
                    // The Guide can only be shown while it is not already visible, so both Guide
                    // calls are gated on it.
                    if (!Guide.IsVisible)
                    {
                        ExitScreen();
                        // The menu screens are queued before the marketplace opens, so they are
                        // waiting behind it when it closes.
                        LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(), new MainMenuScreen());

                        Guide.ShowMarketplace(PlayerInput.GetPlayerIndex(PlayerInputController.One));
                    }
                }
                else
                {
                    if (!Guide.IsVisible)
                    {
                        // Requests the sign-in Guide with one pane, limited to online profiles,
                        // since buying needs a Live account.
                        Guide.ShowSignIn(1, true);
                    }
                    else
                        ScreenManager.Game.Exit();
                }
            }
            else if (GamePad.GetState(PlayerInput.GetPlayerIndex(PlayerInputController.One)).Buttons.Y == ButtonState.Pressed)
            {
                if (Cancelled != null)
                    Cancelled(this, new PlayerIndexEventArgs(playerIndex));

                ScreenManager.Game.Exit();
            }
        }

        /// <summary>
        /// Returns true only if the player has a signed-in profile that is on Live and may buy
        /// content; each missing condition returns false at once.
        /// </summary>
        public static bool CanPlayerBuyGame(PlayerIndex player)
        {
            SignedInGamer gamer = Gamer.SignedInGamers[player];

            if (gamer == null)
                return false;

            // Player must be signed in to Live
            if (gamer.IsSignedInToLive == false)
                return false;

            // Player must be able to buy content
            if (gamer.Privileges.AllowPurchaseContent == false)
                return false;

            // Everything OK!
            return true;
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.SmallFont;

            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);

            // Both prompts sit near the bottom of the screen; the exit text is 900 pixels to the
            // right.
            Vector2 position = new Vector2(80, 650);
            Color color = Color.White * (TransitionAlpha / 255f);
            // Every color is scaled by the transition alpha, so the whole screen fades in and out
            // together.
            Color colorDrop = new Color(75, 62, 46) * (TransitionAlpha / 255f);
            Color okColor = new Color(77, 193, 99) * (TransitionAlpha / 255f);
            Color cancelColor = new Color(193, 77, 77) * (TransitionAlpha / 255f);

            spriteBatch.Begin();
            spriteBatch.Draw(backgroundTexture, new Rectangle(0, 0, viewport.Width, viewport.Height), color);
            // A dark copy offset by (1, 2) is drawn first to act as a drop shadow under the green
            // text.
            spriteBatch.DrawString(font, "Press A to purchase Kaleidoscope!", new Vector2(position.X +1, position.Y + 2), colorDrop);
            spriteBatch.DrawString(font, "Press A to purchase Kaleidoscope!", position, okColor);
            spriteBatch.DrawString(font, "Press Y to exit.", new Vector2(position.X + 900, position.Y + 1), colorDrop);
            spriteBatch.End();
        }
    }
}
