// Stand-in for the console's storage (Microsoft.Xna.Framework.Storage): a device is a folder on
// disk, and each container a folder under it, named after the container. The root is the
// KUBEBALL_STORAGE setting, by default a KubeBall folder in the user's local application data.
using System;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        string root;

        StorageDevice(string _root)
        {
            root = _root;
        }

        public static string rootFolder
        {
            get
            {
                string setting = Environment.GetEnvironmentVariable("KUBEBALL_STORAGE");
                if (!string.IsNullOrEmpty(setting))
                    return setting;
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "KubeBall");
            }
        }

        public bool IsConnected { get { return Directory.Exists(root); } }

        /// <summary>
        /// There is one device, so the selector picks it at once and its callback runs before
        /// this returns.
        /// </summary>
        public static IAsyncResult BeginShowSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            StubAsyncResult result = new StubAsyncResult(state);
            result.CompletedSynchronously = true;
            try
            {
                Directory.CreateDirectory(rootFolder);
                result.complete(new StorageDevice(rootFolder), callback);
            }
            catch (Exception e)
            {
                result.complete(e, callback);
            }
            return result;
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return (StorageDevice)StubAsyncResult.end(result);
        }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            StubAsyncResult result = new StubAsyncResult(state);
            result.CompletedSynchronously = true;
            try
            {
                string folder = Path.Combine(root, string.Join("_", displayName.Split(Path.GetInvalidFileNameChars())));
                Directory.CreateDirectory(folder);
                result.complete(new StorageContainer(folder), callback);
            }
            catch (Exception e)
            {
                result.complete(e, callback);
            }
            return result;
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return (StorageContainer)StubAsyncResult.end(result);
        }
    }

    public class StorageContainer : IDisposable
    {
        string folder;

        internal StorageContainer(string _folder)
        {
            folder = _folder;
        }

        public bool IsDisposed { get; private set; }

        string path(string file)
        {
            if (IsDisposed)
                throw new ObjectDisposedException("StorageContainer");
            return Path.Combine(folder, file);
        }

        public bool FileExists(string file)
        {
            return File.Exists(path(file));
        }

        public void DeleteFile(string file)
        {
            File.Delete(path(file));
        }

        public Stream CreateFile(string file)
        {
            return File.Create(path(file));
        }

        public Stream OpenFile(string file, FileMode mode)
        {
            return File.Open(path(file), mode, FileAccess.ReadWrite, FileShare.Read);
        }

        /// <summary>
        /// Only marks the container disposed, since each stream has already written straight to its
        /// file. XNA on the Xbox 360 is different: there, writes are committed to the device when
        /// the container is disposed.
        /// </summary>
        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}
