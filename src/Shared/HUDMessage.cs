using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace KaleidoscopeShared
{
    /// <summary>
    /// A texture shown on the HUD for a while, which then fades out and switches itself off. A
    /// message switched on through MessageActive first fades in; one created active is shown at
    /// full strength at once, which is how the level's black cover fades the level in.
    /// </summary>
    public class HUDMessage
    {
        #region Fields

        protected Texture2D texture;
        protected Vector2 position;

        /// <summary>
        /// Opacity, 0 to 1.
        /// </summary>
        protected float alpha;

        private float fadeStep;
        private double displaySeconds;
        private double displayLeft;
        private bool fadingIn;
        private bool active;

        #endregion

        #region Initialization

        /// <summary>
        /// Creates a message that waits to be switched on. fadeStep is the change in opacity per
        /// update; displaySeconds the time at full opacity.
        /// </summary>
        public HUDMessage(Texture2D texture, Vector2 position, float fadeStep, double displaySeconds)
            : this(texture, position, fadeStep, displaySeconds, false)
        {
        }

        /// <summary>
        /// Creates a message, showing at full opacity at once when active.
        /// </summary>
        public HUDMessage(Texture2D texture, Vector2 position, float fadeStep, double displaySeconds, bool active)
        {
            this.texture = texture;
            this.position = position;
            this.fadeStep = fadeStep;
            this.displaySeconds = displaySeconds;
            this.active = active;
            alpha = 1f;
            displayLeft = displaySeconds;
        }

        #endregion

        #region Properties

        /// <summary>
        /// False once the message has faded out. Setting it true on a message that is off starts
        /// it again from a fade-in.
        /// </summary>
        public bool MessageActive
        {
            get { return active; }
            set
            {
                if (value && !active)
                {
                    alpha = 0f;
                    fadingIn = true;
                    displayLeft = displaySeconds;
                }
                active = value;
            }
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Fades in, counts down the display time, then fades out and switches off.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
            if (!active)
            {
                return;
            }

            if (fadingIn)
            {
                alpha = Math.Min(1f, alpha + fadeStep);
                fadingIn = alpha < 1f;
            }
            else if (displayLeft > 0)
            {
                displayLeft -= gameTime.ElapsedGameTime.TotalSeconds;
            }
            else
            {
                alpha -= fadeStep;
                if (alpha <= 0f)
                {
                    alpha = 0f;
                    active = false;
                }
            }
        }

        /// <summary>
        /// Draws inside the caller's Begin/End, in screen space.
        /// </summary>
        public virtual void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(texture, position, Color.White * alpha);
        }

        #endregion
    }
}
