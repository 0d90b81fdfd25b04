using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using KaleidoscopeShared;

namespace LevelPipelineContent
{
    /// <summary>
    /// Shows the nine awards as a three-by-three grid. Earned awards get their art drawn over the
    /// matching cell, and the selection wraps within the grid.
    /// </summary>
    class AwardsScreen : GameScreen
    {
        #region Fields

        // The current content manager
        ContentManager content;

        // The background screen texture
        Texture2D backgroundTexture;

        // The sign texture
        Texture2D signTex;

        // A list of all awards in the game
        private List<AwardEntry> awards = new List<AwardEntry>(9);
        // An array of the award textures
        private Texture2D[] awardTextures = new Texture2D[9];

        // An array with the name of the awards
        string[] awardNames = new string[9];

        // The center position on the screen for placing content
        Vector2 centerPosition;

        // The selected award index
        int selectedEntry = 0;

        #endregion

        #region Initialization

        /// <summary>
        /// The screen fades on over one second and off over half a second. Draw uses the transition
        /// position to darken the screen while either is running.
        /// </summary>
        public AwardsScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.0);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            base.LoadContent();

            // This screen gets its own content manager, so the textures loaded here belong to it
            // and not to Game.Content.
            if (content == null)
            {
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            }

            backgroundTexture = content.Load<Texture2D>("Textures/global_screen_awards");
            signTex = content.Load<Texture2D>("Textures/global_sign_back");
            // The names and textures are the ScreenManager's own arrays, filled in its
            // LoadContent. Index i here must mean the same award as index i there.
            awardNames = ScreenManager.AwardNames;
            awardTextures = this.ScreenManager.AwardTextures;

            // Create all the awards
            AwardEntry award1 = new AwardEntry(new Vector2(652, 192), awardNames[0], "Collect 100 pigments.");
            AwardEntry award2 = new AwardEntry(new Vector2(751, 192), awardNames[1], "Collect 250 pigments.");
            AwardEntry award3 = new AwardEntry(new Vector2(848, 192), awardNames[2], "Collect every lost color.");

            AwardEntry award4 = new AwardEntry(new Vector2(652, 292), awardNames[3], "Save 100 Murmurs.");
            AwardEntry award5 = new AwardEntry(new Vector2(751, 292), awardNames[4], "Don't save any Murmurs in a single level.");
            AwardEntry award6 = new AwardEntry(new Vector2(848, 292), awardNames[5], "Complete a level without using any powers.");

            AwardEntry award7 = new AwardEntry(new Vector2(652, 394), awardNames[6], "Complete the Memory Lane without dying.");
            AwardEntry award8 = new AwardEntry(new Vector2(751, 394), awardNames[7], "Save Kaleidoscope!");
            AwardEntry award9 = new AwardEntry(new Vector2(848, 394), awardNames[8], "Earn every award.");

            // The add order sets each entry's index: index i is row i / 3, column i % 3. For
            // example, index 5 is row 1, column 2, at (848, 292). HandleInput's arithmetic and the
            // overlays in Draw both rely on this order.
            awards.Add(award1);
            awards.Add(award2);
            awards.Add(award3);
            awards.Add(award4);
            awards.Add(award5);
            awards.Add(award6);
            awards.Add(award7);
            awards.Add(award8);
            awards.Add(award9);

            // Initialize the center positioning
            centerPosition = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2,
                ScreenManager.GraphicsDevice.Viewport.Height / 2);

            // Load content for all the game awards
            foreach (AwardEntry ae in awards)
            {
                ae.LoadContent(content);
            }
        }

        public override void UnloadContent()
        {
            content.Unload();
        }

        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Put the awards in the correct state
            for (int i = 0; i < awards.Count; i++)
            {
                // Only the entry at selectedEntry is marked. None are marked while another screen
                // has focus.
                awards[i].IsSelected = (IsActive && (i == selectedEntry));
            }
        }

        /// <summary>
        /// This screen should respond to the input user's specifies with different values than the base class.
        /// This screen will handle the input in a different way than the base game screen class.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Display an upper awards row (directional)
            if (input.IsMenuUp(ControllingPlayer))
            {
                // Up moves back one row. From the top row, adding 9 wraps to the same column on
                // the bottom row: 1 becomes -2, then 7.
                selectedEntry -= 3;
                if (selectedEntry < 0)
                {
                    selectedEntry += 9;
                }
            }
            // Display a bottom awards row (directional)
            else if (input.IsMenuDown(ControllingPlayer))
            {
                // Down moves forward one row. From the bottom row, subtracting 9 wraps to the top
                // row: 7 becomes 10, then 1.
                selectedEntry += 3;
                if (selectedEntry > 8)
                {
                    selectedEntry -= 9;
                }
            }
            // Display the next award in the row
            else if (input.IsMenuRight(ControllingPlayer))
            {
                // Right past the last column wraps to the first column of the same row: 5 becomes
                // 6, and 6 % 3 == 0 sends it back to 3.
                selectedEntry++;
                if (selectedEntry % 3 == 0)
                {
                    selectedEntry -= 3;
                }
            }
            // Display the previous award in the row
            else if (input.IsMenuLeft(ControllingPlayer))
            {
                // Left from the first column jumps to the last column of the same row, so 3
                // becomes 5. The else-if chain applies only one direction per call.
                if (selectedEntry % 3 == 0)
                {
                    selectedEntry += 2;
                }
                else
                {
                    selectedEntry--;
                }
            }

            // Allow the player to exit
            PlayerIndex playerIndex;
            // Cancel is checked separately, so it works in the same frame as a direction key.
            if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
            }
        }

        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            ExitScreen();
        }

        /// <summary>
        /// This overload matches the PlayerIndexEventArgs handler signature. It forwards to the
        /// virtual OnCancel so overrides still apply.
        /// </summary>
        protected void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            OnCancel(e.PlayerIndex);
        }

        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin();

            spriteBatch.Draw(backgroundTexture, Vector2.Zero, Color.White);

            // Draw all award entries
            for (int i = 0; i < awards.Count; i++)
            {
                AwardEntry award = awards[i];
                award.Draw(gameTime, spriteBatch);
            }

            // Earned awards
            if (this.ScreenManager.SaveAwards.Pigments100)
            {
                // Earned art is drawn after the entries so it covers them. Each rectangle uses the
                // same corner as its entry's position in LoadContent, with a size of 100 by 100.
                spriteBatch.Draw(awardTextures[0], new Rectangle(652, 192, 100, 100), Color.White);
            }
            if (this.ScreenManager.SaveAwards.Pigments250)
            {
                spriteBatch.Draw(awardTextures[1], new Rectangle(751, 192, 100, 100), Color.White);
            }
            if (this.ScreenManager.SaveAwards.LostColorsAll)
            {
                spriteBatch.Draw(awardTextures[2], new Rectangle(848, 192, 100, 100), Color.White);
            }

            if (this.ScreenManager.SaveAwards.Save100Enemies)
            {
                spriteBatch.Draw(awardTextures[3], new Rectangle(652, 292, 100, 100), Color.White);
            }
            if (this.ScreenManager.SaveAwards.NoEnemiesSaved)
            {
                spriteBatch.Draw(awardTextures[4], new Rectangle(751, 292, 100, 100), Color.White);
            }
            if (this.ScreenManager.SaveAwards.NoPowersUsed)
            {
                spriteBatch.Draw(awardTextures[5], new Rectangle(848, 292, 100, 100), Color.White);
            }

            if (this.ScreenManager.SaveAwards.SurvivedLastLevel)
            {
                spriteBatch.Draw(awardTextures[6], new Rectangle(652, 394, 100, 100), Color.White);
            }
            if (this.ScreenManager.SaveAwards.BeatGame)
            {
                spriteBatch.Draw(awardTextures[7], new Rectangle(751, 394, 100, 100), Color.White);
            }
            if (this.ScreenManager.SaveAwards.AllAwards)
            {
                spriteBatch.Draw(awardTextures[8], new Rectangle(848, 394, 100, 100), Color.White);
            }

            // Draw sign.
            spriteBatch.Draw(signTex, new Vector2(30f, 30f), null, Color.White, 0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0f);

            // The batch must end before the fade, because FadeBackBufferToBlack calls Begin and
            // End on this same SpriteBatch, and Begin cannot be nested.
            spriteBatch.End();

            // If the game is transitioning on or off, fade it out to black.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack((255 - TransitionAlpha));
        }

        #endregion
    }
}
