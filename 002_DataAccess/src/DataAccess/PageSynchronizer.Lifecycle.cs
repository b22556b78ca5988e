using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace DataAccess
{
    /// <summary>
    /// Background page sync: while pages await sync, a round reads the pending pages from the page database once a minute
    /// and takes each through the sync it is handed, until every page is synced away.
    /// </summary>
    public partial class PageSynchronizer
    {
        private readonly PageDatabase pageDatabase;
        private readonly PageStore pageStore = new PageStore();
        private readonly PageDatabaseRecovery recovery = new PageDatabaseRecovery();
        private readonly Func<string, CancellationToken, Task> syncPage;
        private bool syncPending;
        private CancellationTokenSource cancellation;

        /// <summary>Raised when a round starts, when every page is synced, and on a failed page.</summary>
        public event Action SyncStarted;
        public event Action SyncCompleted;
        public event Action<Exception> SyncFailed;

        /// <param name="pageFolder">The folder of the pages and of the sync marker.</param>
        /// <param name="databasePath">The SQLite file of the pages awaiting sync.</param>
        /// <param name="syncPage">Takes one page through a sync with the other side.</param>
        /// <param name="syncPending">Whether pages await sync.</param>
        public PageSynchronizer(string pageFolder, string databasePath, Func<string, CancellationToken, Task> syncPage, bool syncPending)
        {
            PageSyncSettings.PageFolder = pageFolder;
            pageDatabase = new PageDatabase(databasePath);
            this.syncPage = syncPage;
            this.syncPending = syncPending;
        }

        private CancellationToken SyncToken => cancellation?.Token ?? new CancellationToken(true);

        private bool IsSyncPending() => syncPending;

        private void SetSyncPending(bool pending) => syncPending = pending;

        private Task CreateDatabaseAsync() => pageDatabase.CreateAsync();

        private PageStore GetPageStore() => pageStore;

        private Task SyncPageAsync(string pageText, CancellationToken token, bool force) => syncPage(pageText, token);

        private void CloseDatabase() => pageDatabase.Close();

        private PageDatabaseRecovery GetRecovery() => recovery;

        /// <summary>Starts the round in the background; Stop ends it.</summary>
        public Task Start()
        {
            cancellation = new CancellationTokenSource();
            return Task.Run(RunSyncAsync);
        }

        public void Stop() => cancellation?.Cancel();
    }

    /// <summary>Moves a broken page database aside, so the next round starts a new one.</summary>
    public class PageDatabaseRecovery
    {
        public void MoveAside(string databaseName)
        {
            if (File.Exists(databaseName))
                File.Move(databaseName, databaseName + "." + DateTime.UtcNow.Ticks, true);
        }
    }
}
