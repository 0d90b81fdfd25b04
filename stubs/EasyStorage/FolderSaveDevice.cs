// Replacement for the EasyStorage library's save devices: keeps every save file in one folder on
// disk and calls back synchronously.
using System;
using System.IO;

namespace EasyStorage
{
    /// <summary>
    /// A save device whose files are plain files in one folder, created on the first save.
    /// </summary>
    public class FolderSaveDevice : ISaveDevice
    {
        #region Fields

        private readonly string folder;

        #endregion

        #region Initialization

        /// <summary>
        /// Uses the given folder; it need not exist yet.
        /// </summary>
        public FolderSaveDevice(string folder)
        {
            this.folder = folder;
        }

        #endregion

        #region Methods

        public bool Save(string fileName, FileAction saveAction)
        {
            Directory.CreateDirectory(folder);

            using (FileStream stream = File.Create(Path.Combine(folder, fileName)))
            {
                saveAction(stream);
            }
            return true;
        }

        public bool Load(string fileName, FileAction loadAction)
        {
            if (!FileExists(fileName))
            {
                return false;
            }

            using (FileStream stream = File.OpenRead(Path.Combine(folder, fileName)))
            {
                loadAction(stream);
            }
            return true;
        }

        public bool FileExists(string fileName)
        {
            return File.Exists(Path.Combine(folder, fileName));
        }

        #endregion
    }
}
