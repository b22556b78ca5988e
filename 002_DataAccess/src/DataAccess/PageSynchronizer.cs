using System;
using System.Collections.Concurrent;
using System.Linq;
using Microsoft.Data.Sqlite;
using System.Threading.Tasks;
using App.Resources;

namespace DataAccess
{
    public partial class PageSynchronizer
    {
        async Task RunSyncAsync()
        {
            if (!IsSyncPending())
                return;

            global::Helpers.StorageLog.Write(StringTable.DecodedText435());

            SyncStarted?.Invoke();

            // Created non-signalled, so WaitOne below works as a timed delay.
            using var waitHandle = new System.Threading.AutoResetEvent(false);
            var entries = new ConcurrentDictionary<long, string>();

            await CreateDatabaseAsync();

            while (true)
            {
                // The query only runs when every loaded entry has been removed, so entries still
                // pending are retried each pass before new ones are read.
                if (!entries.Any())
                {
                    await pageDatabase.RunAsync
                    (
                        async connection =>
                        {
                            using var command = connection.CreateCommand();
                            command.CommandText = StringTable.DecodedText681();

                            using var reader = await command.ExecuteReaderAsync();
                            while (reader.Read())
                            {
                                var value = reader.GetValue(1);
                                // Rows with a null second column are skipped, so GetString is only
                                // called on values that are present.
                                if (value != System.DBNull.Value)
                                {
                                    var text = reader.GetString(1);
                                    var id = reader.GetInt64(0);
                                    // The same id can come back on every reload; AddOrUpdate keeps
                                    // the latest text, not a duplicate entry.
                                    entries.AddOrUpdate(id, text, (key, oldText) => text);
                                }
                            }
                        }
                    );
                }

                // sleep 1 minute
                for (var second = 0; second < 60; second++)
                {
                    // A null token counts as cancelled, so the loop stops if it is cleared, not
                    // just when it is cancelled.
                    if (cancellation?.IsCancellationRequested ?? true)
                        return;

                    System.Threading.Thread.Sleep(1000);
                }

                foreach (var entry in entries)
                {
                    if (cancellation?.IsCancellationRequested ?? true)
                        return;

                    try
                    {
                        var pageText = entry.Value;
                        var pageId = entry.Key;
                        var localVersion = 0;
                        var remoteVersion = 0;

                        await pageDatabase.RunAsync(async connection =>
                        {
                            var localQuery = await pageDatabase.PrepareQueryAsync<global::PageVersions.LocalVersionQuery>(true);
                            localQuery.PageIdParameter().Value = pageId;
                            localVersion = Convert.ToInt32(localQuery.ExecuteAndClose());

                            var remoteQuery = await pageDatabase.PrepareQueryAsync<global::PageVersions.RemoteVersionQuery>(true);
                            remoteQuery.PageIdParameter().Value = pageId;
                            remoteVersion = Convert.ToInt32(remoteQuery.ExecuteAndClose());
                        });

                        bool exists = await GetPageStore().ExistsAsync(pageText);
                        var pageInfo = await GetPageStore().GetFileAsync(pageText);

                        // Both versions at zero with the page present counts as finished; any
                        // other mix is resynchronised in the else branch.
                        if (localVersion == 0 && remoteVersion == 0 && exists)
                        {
                            if (pageInfo != null)
                            {
                                await GetPageStore().DeleteLeftoversAsync(StringTable.DecodedText436(), pageId);
                            }

                            // Removing while enumerating is allowed because the collection is a
                            // ConcurrentDictionary, whose enumerator tolerates concurrent changes.
                            entries.TryRemove(entry.Key, out _);

                            // The lock is held from here to the end of this block, so the
                            // completion check and cleanup happen under it.
                            using var syncLock = await GetPageStore().GetLock().AcquireAsync();

                            if (await GetPageStore().IsOnlyPageAsync(pageText))
                            {
                                using (var handle = await pageDatabase.HoldAsync())
                                {
                                    string markerPath = System.IO.Path.Combine(PageSyncSettings.PageFolder, StringTable.DD());
                                    // Cleanup only runs when the marker file exists; otherwise the
                                    // routine still signals completion and returns.
                                    if (System.IO.File.Exists(markerPath))
                                    {
                                        handle.SetSyncPending(false);

                                        await GetPageStore().GetLock().ClearAsync();

                                        var files = System.IO.Directory.GetFiles(PageSyncSettings.PageFolder, StringTable.DecodedText436());
                                        foreach (var file in files)
                                            await FileDeleter.DeleteAsync(file, false);

                                        SetSyncPending(false);
                                    }
                                }

                                SyncCompleted?.Invoke();
                                return;
                            }
                        }
                        else
                        {
                            await SyncPageAsync(pageText, SyncToken, false);

                            if (cancellation?.IsCancellationRequested ?? true)
                                return;

                            // Pause up to three seconds between resynchronised pages. Nothing
                            // visible here signals the handle, so each wait runs the full time.
                            waitHandle.WaitOne(TimeSpan.FromMilliseconds(3000));
                        }
                    }
                    catch (Exception ex)
                    {
                        // Only SqliteExceptions wrapped as an inner exception take this path. If
                        // the error code is not a key in the known set, the database name is read
                        // before CloseDatabase() runs and is then passed on.
                        if (ex.InnerException is SqliteException sqliteException)
                        {
                            if (!PageSyncSettings.TransientErrors().ContainsKey(sqliteException.SqliteErrorCode))
                            {
                                var databaseName = pageDatabase.GetPath();
                                CloseDatabase();
                                GetRecovery().MoveAside(databaseName);
                            }
                        }
                        else
                            SyncFailed?.Invoke(ex);
                    }
                }

                // Once every entry has been handled, the store is reset and leftover files deleted
                // before completion is signalled.
                if (!entries.Any())
                {
                    try
                    {
                        using (await GetPageStore().GetLock().AcquireAsync())
                        {
                            await GetPageStore().GetLock().ClearAsync();
                        }

                        using (var handle = await pageDatabase.HoldAsync())
                        {
                            handle.SetSyncPending(false);

                            var files = System.IO.Directory.GetFiles(PageSyncSettings.PageFolder, StringTable.DecodedText436());
                            foreach (var file in files)
                                await FileDeleter.DeleteAsync(file, false);

                            SetSyncPending(false);
                        }

                        SyncCompleted?.Invoke();
                        return;
                    }
                    catch (Exception)
                    {
                        // If the final cleanup fails, the loop starts again, so the reload and the
                        // one-minute wait come before the next try.
                        continue;
                    }
                }

                if (cancellation?.IsCancellationRequested ?? true)
                    return;
            }
        }
    }
}
