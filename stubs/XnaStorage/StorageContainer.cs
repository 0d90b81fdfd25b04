// Replacement for XNA 3.1's Microsoft.Xna.Framework.Storage.StorageContainer (absent from MonoGame):
// a container is a folder whose files the caller reads and writes itself.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>
    /// An opened container; Path is its folder, which exists while it is open.
    /// </summary>
    public class StorageContainer : IDisposable
    {
        #region Properties

        /// <summary>
        /// The container's folder, to combine with file names.
        /// </summary>
        public string Path { get; private set; }

        #endregion

        #region Initialization

        internal StorageContainer(string path)
        {
            Directory.CreateDirectory(path);
            Path = path;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Nothing to flush: the caller's file streams have written straight to disk.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion
    }
}
