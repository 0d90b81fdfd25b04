/*
 * A transition screen between game screens. Load tells every current screen to exit and adds a
 * LoadingScreen holding the screens to open; Draw notices when this has become the only screen and
 * is active, and the next Update removes it, adds the waiting screens and resets the game clock.
 * When loading is marked slow, Draw also shows a background, a randomly picked phrase wrapped to
 * 500 pixels, and a Loading caption, all faded with the transition.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using KaleidoscopeShared;
using FarseerGames.FarseerPhysics;

namespace LevelPipelineContent
{
    internal class LoadingScreen : GameScreen
    {
        // Members
        private bool loadingIsSlow;
        /// <summary>
        /// Set in Draw and read in Update, so the switch to the new screens happens only after a
        /// frame in which this screen was drawn alone.
        /// </summary>
        private bool otherScreensAreGone;
        /// <summary>
        /// Entries may be null; Update skips them.
        /// </summary>
        private GameScreen[] screensToLoad;
        private ContentManager content;
        // Graphics
        private Texture2D backgroundTexture;
        private string phrase;

        // Constructor
        private LoadingScreen(ScreenManager screenManager, bool loadingIsSlow, GameScreen[] screensToLoad)
        {
            this.loadingIsSlow = loadingIsSlow;
            this.screensToLoad = screensToLoad;
            this.TransitionOnTime = TimeSpan.FromSeconds(1.0);
        }

        // Loader
        public static void Load(ScreenManager screenManager, bool loadingIsSlow, PlayerIndex? controllingPlayer,
            params GameScreen[] screensToLoad)
        {
            // Existing screens are only asked to exit here; they leave over their own transitions,
            // which is why Draw waits until the manager holds a single screen.
            foreach (GameScreen screen in screenManager.GetScreens())
                screen.ExitScreen();

            LoadingScreen loadingscreen = new LoadingScreen(screenManager, loadingIsSlow, screensToLoad);

            screenManager.AddScreen(loadingscreen, controllingPlayer);
        }

        // Load
        public override void LoadContent()
        {
            // Start loading the loading screen resources
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            backgroundTexture = content.Load<Texture2D>("Textures/global_screen_loading");

            Random random = new Random();
            // The upper bound is exclusive, so the draw is 0 to 12 and matches the thirteen cases
            // one to one.
            switch (random.Next(0, 13))
            {
                case 0:
                    phrase = "Tint's favorite food is pear pea soup.";
                    break;
                case 1:
                    phrase = "Did you know Kaleidoscope has forty-seven moons?";
                    break;
                case 2:
                    phrase = "The Murmurs have been known to sleep in packs to keep warm.";
                    break;
                case 3:
                    phrase = "Tint's favorite spot to watch the stars is on Topple Rock Hill, just north of Silverspring Thicket.";
                    break;
                case 4:
                    phrase = "Tint's grandfather is 728 Shades old.";
                    break;
                case 5:
                    phrase = "Tint's favorite book is called 'The Murmurs New Home'.";
                    break;
                case 6:
                    phrase = "While Murmurs do make sounds, they actually communicate with each other by dancing.";
                    break;
                case 7:
                    phrase = "Tint's cat, Hue, is afraid of Murmurs.";
                    break;
                case 8:
                    phrase = "Kaleidoscope's main exports are Tree Sap and Rainbows.";
                    break;
                case 9:
                    phrase = "Tint's grandmother sings 'Palette of Green' while she gardens.";
                    break;
                case 10:
                    phrase = "Tint's favorite holiday is Kaleidoscope's 'Share a Leaf Day'.";
                    break;
                case 11:
                    phrase = "Tint won the longest float contest at just 4 Shades old!";
                    break;
                case 12:
                    phrase = "Tint's favorite music is from OverClocked ReMix";
                    break;

            }
        }

        // Unload
        public override void UnloadContent()
        {
            content.Unload();
        }
        
        // Update
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (otherScreensAreGone)
            {
                // This screen is removed before the new ones are added, so they are not stacked on
                // top of it.
                ScreenManager.RemoveScreen(this);

                foreach (GameScreen screen in screensToLoad)
                {
                    // Every new screen gets the player who controlled the loading screen.
                    if (screen != null)
                        ScreenManager.AddScreen(screen, ControllingPlayer);
                }

                // Once the load has finished, we use ResetElapsedTime to tell the game's
                // timing mechanism that we have just finished a very long frame, and that
                // it should not try to catch up.
                ScreenManager.Game.ResetElapsedTime();
            }
        }

        // Text-wrap function
        public string WrapText(SpriteFont spriteFont, string text, float maxLineWidth)
        {
            // Words are split on single spaces only, so a newline already in the text is measured
            // as part of a word.
            string[] words = text.Split(' ');
            StringBuilder sb = new StringBuilder();
            float lineWidth = 0f;
            float spaceWidth = spriteFont.MeasureString(" ").X;

            foreach (string word in words)
            {
                Vector2 size = spriteFont.MeasureString(word);
                // With a 500 limit, 200-pixel words and a 10-pixel space: the first word gives
                // width 210, the second 410 < 500 gives 420, the third 620 fails and starts a new
                // line at 210. A first word wider than the limit gets a leading newline, and every
                // word, including the last, is followed by a space.
                if (lineWidth + size.X < maxLineWidth)
                {
                    sb.Append(word + " ");
                    lineWidth += size.X + spaceWidth;
                }
                else
                {
                    sb.Append("\n" + word + " ");
                    lineWidth = size.X + spaceWidth;
                }
            }
            return sb.ToString();

        }

        // Draw
        public override void Draw(GameTime gameTime)
        {
            // The screen is cleared even when loading is fast, so a fast load shows plain black.
            ScreenManager.GraphicsDevice.Clear(Color.Black);

            // If all screens are gone, then load stuff
            if (this.ScreenState == ScreenState.Active && this.ScreenManager.GetScreens().Length == 1)
            {
                otherScreensAreGone = true;
            }

            // If we're loading slow, let's show something!
            if (loadingIsSlow)
            {
                SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
                SpriteFont font = ScreenManager.MediumFont;
                SpriteFont mediumSmall = ScreenManager.MediumSmallFont;

                // Fix text wrap
                string criticalInfo = WrapText(mediumSmall, phrase, 500);

                Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

                Vector2 viewPortSize = new Vector2(viewport.Width, viewport.Height);
                Vector2 textPosition = new Vector2(100, 350);
                // Both colours fade with the screen's transition, so the text and its shadow fade
                // in together.
                Color color = Color.White * (TransitionAlpha / 255f);
                Color backgroundColor = Color.Black * (TransitionAlpha / 255f);

                spriteBatch.Begin();

                // Background
                spriteBatch.Draw(backgroundTexture, new Rectangle(0, 0, viewport.Width, viewport.Height), color);

                // Loading Text
                spriteBatch.DrawString(mediumSmall, criticalInfo, new Vector2(textPosition.X + 1, textPosition.Y + 1), backgroundColor);
                spriteBatch.DrawString(mediumSmall, criticalInfo, textPosition, color);

                // Loading...
                textPosition = new Vector2(100, 600);
                // Each line of text is drawn twice: a black copy one pixel down and right, then
                // the white text over it, as a drop shadow.
                spriteBatch.DrawString(font, "Loading...", new Vector2(textPosition.X + 1, textPosition.Y + 1), backgroundColor);
                spriteBatch.DrawString(font, "Loading...", new Vector2(textPosition.X, textPosition.Y), color);
  
                spriteBatch.End();
            }
        }
    }
}
