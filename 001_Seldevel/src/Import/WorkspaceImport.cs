/*
 * Opens a saved workspace file as a new squad whose sessions are imported only on demand.
 * LoadWorkspaceAsync picks the legacy XML path or the zip package path by extension. Both paths
 * start the squad at once but wrap session loading in a Lazy task, so nothing is loaded until the
 * caller reads the import's Value. The returned WorkspaceLoadResult pairs that task with a
 * progress source: a ProgressTracker fed per zip entry, or the PwsSessionDocument itself for
 * legacy files. Session load errors are reported through onSessionsLoadError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using System.IO.Compression;
using Helpers;
using TraceTargets;
using Progress;
using Seldevel.Controller;
using Seldevel.Model;
using Seldevel.Persistence;
using Seldevel.Utils;
using Seldevel.ViewModel;

namespace Import
{
    public static class WorkspaceImport
    {

        /// <summary>
        /// Failures in reading the file or starting the squad surface from this await, while
        /// session failures happen later inside the lazy import task.
        /// </summary>
        public static async Task<WorkspaceLoadResult> LoadWorkspaceAsync(Seldevel.Controller.IPingServer controller, string filePath, bool liveCollection, Action<Exception> onSessionsLoadError)
        {
            // Only the ".pws2" extension, in any case, takes the XML path through LegacyWorkspace;
            // any other extension is opened as a zip package.
            if (string.Equals(Path.GetExtension(filePath), ".pws2", StringComparison.OrdinalIgnoreCase))
            {
                return (await LoadLegacyWorkspace(controller, filePath, liveCollection, onSessionsLoadError));
            }

            return (await LoadModernWorkspace(controller, filePath, liveCollection, onSessionsLoadError));
        }

        /// <summary>
        /// Reads the workspace JSON from the zip and starts the squad from its description, then
        /// defers session loading to a lazy task. Each matching entry is loaded as a new session
        /// under a fresh base-32 GUID name, and its collector is switched to local persistence. The
        /// JSON text is rewritten to point at the collector IDs before it is parsed into the final
        /// state.
        /// </summary>
        private static async Task<WorkspaceLoadResult> LoadModernWorkspace(IPingServer controller, string filePath, bool liveCollection, Action<Exception> onSessionsLoadError)
        {
            // Once the squad is made, the stream and archive are not disposed here. The lazy import
            // task still reads entries from them and closes both in its finally block; a failure
            // before that closes them at once.
            var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            ZipArchive archive = null;
            string workspaceJson;
            WorkspaceState workspaceState;
            ISquad squad;
            try
            {
                archive = new ZipArchive(fileStream);
                workspaceJson = ZipArchiveReader.ReadText(archive, HubSettings.HubConstants.gv());
                workspaceState = WorkspaceState.FromJson(workspaceJson);

                squad = await controller.StartNewSquad(workspaceState.SquadDescription);
            }
            catch
            {
                archive?.Dispose();
                fileStream.Dispose();
                throw;
            }

            // The extension test is an ordinal, case-sensitive match, unlike the case-insensitive
            // ".pws2" check, and only entries that pass it count toward the progress total.
            var entries = archive.Entries
                .Where(entry => Path.GetExtension(entry.Name) == HubSettings.HubConstants.gW())
                .ToList();

            var progressTracker = new ProgressTracker();
            progressTracker.SetTotal(entries.Count);
            var cancellation = progressTracker.GetCancellation();
            var collectors = new List<ICollector>();

            // Wrapped in Lazy so the caller can subscribe to progress before anything loads; the
            // task starts on the first read of Value, and later reads return the same task.
            var importTask = new Lazy<Task<ImportResult>>(async () =>
            {
                try
                {
                    for (int entryIndex = 0; entryIndex < entries.Count; entryIndex++)
                    {
                        // Checked before each entry and outside the per-entry handlers, so a
                        // cancel throws out of the task instead of being reported; the finally
                        // block still closes the archive.
                        cancellation.Token.ThrowIfCancellationRequested();

                        try
                        {
                            var entry = entries[entryIndex];
                            var entryName = Path.GetFileNameWithoutExtension(entry.Name);
                            var sessionName = Guid.NewGuid().ToBase32();
                            var sessionData = ZipArchiveReader.ReadBytes(archive, entry);
                            var progressInfo = controller.CreateProgressInfo();

                            try
                            {
                                // Forwards each session's loader progress to the tracker: the
                                // status text is formatted with the 1-based entry position, the
                                // entry count and the inner message, and the percent is passed on
                                // unchanged.
                                progressInfo.ProgressChanged += args =>
                                {
                                    string statusMessage = null;
                                    if (args.StatusMessage != null)
                                    {
                                        statusMessage = string.Format(HubSettings.HubConstants.gw(), entryIndex + 1, entries.Count, args.StatusMessage);
                                    }

                                    progressTracker.ReportProgress(new ProgressChangedEventArgs
                                    {
                                        ProgressPercent = args.ProgressPercent,
                                        StatusMessage = statusMessage,
                                    });
                                };
                                // Cancelling the tracker also cancels the loader of the session in
                                // flight, not just the loop between entries.
                                cancellation.Token.Register(progressInfo.Cancel);

                                var sessionId = await controller.LoadPP2Async(sessionData, progressInfo.LoaderID, -1, liveCollection, sessionName, null, true, 0L, default(CancellationToken));
                                var collector = await controller.GetCollectorByIDAsync(sessionId);

                                // A null collector means the session is neither relinked nor
                                // aggregated, but the entry still counts as done for progress.
                                if (collector != null)
                                {
                                    await collector.SetPersistenceModeAsync(SessionPersistenceMode.PersistLocally);
                                    collectors.Add(collector);
                                }

                                // This relinks a found session: every occurrence of the entry name in
                                // the workspace JSON becomes its new ID. The JSON is parsed again
                                // only after all entries are done.
                                if (collector != null)
                                    workspaceJson = workspaceJson.Replace(entryName, collector.CollectorID);
                                // Overall progress after each entry; with 4 entries, finishing
                                // index 1 gives (1 + 1) / 4 * 100 = 50 percent.
                                progressTracker.ReportProgress(new ProgressChangedEventArgs
                                {
                                    ProgressPercent = (entryIndex + 1f) / entries.Count * 100f,
                                });
                            }
                            catch (Exception exc)
                            {
                                onSessionsLoadError(exc);
                            }
                        }
                        catch (OperationCanceledException)
                        {
                        }
                        catch (Exception exc)
                        {
                            onSessionsLoadError(exc);
                        }
                    }

                    // Aggregation runs only after every entry has been tried, once for each
                    // collector that was found.
                    foreach (var collector in collectors)
                    {
                        await collector.ProcessSampleSetAggregationAsync(null);
                    }

                    // A cancel that arrives during the last entry or during aggregation still
                    // stops the import here, before any state is built.
                    cancellation.Token.ThrowIfCancellationRequested();

                    // The JSON is parsed a second time so the state holds the replaced collector
                    // IDs; the squad identity then overwrites whatever the file held, since the
                    // squad was newly created.
                    workspaceState = WorkspaceState.FromJson(workspaceJson);
                    workspaceState.SquadGuid = squad.Guid.ToString();
                    workspaceState.SquadDescription = squad.Description;

                    var result = new ImportResult();
                    result.SetSquad(squad);
                    result.SetState(workspaceState);

                    return result;
                }
                finally
                {
                    archive.Dispose();
                    fileStream.Dispose();
                }
            });

            var loadResult = new WorkspaceLoadResult();
            loadResult.SetProgress(progressTracker);
            loadResult.SetImport(importTask);
            return loadResult;
        }

        /// <summary>
        /// The XML is read and the squad, named after the file without its extension, is started
        /// before returning; sessions come from a folder beside the file with the same base name,
        /// so "dir/ws.pws2" uses "dir/ws".
        /// </summary>
        private static async Task<WorkspaceLoadResult> LoadLegacyWorkspace(IPingServer controller, string filePath, bool liveCollection, Action<Exception> onSessionsLoadError)
        {
            var pwsContent = PwsPathMapper.ReadXml(filePath);
            var squad = await controller.StartNewSquad(Path.GetFileNameWithoutExtension(filePath));

            var legacyWorkspace = LegacyWorkspace.FromPwsFile(pwsContent);
            var root = Path.GetDirectoryName(filePath);
            var name = Path.GetFileNameWithoutExtension(filePath);

            var workspaceDirectory = Path.Combine(root, name);

            var workspaceContext = new PwsSessionDocument(workspaceDirectory, legacyWorkspace, controller, liveCollection);

            Lazy<Task<ImportResult>> importTask = new Lazy<Task<ImportResult>>(async () =>
            {
                try
                {
                    var loadedCollectors = await workspaceContext.GetLoad().Value;

                    var workspaceState = new WorkspaceState
                    {
                        SquadGuid = squad.Guid.ToString(),
                        SquadDescription = squad.Description,
                    };

                    var result = new ImportResult();
                    result.SetSquad(squad);
                    result.SetState(workspaceState);
                    // Only this path puts the loaded collectors into the result; the zip path
                    // supplies squad and state only.
                    result.SetCollectors(loadedCollectors);

                    return result;

                }
                catch (Exception exc)
                {
                    onSessionsLoadError?.Invoke(exc);
                }

                return null;
            });

            var loadResult = new WorkspaceLoadResult();
            // The session document serves as its own progress source.
            loadResult.SetProgress(workspaceContext);
            loadResult.SetImport(importTask);
            return loadResult;

        }
    }

    /// <summary>
    /// Thrown by LegacyWorkspace.FromPwsFile when the XML has no Workspace/Summaries element; it
    /// carries no message.
    /// </summary>
    public class WorkspaceImportException : Exception
    {
        public WorkspaceImportException()
        {
        }
    }
}
