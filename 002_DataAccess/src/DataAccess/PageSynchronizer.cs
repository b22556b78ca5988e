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
            if (!A())
                return;

            global::A.P.A(StringTable.DecodedText435());

            BJV?.Invoke();

            // Created non-signalled, so WaitOne below works as a timed delay.
            using var waitHandle = new System.Threading.AutoResetEvent(false);
            var entries = new ConcurrentDictionary<long, string>();

            await c();

            while (true)
            {
                // The query only runs when every loaded entry has been removed, so entries still
                // pending are retried each pass before new ones are read.
                if (!entries.Any())
                {
                    await BJs.A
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
                    if (BJS?.IsCancellationRequested ?? true)
                        return;

                    System.Threading.Thread.Sleep(1000);
                }

                foreach (var entry in entries)
                {
                    if (BJS?.IsCancellationRequested ?? true)
                        return;

                    try
                    {
                        var pageText = entry.Value;
                        var pageId = entry.Key;
                        var localVersion = 0;
                        var remoteVersion = 0;

                        await BJs.A(async connection =>
                        {
                            var localQuery = await BJs.B<global::f.fS>(true);
                            localQuery.c().Value = pageId;
                            localVersion = Convert.ToInt32(localQuery.d());

                            var remoteQuery = await BJs.B<global::f.fs>(true);
                            remoteQuery.c().Value = pageId;
                            remoteVersion = Convert.ToInt32(remoteQuery.d());
                        });

                        bool exists = await a().f(pageText);
                        var pageInfo = await a().a(pageText);

                        // Both versions at zero with the page present counts as finished; any
                        // other mix is resynchronised in the else branch.
                        if (localVersion == 0 && remoteVersion == 0 && exists)
                        {
                            if (pageInfo != null)
                            {
                                await a().A(StringTable.DecodedText436(), pageId);
                            }

                            // Removing while enumerating is allowed because the collection is a
                            // ConcurrentDictionary, whose enumerator tolerates concurrent changes.
                            entries.TryRemove(entry.Key, out _);

                            // The lock is held from here to the end of this block, so the
                            // completion check and cleanup happen under it.
                            using var syncLock = await a().C().A();

                            if (await a().G(pageText))
                            {
                                using (var handle = await BJs.G())
                                {
                                    string markerPath = System.IO.Path.Combine(FZ.BKg, StringTable.DD());
                                    // Cleanup only runs when the marker file exists; otherwise the
                                    // routine still signals completion and returns.
                                    if (System.IO.File.Exists(markerPath))
                                    {
                                        handle.A(false);

                                        await a().C().B();

                                        var files = System.IO.Directory.GetFiles(FZ.BKg, StringTable.DecodedText436());
                                        foreach (var file in files)
                                            await Fz.A(file, false);

                                        A(false);
                                    }
                                }

                                BJW?.Invoke();
                                return;
                            }
                        }
                        else
                        {
                            await A(pageText, BJu, false);

                            if (BJS?.IsCancellationRequested ?? true)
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
                        // before b() runs and is then passed on.
                        if (ex.InnerException is SqliteException sqliteException)
                        {
                            if (!FZ.E().ContainsKey(sqliteException.SqliteErrorCode))
                            {
                                var databaseName = BJs.D();
                                b();
                                B().e(databaseName);
                            }
                        }
                        else
                            BJT?.Invoke(ex);
                    }
                }

                // Once every entry has been handled, the store is reset and leftover files deleted
                // before completion is signalled.
                if (!entries.Any())
                {
                    try
                    {
                        using (await a().C().A())
                        {
                            await a().C().B();
                        }

                        using (var handle = await BJs.G())
                        {
                            handle.A(false);

                            var files = System.IO.Directory.GetFiles(FZ.BKg, StringTable.DecodedText436());
                            foreach (var file in files)
                                await Fz.A(file, false);

                            A(false);
                        }

                        BJW?.Invoke();
                        return;
                    }
                    catch (Exception)
                    {
                        // If the final cleanup fails, the loop starts again, so the reload and the
                        // one-minute wait come before the next try.
                        continue;
                    }
                }

                if (BJS?.IsCancellationRequested ?? true)
                    return;
            }
        }
    }
}
