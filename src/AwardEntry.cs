/*
 * Shows one selectable award as a 100×100 highlight with its name and description, and plays a
 * click when it becomes selected. LoadContent must run before Draw, because Draw uses the font,
 * sound and texture it loads. The caller sets IsSelected. Draw compares it with the value from the
 * previous Draw to detect the moment selection begins. OnSelectEntry raises Selected for any
 * subscribers.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace LevelPipelineContent
{
    /// <summary>
    /// Represents one thing you can select.
    /// </summary>
    class AwardEntry
    {
        #region Fields

        /// <summary>
        /// Top-left corner of the highlight rectangle; the name and description text is drawn at
        /// fixed screen coordinates, not relative to this.
        /// </summary>
        Vector2 position;
        Texture2D texture;
        string name;
        string description;
        public bool IsSelected;
        /// <summary>
        /// Value of IsSelected at the end of the previous Draw, used to detect a false-to-true
        /// change.
        /// </summary>
        bool wasSelected;
        SoundEffect sfxClick;
        SpriteFont font;

        #endregion Fields

        #region Events
        public event EventHandler<PlayerIndexEventArgs> Selected;

        /// <summary>
        /// Method for raising the Selected event.
        /// </summary>
        protected internal virtual void OnSelectEntry(PlayerIndex playerIndex)
        {
            // An event with no subscribers is null, so it is only invoked when someone has
            // subscribed.
            if (Selected != null)
                Selected(this, new PlayerIndexEventArgs(playerIndex));
        }

        #endregion Events

        #region Initialization and Content

        /// <summary>
        /// Constructor.
        /// </summary>
        public AwardEntry(Vector2 _position, string _name, string _description)
        {
            position = _position;
            name = _name;
            description = _description;
        }

        /// <summary>
        /// Load associated text and assets.
        /// </summary>
        public void LoadContent(ContentManager content)
        {
            font = content.Load<SpriteFont>("Fonts/AppleButterSmall");
            sfxClick = content.Load<SoundEffect>("Audio/sfxMenuClick");
            texture = content.Load<Texture2D>("Textures/global_award_highlight");
        }

        #endregion Initialization and Content

        #region Update and Draw

        /// <summary>
        /// Draw - highlights the selected item and shows its name and description.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Plays only on the first Draw after selection turns on: a false-then-true sequence
            // clicks once, and staying selected does not replay it.
            if (IsSelected == true && !wasSelected)
            {
                sfxClick.Play(0.3f, 0f, 0f);
            }

            if (IsSelected)
            {
                spriteBatch.Draw(texture, new Rectangle((int)position.X, (int)position.Y, 100, 100), null, Color.White * (140 / 255f), 0, Vector2.Zero, SpriteEffects.None, 0);
                // Each string is drawn first in black, offset one pixel right and down, then in
                // white, giving the text a drop shadow.
                spriteBatch.DrawString(font, this.name, new Vector2(501, 561), Color.Black);
                spriteBatch.DrawString(font, this.name, new Vector2(500, 560), Color.White);
                spriteBatch.DrawString(font, this.description, new Vector2(501, 611), Color.Black);
                spriteBatch.DrawString(font, this.description, new Vector2(500, 610), Color.White);
            }
            // Recorded after drawing so the next Draw can compare against it.
            wasSelected = IsSelected;
        }

        #endregion Update and Draw
    }
}
