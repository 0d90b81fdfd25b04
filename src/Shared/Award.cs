using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace KaleidoscopeShared
{
    /// <summary>
    /// The pop-up for an earned award: its picture in the top right corner of the 1280x720 HUD
    /// with its name to the left, fading in, shown for three seconds and fading out. Its sound
    /// plays when it first shows; until then it draws nothing, so awards waiting their turn stay
    /// hidden.
    /// </summary>
    public class Award : HUDMessage
    {
        #region Fields

        private const int IconSize = 100;

        private string name;
        private SpriteFont font;
        private SoundEffect sound;
        private bool shown;

        #endregion

        #region Initialization

        /// <summary>
        /// Creates the pop-up switched off; setting MessageActive starts it.
        /// </summary>
        public Award(Texture2D texture, string name, SpriteFont font, SoundEffect sound)
            : base(texture, new Vector2(1280 - 20 - IconSize, 20), .05f, 3)
        {
            this.name = name;
            this.font = font;
            this.sound = sound;
        }

        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime)
        {
            if (!shown)
            {
                shown = true;
                sound.Play(0.5f, 0f, 0f);
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// The picture is fitted to a 100x100 square, as on the awards screen; the name is
        /// centred on it vertically with a black shadow 2 pixels lower.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            if (!shown)
            {
                return;
            }

            spriteBatch.Draw(texture, new Rectangle((int)position.X, (int)position.Y, IconSize, IconSize), Color.White * alpha);
            Vector2 size = font.MeasureString(name);
            Vector2 namePosition = new Vector2(position.X - 10 - size.X, position.Y + (IconSize - size.Y) / 2);
            spriteBatch.DrawString(font, name, namePosition + new Vector2(0, 2), Color.Black * alpha);
            spriteBatch.DrawString(font, name, namePosition, Color.White * alpha);
        }

        #endregion
    }
}
