using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;

namespace DataAccess
{
    /// <summary>The folder of the pages and the SQLite error codes a sync round rides out.</summary>
    public static class PageSyncSettings
    {
        public static string PageFolder;

        private static readonly Dictionary<int, string> transientErrors = new Dictionary<int, string>
        {
            { SQLitePCL.raw.SQLITE_BUSY, nameof(SQLitePCL.raw.SQLITE_BUSY) },
            { SQLitePCL.raw.SQLITE_LOCKED, nameof(SQLitePCL.raw.SQLITE_LOCKED) },
        };

        public static IReadOnlyDictionary<int, string> TransientErrors() => transientErrors;
    }

    /// <summary>File removal for the page folder.</summary>
    public static class FileDeleter
    {
        /// <summary>Deletes the file; a failure throws only when asked to.</summary>
        public static Task DeleteAsync(string file, bool throwOnError)
        {
            try
            {
                File.Delete(file);
            }
            catch (Exception) when (!throwOnError)
            {
            }
            return Task.CompletedTask;
        }
    }

    /// <summary>The SQLite file that keeps the pages awaiting sync and their versions.</summary>
    public class PageDatabase
    {
        private readonly string path;
        private readonly SemaphoreSlim exclusive = new SemaphoreSlim(1, 1);

        public PageDatabase(string path)
        {
            this.path = path;
        }

        private SqliteConnection Open()
        {
            var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path }.ToString());
            connection.Open();
            return connection;
        }

        /// <summary>Creates the version table the sync round reads, where it is missing.</summary>
        public Task CreateAsync()
        {
            return RunAsync(async connection =>
            {
                using var command = connection.CreateCommand();
                command.CommandText = "CREATE TABLE IF NOT EXISTS PageVersion (PageId INTEGER PRIMARY KEY, LocalVersion INTEGER NOT NULL DEFAULT 0, RemoteVersion INTEGER NOT NULL DEFAULT 0)";
                await command.ExecuteNonQueryAsync();
            });
        }

        /// <summary>Runs the work on an open connection; a failure comes wrapped with its cause inside.</summary>
        public async Task RunAsync(Func<SqliteConnection, Task> work)
        {
            try
            {
                using var connection = Open();
                await work(connection);
            }
            catch (SqliteException ex)
            {
                throw new StorageException(ex.Message, ex);
            }
        }

        /// <summary>A query of the given kind on its own open connection, kept for the round.</summary>
        public Task<T> PrepareQueryAsync<T>(bool open) where T : PageVersions.PageVersionQuery, new()
        {
            var query = new T();
            var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path }.ToString());
            if (open)
                connection.Open();
            query.Prepare(connection);
            return Task.FromResult(query);
        }

        /// <summary>Holds the database alone until the hold is disposed.</summary>
        public async Task<PageDatabaseHold> HoldAsync()
        {
            await exclusive.WaitAsync();
            return new PageDatabaseHold(exclusive);
        }

        public string GetPath() => path;

        /// <summary>Lets go of the file, so that it can be moved aside.</summary>
        public void Close()
        {
            SqliteConnection.ClearAllPools();
        }
    }

    /// <summary>
    /// An exclusive hold on the page database; SetSyncPending(pending) sets or clears the marker file in the
    /// page folder that says pages await sync.
    /// </summary>
    public sealed class PageDatabaseHold : IDisposable
    {
        private SemaphoreSlim exclusive;

        internal PageDatabaseHold(SemaphoreSlim exclusive)
        {
            this.exclusive = exclusive;
        }

        public void SetSyncPending(bool pending)
        {
            var marker = Path.Combine(PageSyncSettings.PageFolder, App.Resources.StringTable.DD());
            if (pending)
                File.WriteAllBytes(marker, new byte[0]);
            else if (File.Exists(marker))
                File.Delete(marker);
        }

        public void Dispose()
        {
            Interlocked.Exchange(ref exclusive, null)?.Release();
        }
    }
}
