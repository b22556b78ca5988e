using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace DataAccess
{
    /// <summary>
    /// The pages on this machine: one file each in the page folder, named by the page's text.
    /// </summary>
    public class PageStore
    {
        private readonly PageStoreLock storeLock = new PageStoreLock();

        private static string PathOf(string pageText) => Path.Combine(PageSyncSettings.PageFolder, pageText);

        /// <summary>Whether the page is present here.</summary>
        public Task<bool> ExistsAsync(string pageText) => Task.FromResult(File.Exists(PathOf(pageText)));

        /// <summary>The page's file, or null when the page is not here.</summary>
        public Task<FileInfo> GetFileAsync(string pageText)
        {
            var file = new FileInfo(PathOf(pageText));
            return Task.FromResult(file.Exists ? file : null);
        }

        /// <summary>Deletes the page's leftover files: those of the pattern that start with its id.</summary>
        public async Task DeleteLeftoversAsync(string pattern, long pageId)
        {
            foreach (var file in Directory.GetFiles(PageSyncSettings.PageFolder, pageId + pattern))
                await FileDeleter.DeleteAsync(file, false);
        }

        /// <summary>Whether no page but this one is left in the store.</summary>
        public Task<bool> IsOnlyPageAsync(string pageText)
        {
            var pages = Directory.GetFiles(PageSyncSettings.PageFolder, App.Resources.StringTable.DecodedText436());
            return Task.FromResult(Array.TrueForAll(pages, page => Path.GetFileName(page) == pageText));
        }

        public PageStoreLock GetLock() => storeLock;
    }

    /// <summary>The store's lock: AcquireAsync() takes it until the returned hold is disposed; ClearAsync() empties the store.</summary>
    public class PageStoreLock
    {
        private readonly SemaphoreSlim gate = new SemaphoreSlim(1, 1);

        public async Task<IDisposable> AcquireAsync()
        {
            await gate.WaitAsync();
            return new Hold(gate);
        }

        /// <summary>Empties the page folder of pages (the marker and other files stay).</summary>
        public async Task ClearAsync()
        {
            foreach (var file in Directory.GetFiles(PageSyncSettings.PageFolder, App.Resources.StringTable.DecodedText436()))
                await FileDeleter.DeleteAsync(file, false);
        }

        private sealed class Hold : IDisposable
        {
            private SemaphoreSlim gate;

            public Hold(SemaphoreSlim gate)
            {
                this.gate = gate;
            }

            public void Dispose() => Interlocked.Exchange(ref gate, null)?.Release();
        }
    }
}
