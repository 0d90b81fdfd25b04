using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using KaleidoscopeShared;

namespace LevelPipelineContent
{
    /// <summary>
    /// Small pop-up screen that asks if the player wants to buy the game.  This is
    /// a wrapper common for all games that gets called AFTER trialEnds.
    /// </summary>
    class EndTrialScreen : GameScreen
    {
        #region Fields

        Texture2D backgroundTexture;

        /// <summary>
        /// Event raised when the player accepts and wants to BUY the game.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Accepted;

        /// <summary>
        /// Event raised when the player wants to go back and play more/not buy the game.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Cancelled;

        #endregion Fields

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public EndTrialScreen()
        {
            // Being a pop-up, the screens beneath it stay drawn and only dim behind it.
            IsPopup = true;
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// Loads content.  Called once.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            backgroundTexture = content.Load<Texture2D>("Textures/global_screen_trial");
            ScreenManager.MainThemeCue.Play();
        }

        #endregion Initialization

        #region Handle Input
        /// <summary>
        /// Handles input on this screen.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            // Accepted is raised before the purchase check, so listeners hear it even when this
            // profile cannot buy.
            if (input.IsMenuSelect(PlayerInput.GetPlayerIndex(PlayerInputController.One), out playerIndex))
            {
                if (Accepted != null)
                    Accepted(this, new PlayerIndexEventArgs(playerIndex));

                // Only controller one's profile is checked, whichever pad pressed select.
                if (CanPlayerBuyGame(PlayerInput.GetPlayerIndex(PlayerInputController.One)))
                {
                    //HACK:  Don't exit the game neccessarily (they can return).
                    if (!Guide.IsVisible)
                    {
                        // The main menu is queued before the marketplace opens, so closing the
                        // marketplace leaves the player at the menu rather than this pop-up.
                        this.ExitScreen();
                        LoadingScreen.Load(this.ScreenManager, false, null,
                            new BackgroundScreen(), new MainMenuScreen());

                        Guide.ShowMarketplace(PlayerInput.GetPlayerIndex(PlayerInputController.One));
                    }
                }
                else
                {
                    // If the Guide is already open and this profile still cannot buy, the game
                    // exits.
                    if (!Guide.IsVisible)
                    {
                        // maybe they can sign in?
                        Guide.ShowSignIn(1, true);
                    }
                    else
                    {
                        // no they cannot, so we'll exit
                        ScreenManager.Game.Exit();
                    }
                }

            }
            else if (GamePad.GetState(PlayerInput.GetPlayerIndex(PlayerInputController.One)).Buttons.Y == ButtonState.Pressed)
            {
                if (Cancelled != null)
                    Cancelled(this, new PlayerIndexEventArgs(playerIndex));

                //Go to the sales pitch screen.
                this.ExitScreen();
                ScreenManager.AddScreen(new SalesPitchScreen(), PlayerInput.GetPlayerIndex(PlayerInputController.One));
            }
        }

        /// <summary>
        /// Are we able to buy the game on the current profile?
        /// </summary>
        /// <param name="player"></param>
        /// <returns></returns>
        public static bool CanPlayerBuyGame(PlayerIndex player)
        {
            // Null when nobody is signed in on that pad.
            SignedInGamer gamer = Gamer.SignedInGamers[player];

            if (gamer == null)
                return false;

            // Buying requires both a Live sign-in and the purchase privilege; a local profile
            // returns false.
            if (!gamer.IsSignedInToLive)
                return false;

            return gamer.Privileges.AllowPurchaseContent;

        }

        #endregion Handle Input (Keyboard)

        #region Draw

        /// <summary>
        /// Draws the screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            //Local variables.
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.SmallFont;

            // TransitionAlpha runs 0 to 255, so the screen behind darkens to at most two thirds:
            // 255 * 2 / 3 = 170.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 buttonPosition = new Vector2(100, 550);
            Color backgroundColor = Color.White * (TransitionAlpha / 255f);
            Color shadowColor = new Color(75, 62, 46) * (TransitionAlpha / 255f);
            Color greenColor = new Color(77, 193, 99) * (TransitionAlpha / 255f);

            spriteBatch.Begin();

            spriteBatch.Draw(backgroundTexture, new Rectangle(0, 0, viewport.Width, viewport.Height), backgroundColor);

            // The shadow is drawn first, offset (1, 2), so the green line covers it.
            spriteBatch.DrawString(font, "Press A to purchase the game and continue your quest!", buttonPosition + new Vector2(1, 2), shadowColor);
            spriteBatch.DrawString(font, "Press A to purchase the game and continue your quest!", buttonPosition, greenColor);

            spriteBatch.DrawString(font, "Press Y to exit and abandon your quest :(", buttonPosition + new Vector2(1, 51), shadowColor);

            spriteBatch.End();
        }

        #endregion Draw
    }
}
