/*
 * A single text line in a menu that fades between its normal and highlighted look, clicks when it
 * becomes selected and reports a choice through Selected. The owning MenuScreen calls Update and
 * Draw every frame with whether this entry is selected. Update advances selectionFade and the
 * highlight color, Draw uses them to color and scale the text, and GetHeight gives the line height
 * used for layout.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using KaleidoscopeShared;
using Microsoft.Xna.Framework.Audio;

namespace LevelPipelineContent
{
    internal class MenuEntry
    {
        string text;
        float selectionFade;
        SoundEffect sfxClick;

        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        public event EventHandler<PlayerIndexEventArgs> Selected;

        /// <summary>
        /// Raised with the index of the player who chose the entry; with no subscribers, nothing
        /// happens.
        /// </summary>
        protected internal virtual void OnSelectEntry(PlayerIndex playerIndex)
        {
            if (Selected != null)
                Selected(this, new PlayerIndexEventArgs(playerIndex));
        }

        /// <summary>
        /// Because this starts true, an entry that is already selected on its first Update makes no
        /// click.
        /// </summary>
        bool wasSelected = true;
        Microsoft.Xna.Framework.Color selectedColor = Microsoft.Xna.Framework.Color.PaleVioletRed;

        public MenuEntry(string text, SoundEffect sfx)
        {
            this.text = text;
            sfxClick = sfx;
        }

        public MenuEntry(string text)
        {
            this.text = text;
        }

        public virtual void Update(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            // When the menu selection changes, entries gradually fade between
            // their selected and deselected appearance, rather than instantly
            // popping to the new state.
            float fadeSpeed = (float)gameTime.ElapsedGameTime.TotalSeconds * 4;

            // selectionFade moves 4 units per second toward 1 or 0, so a full fade takes a quarter
            // second, about 15 frames at 60 frames per second.
            if (isSelected)
                selectionFade = Math.Min(selectionFade + fadeSpeed, 1);
            else
                selectionFade = Math.Max(selectionFade - fadeSpeed, 0);

            // Click on press
            if (isSelected && (!wasSelected) && (sfxClick != null))
              sfxClick.Play(.3f,.0f,0.0f);
            
            // While the entry is unselected, the highlight color is picked again on every Update
            // from four choices; random.Next(1, 5) yields 1 to 4. Once the entry is selected the
            // color stops changing, so it shows whatever was picked last.
            if (!isSelected)
            {
                Random random = new Random();
                switch (random.Next(1, 5))
                {
                    case 1:
                        selectedColor = Microsoft.Xna.Framework.Color.Violet;
                        break;
                    case 2:
                        selectedColor = Microsoft.Xna.Framework.Color.PaleVioletRed;
                        break;
                    case 3:
                        selectedColor = Microsoft.Xna.Framework.Color.LightCoral;
                        break;
                    case 4:
                        selectedColor = Microsoft.Xna.Framework.Color.PaleGoldenrod;
                        break;
                }
            }
            wasSelected = isSelected;
        }

        public virtual void Draw(MenuScreen screen, Vector2 position,
                                 bool isSelected, GameTime gameTime)
        {
            Microsoft.Xna.Framework.Color color = isSelected ? selectedColor : Microsoft.Xna.Framework.Color.Black;

             //Pulsate the size of the selected menu entry.
            double time = gameTime.TotalGameTime.TotalSeconds;

            float pulsate = (float)Math.Sin(time * 6) + 1;

            // Scale reaches up to 1.1 for a fully faded-in selection and stays at 1 when
            // selectionFade is 0.
            float scale = 1 + pulsate * 0.05f * selectionFade;

            // Modify the alpha to fade text out during transitions.
            color = color * (screen.TransitionAlpha / 255f);

            // Draw text, centered on the middle of each line.
            ScreenManager screenManager = screen.ScreenManager;
            Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch = screenManager.SpriteBatch;
            Microsoft.Xna.Framework.Graphics.SpriteFont font = screenManager.SmallFont;

            // An origin at half the line spacing centers the text vertically on position.Y while
            // keeping it left-aligned.
            Vector2 origin = new Vector2(0, font.LineSpacing / 2);

            spriteBatch.DrawString(font, text, position, color, 0,
                                   origin, scale, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0);
        }

        public virtual int GetHeight(MenuScreen screen)
        {
            return screen.ScreenManager.SmallFont.LineSpacing;
        }
    }
}
