// Replacement for XNA 3.1's Microsoft.Xna.Framework.Storage.StorageDevice (absent from MonoGame):
// a device is a folder on disk.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>
    /// A storage device rooted at one folder; each container is a subfolder of it.
    /// </summary>
    public class StorageDevice
    {
        #region Fields

        private readonly string folder;

        #endregion

        #region Initialization

        public StorageDevice(string folder)
        {
            this.folder = folder;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Opens the container of that name, creating its folder when needed.
        /// </summary>
        public StorageContainer OpenContainer(string titleName)
        {
            return new StorageContainer(Path.Combine(folder, titleName));
        }

        #endregion
    }
}
