using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Remoting;
using Seldevel.Controller;
using Progress;
using Seldevel.Model;
using Seldevel.Persistence;
using Seldevel.Utils;
using AsyncTaskRunner = Helpers.AsyncTaskRunner;
using HubConstants = HubSettings.HubConstants;
using LicenseChecker = C.LicenseChecker;
using SampleSetImporter = SessionFiles.SampleSetImporter;
using TargetDescriptor = TraceTargets.TargetDescriptor;
namespace App.Remoting
{
    public partial class MagHubRemoteService : RemotableService, IPingServer, IPingServerSettings, IDisposable
    {
        public async Task<string> ImportFileAsync(string preferredId, byte[] fileBytes, CancellationToken cancelToken)
        {
            if (ImportHandler == null)
                throw new Exception(HubConstants.MissingImportHandlerMessage());
            // File imports are never transient, have no progress key and are never persisted.
            return await ExecuteSessionAsync(preferredId, false, null, null, false, 0, cancelToken, async (collector, progress) =>
            {
                var tempPath = Path.GetTempFileName();
                try
                {
                    progress.UpdateProgress(0.0f, HubConstants.ImportFileMessage());
                    File.WriteAllBytes(tempPath, fileBytes);
                    return await ImportHandler(tempPath, collector, progress, cancelToken);
                }
                finally
                {
                    // GetTempFileName already created the file, so it is deleted even when writing
                    // or the handler fails.
                    File.Delete(tempPath);
                }
            });
        }
        public async Task<string> ImportSampleSetAsync(
            byte[] data,
            int options,
            string preferredId,
            bool isTransient,
            string progressKey,
            string hostName,
            bool persistSession,
            long timeoutTicks,
            CancellationToken cancelToken) =>
            await ExecuteSessionAsync(preferredId, isTransient, progressKey, hostName, persistSession, timeoutTicks, cancelToken, async (collector, progress) =>
            {
                using (var stream = new MemoryStream(data, 0, data.Length))
                {
                    progress.UpdateProgress(0.0f, HubConstants.ImportStreamMessage());
                    await SampleSetImporter.ImportAsync(
                        collector,
                        stream,
                        progress,
                        LicenseChecker.IsLicensed(GetLicenseStatusProvider().Invoke()) ? Host?.GetIdentity() : string.Empty,
                        options);
                }
                return hostName;
            });
        private async Task<string> ExecuteSessionAsync(
            string preferredId,
            bool isTransient,
            string progressKey,
            string hostName,
            bool persistSession,
            long timeoutTicks,
            CancellationToken cancelToken,
            Func<HostCollector, ProgressInfo, Task<string>> handler)
        {
            // Free mode is rejected before any collector is started.
            if (GetLicenseProvider().Invoke().IsFreeMode())
                throw new CrcValidationFailedException(false);
            ProgressInfo progress = null;
            // Reusing the progress registered under progressKey lets a caller already watching
            // that key see this import.
            if (null != progressKey)
                progressByCollector.TryGetValue(progressKey, out progress);
            if (null == progress)
                progress = new ProgressInfo(Transport);
            // The caller's token cancels through the progress, which the import reads.
            using var cancelRegistration = cancelToken.Register(progress.Cancel);
            var cleanup = new ProgressDisposer { Progress = progress };
            var id = preferredId ?? Guid.NewGuid().ToBase32();
            try
            {
                var collector = await StartCollectorAsync(default(CollectorMode), id, 0L, null, null, 0L, null);
                using (await collector.DataRegistry.AcquireDisposableLockAsync(HubConstants.CollectorLockName(), Array.Empty<object>()))
                {
                    hostName = await handler(collector, progress);
                    // A host name returned by the handler wins. Otherwise the collector's host
                    // name is used unless it is the local host name, and then the IP address is
                    // used.
                    if (string.IsNullOrEmpty(hostName))
                    {
                        if (!string.IsNullOrWhiteSpace(collector.GetTargetHost().HostName) && collector.GetTargetHost().HostName != HubConstants.LocalHostName())
                            hostName = collector.GetTargetHost().HostName;
                        else
                            hostName = collector.GetTargetHost().IPAddress.ToString();
                    }

                    collector.GetHistory().SetName(hostName);
                    collector.SetDisplayName(hostName);
                    // The alias is appended only after the history and display name take the bare
                    // host name, so only the session name carries it, for example the host name,
                    // then the separator, then the alias.
                    if (!string.IsNullOrEmpty(collector.GetTargetHost().AliasName))
                        hostName = $"{hostName}{HubConstants.AliasSeparator()}{collector.GetTargetHost().AliasName}";
                    var targetText = collector.GetTargetText();
                    if (!string.IsNullOrEmpty(targetText))
                    {
                        // The alias parsed from the target text is set on the host after the
                        // session name was built, so it does not change this session's name.
                        var alias = TargetDescriptor.Parse(targetText, false).GetAlias();
                        if (!string.IsNullOrEmpty(alias))
                            collector.GetTargetHost().AliasName = alias;
                    }

                    // First() and Last() give nothing when the store holds no sample sets, so the
                    // handler must import at least one set. The keys give the time span of the
                    // session.
                    collector.SetFirstSampleTime(collector.DataRegistry.CachedSamples.First().SampleTime);
                    collector.SetLastSampleTime(collector.DataRegistry.CachedSamples.Last().SampleTime);
                    // The session is stored under the collector's ID, which is preferredId when one
                    // was given: the store keeps no session without an ID.
                    var session = await migrationRunner.CreateSessionAsync(
                        id,
                        hostName,
                        HubConstants.DefaultSessionText(),
                        HubConstants.DefaultSessionText(),
                        0L,
                        0L,
                        default(CollectorMode),
                        false,
                        !isTransient,
                        timeoutTicks);
                    session.ApplySettings(collector.GetHistory().GetSettings());
                    collector.SetSessionKey(session.GetKey());
                    await collector.AttachSessionAsync(session);
                    // Without persistence the collector stays registered as a temporary collector
                    // and its history is discarded.
                    if (!persistSession || !IsPersistenceInitialized())
                    {
                        collector.GetHistory().Discard();
                        collector.SetTemporary(true);
                    }
                    else
                    {
                        await session.SaveAsync(collector.DataRegistry, collector.HostRegistry, true);
                        await session.SetPersistenceModeAsync(SessionPersistenceMode.AdHoc);
                        var dnsMode = (DynamicDnsMode) GetSettingStorage().GetServerSettings().DynamicDnsSettings.UpdateMode;
                        await session.SetDynamicDnsModeAsync(dnsMode);
                        progress.UpdateProgress(0.0f, HubConstants.PersistCheckMessage());
                        await collector.GetHistory().CheckPersistedAsync(collector.DataRegistry, collector.HostRegistry, progress);
                        // Cancellation, cancelToken's included, is read from the progress token
                        // source. A session that was already saved is deleted before the throw so
                        // no partial session remains.
                        if (progress.CancelTokenSource.IsCancellationRequested)
                        {
                            if (IsPersistenceInitialized())
                                await DeleteSessionAsync(collector.CollectorID);
                            throw new OperationCanceledException();
                        }

                        await collector.ProcessSampleSetAggregationAsync(progress);
                        if (progress.CancelTokenSource.IsCancellationRequested)
                        {
                            if (IsPersistenceInitialized())
                                await DeleteSessionAsync(collector.CollectorID);
                            throw new OperationCanceledException();
                        }

                        using (await collector.DataRegistry.AcquireDisposableLockAsync(HubConstants.PersistLockName(), Array.Empty<object>()))
                        {
                            await sessionManager.AddAsync(collector);
                        }
                        // A persisted collector is handed to the session manager under the persist
                        // lock and then its squad session record is saved.
                        await SaveSquadSessionAsync(collector);
                    }

                    collector.SetStatus(CollectorStatus.Paused);
                    if (null != sessionState)
                        await sessionState.UpdateAsync(collector, collector.GetTargetHost(), 0);
                    progress.UpdateProgress(1.0f, null);
                    return collector.CollectorID;
                }
            }
            finally
            {
                // This runs on success and on failure. Disposal of the progress is delayed and not
                // awaited, and its faults go to fatalErrorHandler.
                if (null != fatalErrorHandler)
                    AsyncTaskRunner.Observe(Task.Run(() => cleanup.DisposeAfterDelayAsync()), fatalErrorHandler.Invoke);
            }
        }
    }
}
