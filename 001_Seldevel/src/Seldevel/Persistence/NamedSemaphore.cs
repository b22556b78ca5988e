using System;
using System.IO;
using System.Threading;

namespace Seldevel.Persistence
{
    /// <summary>
    /// A one-slot semaphore shared across processes by name. The slot is an exclusive lock on a
    /// file named after the semaphore in the temporary folder.
    /// </summary>
    public class NamedSemaphore : IDisposable
    {
        private readonly string path;
        private FileStream held;

        public NamedSemaphore(int initialCount, int maximumCount, string name)
        {
            path = Path.Combine(Path.GetTempPath(), string.Concat(name.Split(Path.GetInvalidFileNameChars())) + ".lock");
        }

        public static bool TryOpenExisting(string name, out NamedSemaphore result)
        {
            result = new NamedSemaphore(1, 1, name);
            if (File.Exists(result.path))
                return true;
            result = null;
            return false;
        }

        public bool WaitOne(int millisecondsTimeout)
        {
            var deadline = DateTime.UtcNow.AddMilliseconds(millisecondsTimeout);
            while (true)
            {
                try
                {
                    held = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                    return true;
                }
                catch (IOException)
                {
                    if (DateTime.UtcNow >= deadline)
                        return false;
                    Thread.Sleep(20);
                }
            }
        }

        public void Release()
        {
            held?.Dispose();
            held = null;
        }

        public void Dispose() => Release();
    }
}
