using System;
using System.IO;
using System.Threading.Tasks;

namespace GallaVia.Tests
{
    /// <summary>
    /// A temporary folder for each test, deleted after it, and the waiting that timed tests share.
    /// </summary>
    public abstract class TempFolder : IDisposable
    {
        protected readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        public virtual void Dispose() => Directory.Delete(dir, true);

        /// <summary>
        /// Waits without holding a thread: tests run on pool threads, and the timers and sockets
        /// under test need one free to call back on.
        /// </summary>
        internal static async Task<bool> WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 500 && !condition(); i++) await Task.Delay(10);
            return condition();
        }

        /// <summary>
        /// Reads a file that a timer may be flushing to, which holds it with FileShare.None.
        /// </summary>
        internal static string ReadShared(string path)
        {
            try { return File.ReadAllText(path); }
            catch (IOException) { return null; }
        }
    }
}
