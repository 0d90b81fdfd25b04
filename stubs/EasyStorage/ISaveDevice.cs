// Stand-in for the EasyStorage save library's ISaveDevice (and its file callback), which XNA games
// used for saving; the game only needs these three calls.
using System;
using System.IO;

namespace EasyStorage
{
    /// <summary>
    /// Receives the open stream of a save file; the stream is closed when the callback returns.
    /// </summary>
    public delegate void FileAction(Stream stream);

    /// <summary>
    /// A place where the game's save files live, addressed by file name only.
    /// </summary>
    public interface ISaveDevice
    {
        #region Methods

        /// <summary>
        /// Creates or truncates the file and hands it to saveAction for writing before returning.
        /// Returns whether the callback ran.
        /// </summary>
        bool Save(string fileName, FileAction saveAction);

        /// <summary>
        /// Hands an existing file to loadAction for reading before returning. A missing file calls
        /// nothing and returns false.
        /// </summary>
        bool Load(string fileName, FileAction loadAction);

        /// <summary>
        /// Whether a file of that name has been saved.
        /// </summary>
        bool FileExists(string fileName);

        #endregion
    }
}
