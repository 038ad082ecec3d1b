// Stand-in for Microsoft.Xna.Framework.Storage (XNA 3.1): StorageDevice and StorageContainer, which MonoGame
// doesn't ship. The device is a folder on this machine (see Guide.BeginShowStorageDeviceSelector) and
// each container one of its sub-folders.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        private readonly string root;

        internal StorageDevice(string root)
        {
            this.root = root;
        }

        /// <summary>
        /// True: the folder is on this machine.
        /// </summary>
        public bool IsConnected
        {
            get { return true; }
        }

        /// <summary>
        /// The bytes free on the drive that holds the folder.
        /// </summary>
        public long FreeSpace
        {
            get { return new DriveInfo(root).AvailableFreeSpace; }
        }

        /// <summary>
        /// Opens the sub-folder titleName, creating it if need be.
        /// </summary>
        public StorageContainer OpenContainer(string titleName)
        {
            return new StorageContainer(Directory.CreateDirectory(System.IO.Path.Combine(root, titleName)).FullName);
        }
    }

    public sealed class StorageContainer : IDisposable
    {
        internal StorageContainer(string path)
        {
            Path = path;
        }

        /// <summary>
        /// The folder the game reads and writes its files in.
        /// </summary>
        public string Path { get; private set; }

        /// <summary>
        /// Files are written straight into the folder, so nothing is left to commit.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
