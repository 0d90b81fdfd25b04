using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace LevelPipelineContent
{
    /// <summary>
    /// Base of every screen on the ScreenManager's stack. It keeps the screen's transition: a new
    /// screen fades on, a covered screen fades off until hidden, and an exiting screen fades off and
    /// then removes itself from the manager.
    /// </summary>
    /// <remarks>
    /// Level is a GameScreen read from the level files, and the content reader and writer take in
    /// every public property that has a setter of any kind. Each such property here is therefore
    /// marked ContentSerializerIgnore, so this class adds nothing to a level file.
    /// </remarks>
    public abstract class GameScreen
    {
        #region Fields

        float transitionPosition = 1;
        bool otherScreenHasFocus;

        #endregion

        #region Properties

        /// <summary>
        /// The manager this screen belongs to. It is set by AddScreen before LoadContent.
        /// </summary>
        [ContentSerializerIgnore]
        public ScreenManager ScreenManager { get; internal set; }

        /// <summary>
        /// The player whose input this screen reads, or null for any player.
        /// </summary>
        [ContentSerializerIgnore]
        public PlayerIndex? ControllingPlayer { get; internal set; }

        /// <summary>
        /// Set by ExitScreen. The screen is removed once its transition off ends.
        /// </summary>
        [ContentSerializerIgnore]
        public bool IsExiting { get; internal set; }

        /// <summary>
        /// A popup does not cover the screens below it, so they stay drawn.
        /// </summary>
        [ContentSerializerIgnore]
        public bool IsPopup { get; protected set; }

        [ContentSerializerIgnore]
        public TimeSpan TransitionOnTime { get; protected set; }

        [ContentSerializerIgnore]
        public TimeSpan TransitionOffTime { get; protected set; }

        [ContentSerializerIgnore]
        public ScreenState ScreenState { get; protected set; }

        /// <summary>
        /// 0 when the screen is fully on, 1 when it is fully off. A new screen starts at 1.
        /// </summary>
        public float TransitionPosition
        {
            get { return transitionPosition; }
        }

        /// <summary>
        /// The transition as an alpha: 255 when fully on, 0 when fully off.
        /// </summary>
        public byte TransitionAlpha
        {
            get { return (byte)(255 - transitionPosition * 255); }
        }

        /// <summary>
        /// True while the screen is on or coming on and no other screen has the focus.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return !otherScreenHasFocus &&
                    (ScreenState == ScreenState.TransitionOn || ScreenState == ScreenState.Active);
            }
        }

        #endregion

        #region Load and Unload

        public virtual void LoadContent()
        {
        }

        public virtual void UnloadContent()
        {
        }

        #endregion

        #region Update, HandleInput and Draw

        /// <summary>
        /// Moves the transition on or off. The ScreenManager calls this every frame, whether or
        /// not the screen has the focus.
        /// </summary>
        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            this.otherScreenHasFocus = otherScreenHasFocus;

            if (IsExiting)
            {
                ScreenState = ScreenState.TransitionOff;
                if (!MoveTransition(gameTime, TransitionOffTime, 1))
                {
                    ScreenManager.RemoveScreen(this);
                }
            }
            else if (coveredByOtherScreen)
            {
                ScreenState = MoveTransition(gameTime, TransitionOffTime, 1) ?
                    ScreenState.TransitionOff : ScreenState.Hidden;
            }
            else
            {
                ScreenState = MoveTransition(gameTime, TransitionOnTime, -1) ?
                    ScreenState.TransitionOn : ScreenState.Active;
            }
        }

        /// <summary>
        /// Steps TransitionPosition toward 1 (direction 1) or 0 (direction -1) by this frame's
        /// share of the transition time; a zero time gets there at once. Returns false once the
        /// position has arrived.
        /// </summary>
        bool MoveTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            float step = 1;
            if (time > TimeSpan.Zero)
            {
                step = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);
            }

            transitionPosition = MathHelper.Clamp(transitionPosition + step * direction, 0, 1);

            return transitionPosition > 0 && transitionPosition < 1;
        }

        /// <summary>
        /// Called only while the screen is the topmost one on or coming on.
        /// </summary>
        public virtual void HandleInput(InputState input)
        {
        }

        public virtual void Draw(GameTime gameTime)
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Starts the transition off. Update removes the screen from the manager when it ends.
        /// </summary>
        public void ExitScreen()
        {
            IsExiting = true;
        }

        #endregion
    }
}
