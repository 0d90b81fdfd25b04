/*
 * A popup shown when a level ends. It summarises the pigments collected and which of three colors
 * were set, then waits for the primary controller to confirm. The constructor stores the results
 * and inverts each color flag, and LoadContent pulls textures from the game's shared content
 * manager. Draw dims what lies underneath and lays out icons and text around one computed text
 * position, while HandleInput raises Accepted and then exits the screen.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using KaleidoscopeShared;

namespace LevelPipelineContent
{
    //General Purpose display screen for after Level
    class EndLevelScreen : GameScreen
    {
        //The time it took to complete
        double time;

        //Lost Colors
        bool green = false;
        bool orange = false;
        bool purple = false;

        //Held Pigments
        int pigmentsCollected;
        int totalPigments;

        //Background Textures
        Texture2D backgroundTexture;
        Texture2D aquaLostColor;
        Texture2D magentaLostColor;
        Texture2D orangeLostColor;
        Texture2D blackHole;

        //helper variables (for text animation)
        float rotation;

        //Event public to screen
        public event EventHandler<PlayerIndexEventArgs> Accepted;


        //Constructor
        public EndLevelScreen(double _time, bool _green, bool _orange, bool _purple, int _pigmentsCollected, int _totalPigments) : base()
        {
            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(.5);
            TransitionOffTime = TimeSpan.FromSeconds(.5);

            time = _time;

            // Each field holds the inverse of its argument, so true arguments give false fields.
            // For example, all three arguments true leaves all fields false, which selects the
            // black-hole row in Draw.
            green = !_green;
            orange = !_orange;
            purple = !_purple;

            pigmentsCollected = _pigmentsCollected;
            totalPigments = _totalPigments;

        }

        public override void LoadContent()
        {

            // Textures come from the game-wide ContentManager, so this screen creates no manager
            // of its own and shares loaded assets with the rest of the game.
            ContentManager content = ScreenManager.Game.Content;


            backgroundTexture = content.Load<Texture2D>("Textures/global_screen_loading");
            aquaLostColor = content.Load<Texture2D>("Textures/global_lostcolor_aqua");
            magentaLostColor = content.Load<Texture2D>("Textures/global_lostcolor_magenta");
            orangeLostColor = content.Load<Texture2D>("Textures/global_lostcolor_orange");
            blackHole = content.Load<Texture2D>("Textures/global_physics_blackhole_inner");

        }

        //Input Handling
        public override void HandleInput(InputState input)
        {

            // Only the primary controller can accept this screen. The InputState
            // helper returns which player actually provided the input, and that is
            // passed on to the Accepted event.
            PlayerIndex playerIndex;


            // Only the primary controller's index is checked, and the index that actually pressed
            // is reported through playerIndex. Accepted fires before ExitScreen, so handlers run
            // while the screen is still present.
            if (input.IsMenuSelect(PlayerInput.GetPlayerIndex(PlayerInputController.Primary), out playerIndex))
            {
                if (Accepted != null)
                    Accepted(this, new PlayerIndexEventArgs(playerIndex));

                this.ExitScreen();
            }

       }

            //Draw endlevelscreen screen
        public override void Draw(GameTime gameTime)
        {

            //Getting the batch and the font for the screen
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.SmallFont;
            SpriteFont mfont = ScreenManager.MediumFont;


            //Fade out background
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);

            //Measures the string
            Vector2 textSize = mfont.MeasureString("Level Complete");

            //sets the position of the text
            Vector2 textPosition = new Vector2((viewport.Width - textSize.X) / 2 - 200, 275);

            //Sets up the fade in and out of text
            double time = gameTime.TotalGameTime.TotalSeconds;

            // pulsate runs from 0 to 2 at 6 radians per second, so scale swings between 0.75 and
            // 0.82, and the black holes use scale - 0.5 (0.25 to 0.32). rotation grows by 0.01 on
            // each Draw call and is shared by all spinning icons.
            float pulsate = (float)Math.Sin(time * 6) + 1;
            float scale = 0.75f + pulsate * 0.035f;

            //Adds rotation
            rotation += 0.01f;


            // Colors are scaled by transition alpha; for example, TransitionAlpha 128 gives about
            // half-opacity white. backgroundcolor is the black used for text shadows.
            Color color = Color.White * (TransitionAlpha / 255f);
            Color backgroundcolor = Color.Black * (TransitionAlpha / 255f);
            
            //Draw the background
            spriteBatch.Begin();
            // The full-viewport background is drawn first, so every icon and string after it sits
            // on top.
            spriteBatch.Draw(backgroundTexture, new Rectangle(0, 0, viewport.Width, viewport.Height), color);
            
            #region All Red
            // Reached when all three constructor color arguments were true. It draws four spinning
            // black holes 65 pixels apart, from viewport center minus 300 to minus 105, 100 pixels
            // below the heading.
            if (!purple && !green && !orange)
            {
                spriteBatch.Draw(blackHole, new Vector2(viewport.Width / 2 - 300, (int)textPosition.Y + 100), null, color, rotation,
                    new Vector2(blackHole.Width / 2, blackHole.Height / 2), scale - 0.5f, SpriteEffects.None, 0.0f);

                spriteBatch.Draw(blackHole, new Vector2(viewport.Width / 2 - 235, (int)textPosition.Y + 100), null, color, rotation,
                    new Vector2(blackHole.Width / 2, blackHole.Height / 2), scale - 0.5f, SpriteEffects.None, 0.0f);

                spriteBatch.Draw(blackHole, new Vector2(viewport.Width / 2 - 170, (int)textPosition.Y + 100), null, color, rotation,
                        new Vector2(blackHole.Width / 2, blackHole.Height / 2), scale - 0.5f, SpriteEffects.None, 0.0f);

                spriteBatch.Draw(blackHole, new Vector2(viewport.Width / 2 - 105, (int)textPosition.Y + 100), null, color, rotation,
                        new Vector2(blackHole.Width / 2, blackHole.Height / 2), scale - 0.5f, SpriteEffects.None, 0.0f);
            }

            #endregion
            #region Some Red
            else
            {
                #region Purple
                // A false field (true argument) draws the icon still, at 40 by 40 and at most
                // alpha 128 of 255. A true field draws it spinning and pulsing at full transition
                // alpha.
                if (!purple)
                {
                    spriteBatch.Draw(magentaLostColor, new Rectangle(viewport.Width / 2 - 260, (int)textPosition.Y + 100, 40, 40), null, Color.White * (Math.Min((byte)128, TransitionAlpha) / 255f),0,new Vector2(32, 32),SpriteEffects.None,0); 
                }
                else

                    spriteBatch.Draw(magentaLostColor, new Vector2(viewport.Width / 2 - 260, (int)textPosition.Y + 100), null, color, rotation,
                    new Vector2(32, 32), scale, SpriteEffects.None, 0.0f);
                #endregion
               #region Green
                // Same rule for the aqua icon, 60 pixels right of the magenta one.
                if (!green)
                {
                    spriteBatch.Draw(aquaLostColor, new Rectangle(viewport.Width / 2 - 200, (int)textPosition.Y + 100, 40, 40), null, Color.White * (Math.Min((byte)128, TransitionAlpha) / 255f), 0, new Vector2(32, 32), SpriteEffects.None, 0); 
                }
                else

                    spriteBatch.Draw(aquaLostColor, new Vector2(viewport.Width / 2 - 200, (int)textPosition.Y + 100), null, color, rotation,
                    new Vector2(32, 32), scale, SpriteEffects.None, 0.0f);
                #endregion
               #region Orange
                // Same rule for the orange icon, at viewport center minus 140.
                if (!orange)
                {
                    spriteBatch.Draw(orangeLostColor, new Rectangle(viewport.Width / 2 - 140, (int)textPosition.Y + 100, 40, 40), null, Color.White * (Math.Min((byte)128, TransitionAlpha) / 255f), 0, new Vector2(32, 32), SpriteEffects.None, 0); 
                }
                else

                    spriteBatch.Draw(orangeLostColor, new Vector2(viewport.Width / 2 - 140, (int)textPosition.Y + 100), null, color, rotation,
                    new Vector2(32, 32), scale, SpriteEffects.None, 0.0f);
                #endregion
            }

            #endregion

            //Draw Text
            spriteBatch.DrawString(mfont, "Level Complete", new Vector2(textPosition.X + 1, textPosition.Y + 1), backgroundcolor);
            // Each string is drawn twice: a black copy offset one pixel down and right comes
            // first, giving a drop shadow under the colored text.
            spriteBatch.DrawString(mfont, "Level Complete", textPosition, color);

            // The pigment line sits 150 pixels below the heading, and the prompt sits 300 below
            // it, shifted 50 to the right.
            spriteBatch.DrawString(font, "Pigments Collected: " + pigmentsCollected + " / " + totalPigments, new Vector2(textPosition.X + 1, textPosition.Y + 151), backgroundcolor);
            spriteBatch.DrawString(font, "Pigments Collected: " + pigmentsCollected + " / " + totalPigments, new Vector2(textPosition.X, textPosition.Y + 150), color);

            spriteBatch.DrawString(font, "Press A to continue!", new Vector2(textPosition.X + 51, textPosition.Y + 301), backgroundcolor);
            spriteBatch.DrawString(font, "Press A to continue!", new Vector2(textPosition.X + 50, textPosition.Y + 300), color);

            spriteBatch.End();
        }
            
    }
}
