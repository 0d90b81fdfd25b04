using Microsoft.Xna.Framework;

namespace KaleidoscopeShared
{
    /// <summary>
    /// How an animation plays when it becomes the sprite's current one. HorizontalNoLoop and
    /// PlayOnce play once and hold the last frame; TWO_STATE rests on its first frame until it is
    /// run once; every other type loops. Any of them plays once when RunOnce is set.
    /// </summary>
    public enum AnimationType
    {
        Horizontal,
        HorizontalNoLoop,
        LoopIdle,
        PlayOnce,
        Looping,
        Once,
        LOOP,
        TWO_STATE
    }

    /// <summary>
    /// A run of equal frames cut from a sprite sheet, read left to right from (xOffset, yOffset)
    /// and wrapping to the next row after framesPerRow frames.
    /// </summary>
    public class Animation
    {
        #region Fields

        private AnimationType type;
        private int frameCount;
        private int framesPerRow;
        private int frameWidth;
        private int frameHeight;
        private int xOffset;
        private int yOffset;

        private double frameTimer;
        private bool playing;
        private bool stopAtEnd;
        private bool runningOnce;

        /// <summary>
        /// Whether RunOnce was set since the last update, and in the interval before it. Callers
        /// that set RunOnce every frame (the player's death) get one play, not a replay each time
        /// it completes.
        /// </summary>
        private bool runOnceSet;
        private bool runOnceHeld;

        #endregion

        #region Initialization

        /// <summary>
        /// Frames in one row.
        /// </summary>
        public Animation(AnimationType type, int frameCount, int frameWidth, int frameHeight, int xOffset, int yOffset)
            : this(type, frameCount, frameCount, frameWidth, frameHeight, xOffset, yOffset)
        {
        }

        public Animation(AnimationType type, int frameCount, int framesPerRow, int frameWidth, int frameHeight, int xOffset, int yOffset)
        {
            this.type = type;
            this.frameCount = frameCount;
            this.framesPerRow = framesPerRow;
            this.frameWidth = frameWidth;
            this.frameHeight = frameHeight;
            this.xOffset = xOffset;
            this.yOffset = yOffset;
            FramesPerSecond = 10;
        }

        #endregion

        #region Properties

        public int FramesPerSecond { get; set; }

        /// <summary>
        /// True once a play-once run has shown its last frame; false again when it restarts.
        /// </summary>
        public bool AnimCompleted { get; private set; }

        public int CurrentFrame { get; private set; }

        /// <summary>
        /// Setting it plays the animation once from its first frame and then holds the last frame.
        /// It does not restart a run that is still going, nor one that was asked for without a
        /// break up to now.
        /// </summary>
        public bool RunOnce
        {
            get { return runningOnce; }
            set
            {
                if (value && !runningOnce && !runOnceHeld)
                {
                    Restart(true);
                    runningOnce = true;
                }
                runOnceSet |= value;
            }
        }

        /// <summary>
        /// The sheet rectangle of the current frame.
        /// </summary>
        internal Rectangle SourceRectangle
        {
            get
            {
                return new Rectangle(xOffset + (CurrentFrame % framesPerRow) * frameWidth,
                                     yOffset + (CurrentFrame / framesPerRow) * frameHeight,
                                     frameWidth, frameHeight);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Called when the animation becomes the sprite's current one: starts it as its type says,
        /// unless a RunOnce just set is already playing it.
        /// </summary>
        internal void Start()
        {
            if (!runningOnce)
            {
                Restart(type == AnimationType.HorizontalNoLoop || type == AnimationType.PlayOnce);
                playing = type != AnimationType.TWO_STATE;
            }
        }

        /// <summary>
        /// Advances the frames by the given time (0 for the sprite's other animations, which only
        /// need the RunOnce bookkeeping).
        /// </summary>
        internal void Update(double seconds)
        {
            runOnceHeld = runOnceSet;
            runOnceSet = false;
            if (!playing)
            {
                return;
            }

            frameTimer += seconds;
            double frameTime = 1.0 / FramesPerSecond;
            while (playing && frameTimer >= frameTime)
            {
                frameTimer -= frameTime;
                if (CurrentFrame + 1 < frameCount)
                {
                    CurrentFrame++;
                }
                else if (stopAtEnd)
                {
                    playing = false;
                    runningOnce = false;
                    AnimCompleted = true;
                }
                else
                {
                    CurrentFrame = 0;
                }
            }
        }

        private void Restart(bool once)
        {
            CurrentFrame = 0;
            frameTimer = 0;
            AnimCompleted = false;
            stopAtEnd = once;
            playing = true;
        }

        #endregion
    }
}
