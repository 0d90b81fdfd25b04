using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Dynamics;

namespace KaleidoscopeShared
{
    /// <summary>
    /// Which side the camera leads to. The level swaps it, and the offset with it, when the player
    /// has looked the other way for a second.
    /// </summary>
    public enum CameraState
    {
        MovingRight,
        MovingLeft
    }

    /// <summary>
    /// The level camera. Position is the world point at the centre of the view. Each update it
    /// eases toward the tracked body minus the offset, so with a negative X offset it looks ahead
    /// to the right, and it stays inside its bounds. Zoom is the world-to-screen scale: at 0.85 a
    /// 1280-wide view shows about 1506 world units. That agrees with the level's bounds, which
    /// are pulled in by 1.25 half views (800 units), a little more than the 753 units seen on
    /// either side, and its culling boxes of 1.25 views either side of the centre keep culled
    /// sprites well outside the view.
    /// </summary>
    public class Camera
    {
        #region Fields

        /// <summary>
        /// The part of the remaining distance to the aim point covered in each update.
        /// </summary>
        private const float FollowRate = 0.1f;

        private Vector2 viewSize;
        private Vector2 position;
        private float zoom;
        private Vector2 minPosition;
        private Vector2 maxPosition;

        /// <summary>
        /// The camera aims at the tracked body's position minus this offset.
        /// </summary>
        public Vector2 _cameraOffset;

        #endregion

        #region Initialization

        /// <summary>
        /// Creates a camera centred on position. The unused arguments are those the level passes
        /// as null.
        /// </summary>
        public Camera(Vector2 viewSize, Vector2 position, object unused1, object unused2, object unused3,
            float zoom, object unused4, object unused5, object unused6,
            Vector2 minPosition, Vector2 maxPosition, Vector2 offset)
        {
            this.viewSize = viewSize;
            this.position = position;
            this.zoom = zoom;
            this.minPosition = minPosition;
            this.maxPosition = maxPosition;
            _cameraOffset = offset;
            CameraState = CameraState.MovingRight;
        }

        #endregion

        #region Properties

        public CameraState CameraState { get; set; }

        /// <summary>
        /// The body the camera follows.
        /// </summary>
        public Body TrackingBody { get; set; }

        /// <summary>
        /// The world point shown at the centre of the view.
        /// </summary>
        public Vector2 Position
        {
            get { return position; }
        }

        /// <summary>
        /// World to screen for the gameplay layer.
        /// </summary>
        public Matrix CameraMatrix
        {
            get { return LayerMatrix(1f); }
        }

        /// <summary>
        /// The sky: fixed to the screen and unscaled, with the world origin at the view centre, so
        /// the two sky sprites either side of the origin fill the view wherever the camera is.
        /// </summary>
        public Matrix Layer0Matrix
        {
            get { return Matrix.CreateTranslation(viewSize.X / 2, viewSize.Y / 2, 0); }
        }

        /// <summary>
        /// The back layers scroll at 0.55, 0.7 and 0.85 of the camera's X, the factors the level
        /// centres its culling boxes with; they follow Y fully.
        /// </summary>
        public Matrix Layer1Matrix
        {
            get { return LayerMatrix(.55f); }
        }

        public Matrix Layer2Matrix
        {
            get { return LayerMatrix(.7f); }
        }

        public Matrix Layer3Matrix
        {
            get { return LayerMatrix(.85f); }
        }

        public Matrix Layer4Matrix
        {
            get { return LayerMatrix(1f); }
        }

        #endregion

        #region Update

        /// <summary>
        /// Eases toward the tracked body minus the offset, then keeps the centre inside the
        /// bounds. If the bounds cross (a level narrower than the view), the minimum wins.
        /// </summary>
        public void Update(CameraInputHelper input)
        {
            if (TrackingBody != null)
            {
                position += (TrackingBody.Position - _cameraOffset - position) * FollowRate;
            }
            position = Vector2.Clamp(position, minPosition, maxPosition);
        }

        /// <summary>
        /// Maps the world point (camera X times factor, camera Y) to the view centre, scaled by
        /// the zoom.
        /// </summary>
        private Matrix LayerMatrix(float factor)
        {
            return Matrix.CreateTranslation(-position.X * factor, -position.Y, 0) *
                   Matrix.CreateScale(zoom, zoom, 1) *
                   Matrix.CreateTranslation(viewSize.X / 2, viewSize.Y / 2, 0);
        }

        #endregion
    }
}
