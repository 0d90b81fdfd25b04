using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using KaleidoscopeShared;

namespace LevelPipelineContent
{
    /// <summary>
    /// A popup message box that is used to ask the user to purchase the
    /// full version of the game. This is used when the player uses trial
    /// version features.
    /// </summary>
    class PurchaseScreen : GameScreen
    {
        Texture2D backgroundTexture;

        /// <summary>
        /// Accepted is raised before any purchase check, whether or not buying then succeeds.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Accepted;
        public event EventHandler<PlayerIndexEventArgs> Cancelled;

        public PurchaseScreen()
        {
            IsPopup = true;
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            backgroundTexture = content.Load<Texture2D>("Textures/global_screen_sales");
        }
        /// <summary>
        /// Event handler for when the user selects the buy option.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            PlayerIndex player;
            // Only player one's pad is read; the index from IsMenuSelect is then used only for
            // event arguments.
            if (input.IsMenuSelect(PlayerInput.GetPlayerIndex(PlayerInputController.PLAYER_ONE), out player))
            {
                if (Accepted != null)
                {
                    Accepted(this, new PlayerIndexEventArgs(player));
                }
                // Buying needs a signed-in LIVE profile allowed to purchase content; otherwise the
                // sign-in prompt is shown.
                if (CanPlayerBuyGame(PlayerInput.GetPlayerIndex(PlayerInputController.PLAYER_ONE)))
                {
                    // if the player can purchase the game on their current account,
                    // bring the marketplace download screen to the front
                    if (!Guide.IsVisible)
                    {
                        // The screen stack goes back to the main menu before the marketplace
                        // opens, so the player returns there afterward.
                        ExitScreen();
                        LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(), new MainMenuScreen());
                        Guide.ShowMarketplace(PlayerInput.GetPlayerIndex(PlayerInputController.PLAYER_ONE));
                    }
                }
                else
                {
                    // otherwise tell the user they need to use a different account
                    // to make their purchase

                    if (!Guide.IsVisible)
                    {
                        // Asks for one profile, online only, so the player can pick an account
                        // that may buy.
                        Guide.ShowSignIn(1, true);
                    }
                    else
                    {
                        // if we couldn't show the marketplace or the signin screen,
                        // to go a "steady state" behavior where we recover gracefully
                        // by exiting the program
                        ScreenManager.Game.Exit();
                    }
                }
            }
            else if (GamePad.GetState(PlayerInput.GetPlayerIndex(PlayerInputController.PLAYER_ONE)).Buttons.B == ButtonState.Pressed)
            {
                // the user cancelled the message
                if (Cancelled != null)
                {
                    // player here is whatever IsMenuSelect wrote when it failed, not an index
                    // confirmed for this press.
                    Cancelled(this, new PlayerIndexEventArgs(player));
                }

                ExitScreen();
            }
        }

        /// <summary>
        /// Returns true if the given player can purchase the game on their 
        /// current account.
        /// </summary>
        public static bool CanPlayerBuyGame(PlayerIndex player)
        {
            // get the signed in profile, which could be a guest account
            SignedInGamer gamer = Gamer.SignedInGamers[player];

            // if it's null, they can't buy.
            if (gamer == null)
                return false;

            // otherwise, if they're signed in, but not signed in to LIVE, they can't buy.
            if (!gamer.IsSignedInToLive)
                return false;

            // lastly, if they're allowed to purchase content, the answer is true. 
            // the nice thing about this line is that it checks both the Xbox LIVE
            // privacy settings as well as the local parental controls.
            return gamer.Privileges.AllowPurchaseContent;
        }

        /// <summary>
        /// Draws the message box.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.SmallFont;

            // Darkens whatever is under the popup to two thirds of the transition alpha.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            // Center the message text in the viewport.
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);

            // Fixed position sized for the full screen layout, not derived from the viewport.
            Vector2 textPosition = new Vector2(80, 650);

            Color textColor = Color.White * (TransitionAlpha / 255f);
            Color shadowColor = new Color(75, 62, 46) * (TransitionAlpha / 255f);
            Color activeColor = new Color(77, 193, 99) * (TransitionAlpha / 255f);
            Color inactiveColor = new Color(193, 77, 77) * (TransitionAlpha / 255f);

            // Draw the message box text.
            spriteBatch.Begin();
            // The sales image is stretched to the viewport and fades in and out with the
            // transition alpha.
            spriteBatch.Draw(backgroundTexture, new Rectangle(0,0, viewport.Width, viewport.Height), textColor);

            spriteBatch.DrawString(font, "Press A to purchase Kaleidoscope!", new Vector2(textPosition.X + 1, textPosition.Y + 2), shadowColor);
            spriteBatch.DrawString(font, "Press A to purchase Kaleidoscope!", new Vector2(textPosition.X, textPosition.Y), activeColor);



            // Only the shadow colour is drawn for this line, with no second pass on top.
            spriteBatch.DrawString(font, "Press B to go back.", new Vector2(textPosition.X + 900, textPosition.Y + 1), shadowColor);
            
            spriteBatch.End();
        }
    }
}
