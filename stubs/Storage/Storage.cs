// Stand-in for XNA 4.0's Microsoft.Xna.Framework.Storage, which MonoGame does not have. Only the
// members CSaveLoad calls. A container is a real folder under the user's local application data
// folder (XDG_DATA_HOME or ~/.local/share on Linux), in a folder named after the game.
using System;
using System.IO;
using System.Threading;

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>
    /// An operation that has already finished: its wait handle is signalled from the start.
    /// </summary>
    class CCompletedAsyncResult : IAsyncResult
    {
        private object m_State;
        private ManualResetEvent m_WaitHandle = new ManualResetEvent(true);

        public CCompletedAsyncResult(object state)
        {
            m_State = state;
        }

        public object AsyncState { get { return m_State; } }
        public WaitHandle AsyncWaitHandle { get { return m_WaitHandle; } }
        public bool CompletedSynchronously { get { return true; } }
        public bool IsCompleted { get { return true; } }
    }

    public sealed class StorageDevice
    {
        /// <summary>
        /// There is nothing to ask on this platform: the selector finishes at once and calls the
        /// callback before returning.
        /// </summary>
        public static IAsyncResult BeginShowSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            return Complete(state, callback);
        }

        private static IAsyncResult Complete(object state, AsyncCallback callback)
        {
            IAsyncResult result = new CCompletedAsyncResult(state);
            if (callback != null)
            {
                callback(result);
            }
            return result;
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return new StorageDevice();
        }

        public bool IsConnected
        {
            get { return true; }
        }

        public IAsyncResult BeginOpenContainer(string display_name, AsyncCallback callback, object state)
        {
            return Complete(display_name, callback);
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            // The stand-in is compiled into the game, so this is the game's assembly.
            string game_name = typeof(StorageDevice).Assembly.GetName().Name;
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), game_name, (string)result.AsyncState);
            Directory.CreateDirectory(folder);
            return new StorageContainer(folder);
        }
    }

    public sealed class StorageContainer : IDisposable
    {
        private string m_Folder;

        internal StorageContainer(string folder)
        {
            m_Folder = folder;
        }

        public bool FileExists(string file)
        {
            return File.Exists(Path.Combine(m_Folder, file));
        }

        public void DeleteFile(string file)
        {
            File.Delete(Path.Combine(m_Folder, file));
        }

        public Stream CreateFile(string file)
        {
            return File.Create(Path.Combine(m_Folder, file));
        }

        public Stream OpenFile(string file, FileMode mode)
        {
            return File.Open(Path.Combine(m_Folder, file), mode);
        }

        public void Dispose()
        {
        }
    }
}
