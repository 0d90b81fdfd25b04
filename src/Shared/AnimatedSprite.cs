using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace KaleidoscopeShared
{
    /// <summary>
    /// A sprite sheet drawn one frame at a time through its named animations. Enemy sprites are
    /// drawn grey, like the world before it is coloured in, until FadeInActive brings them to full
    /// colour; other sprites are always in full colour.
    /// </summary>
    public class AnimatedSprite
    {
        #region Fields

        /// <summary>
        /// The grey level an enemy starts at, and the seconds its fade to full colour takes.
        /// </summary>
        private const float Grey = .5f;
        private const float FadeInSeconds = 1.5f;

        private Texture2D texture;
        private string currentAnimationName;

        /// <summary>
        /// How far the fade to colour has gone, 0 to 1.
        /// </summary>
        private float colorAmount;

        /// <summary>
        /// Where the origin is drawn.
        /// </summary>
        public Vector2 Position;
        public Vector2 Origin;
        public float Scale = 1f;
        public float Rotation;
        public SpriteEffects Effects;
        public bool Enemy;

        /// <summary>
        /// Once set, an enemy sprite fades from grey to full colour.
        /// </summary>
        public bool FadeInActive;

        #endregion

        #region Initialization

        public AnimatedSprite(Texture2D texture)
        {
            this.texture = texture;
            Animations = new Dictionary<string, Animation>();
        }

        #endregion

        #region Properties

        public Dictionary<string, Animation> Animations { get; private set; }

        /// <summary>
        /// Choosing another animation starts it; choosing the current one again changes nothing.
        /// </summary>
        public string CurrentAnimationName
        {
            get { return currentAnimationName; }
            set
            {
                if (value != currentAnimationName)
                {
                    currentAnimationName = value;
                    CurrentAnimation.Start();
                }
            }
        }

        public Animation CurrentAnimation
        {
            get { return Animations[currentAnimationName]; }
        }

        #endregion

        #region Update and Draw

        public void Update(GameTime gameTime)
        {
            double seconds = gameTime.ElapsedGameTime.TotalSeconds;
            Animation current = CurrentAnimation;
            foreach (Animation animation in Animations.Values)
            {
                animation.Update(animation == current ? seconds : 0);
            }

            if (FadeInActive)
            {
                colorAmount = Math.Min(1f, colorAmount + (float)seconds / FadeInSeconds);
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            float shade = Enemy ? MathHelper.Lerp(Grey, 1f, colorAmount) : 1f;
            spriteBatch.Draw(texture, Position, CurrentAnimation.SourceRectangle, new Color(shade, shade, shade),
                             Rotation, Origin, Scale, Effects, 0f);
        }

        #endregion
    }
}
