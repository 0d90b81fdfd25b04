namespace KaleidoscopeShared
{
    /// <summary>
    /// Camera input. The level's camera is driven only by the body it tracks, so this reads
    /// nothing.
    /// </summary>
    public class CameraInputHelper
    {
        #region Update

        public void Update()
        {
        }

        #endregion
    }
}
