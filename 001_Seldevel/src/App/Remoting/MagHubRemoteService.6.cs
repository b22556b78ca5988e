using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using App.Events;
using C;
using Core;
using D;
using Newtonsoft.Json.Linq;
using Nito.AsyncEx;
using Remoting;
using Seldevel.Controller;
using Seldevel.Licensing;
using Seldevel.Model;

namespace App.Remoting
{
    public partial class MagHubRemoteService : RemotableService, IPingServer, IPingServerSettings, IDisposable
    {
        /// <summary>
        /// Returns null when neither the saved session nor the stored address yields a collector.
        /// Throws if persistence is not initialized.
        /// </summary>
        private async Task<HostCollector> OpenCollectorAsync(string collectorId, bool persistPings, string traceTag)
        {
            if (!IsPersistenceInitialized())
                throw new Exception(HubSettings.HubConstants.px());

            // Opens for the same collector ID wait on one per-ID lock, so two callers cannot both
            // pass the stopped-collector check and start it twice.
            using (await sessionLocks.GetOrAdd(collectorId, (x) => new AsyncLock()).LockAsync())
            {
                var context = new LoaderContext();

                HostCollector collector;
                if (stoppedCollectors.TryGetValue(collectorId, out collector))
                    return collector;

                // Repository and lookup failures are reported and treated as "no saved session",
                // which sends the call to the address fallback below. Other exceptions propagate
                // to the caller.
                try
                {
                    context.session = await migrationRunner.LoadSessionAsync(collectorId, false);
                }
                catch (RepositoryException ex)
                {
                    OnFatalError(ex);
                    context.session = null;
                }
                catch (LookupException ex)
                {
                    OnFatalError(ex);
                    context.session = null;
                }

                if (context.session != null)
                {
                    if (!string.IsNullOrEmpty(traceTag))
                        context.session.SetTraceTag(traceTag);

                    if (context.session.Mode == CollectorMode.Sentinel)
                    {
                        if (context.session.ConfigID != hubService?.SentinelClient?.SentinelUniqueID)
                            OnNonFatalError(new Exception(string.Concat(new string[] { HubSettings.HubConstants.Nn(), collectorId, HubSettings.HubConstants.pY(), context.session.ConfigID, HubSettings.HubConstants.py(), hubService?.SentinelClient?.SentinelUniqueID, HubSettings.HubConstants.Bg() })));
                    }

                    collector = await StartCollectorAsync(context.session.Mode, context.session.SessionID, context.session.CloudSessionID, context.session.MagnetoUniqueID, context.session.ConfigID, context.session.SentinelID, context.RunAsync);
                    collector.A(context.session.I());

                    if (persistPings)
                        await RemoveCollectorAsync(collector);

                    // Stored samples are loaded only when the session has an I() value. Worker
                    // startup happens only when no samples come back.
                    List<MetricSample> samples = context.session.I() == null ? null : await context.session.I().A(collector.h().A(), collector.f().AggregationBucketSize);
                    if (samples != null)
                        collector.A(samples);
                    else if (autoStartWorkers)
                        await StartAggregationProcess(collector, null, null);

                    // Sentinel collectors never update the session state.
                    if (context.session.Mode != CollectorMode.Sentinel && sessionState != null)
                        await sessionState.a(collector, collector.M(), 0);

                    // The flag is false only when the license is Professional and the session's
                    // e() is true.
                    await collector.AdjustRouteAsync(GetLicenseStatusProvider().Invoke() != LicenseStatusMode.Professional || !context.session.IsFinalHopOnly(), null);

                    return collector;
                }

                // With Magneto or Sentinel enabled there is no address fallback. The ID is handed
                // to the runner and null is returned.
                if (await IsMagnetoEnabledAsync() || await IsSentinelEnabledAsync())
                {
                    await migrationRunner.DeleteSessionAsync(collectorId);
                    return null;
                }

                var mac = await migrationRunner.GetSessionHostAsync(collectorId);

                if (string.IsNullOrEmpty(mac))
                {
                    await migrationRunner.DeleteSessionAsync(collectorId);
                    return null;
                }

                var ip = string.Empty;

                var remoteHost = TargetDescriptor.A(mac, false);
                IPAddress fromAddress;
                // A stored value that parses as an IP address becomes the source address.
                // Otherwise a fixed address from the hub constants is used.
                if (IPAddress.TryParse(mac, out fromAddress))
                {
                    ip = await CreateNewTraceAsync(remoteHost.B(), fromAddress, remoteHost.b(), string.Empty, TimeSpan.FromMilliseconds(2500), collectorId, false);
                }
                else
                {
                    ip = await CreateNewTraceAsync(remoteHost.B(), IPAddress.Parse(HubSettings.HubConstants.pZ()), remoteHost.b(), string.Empty, TimeSpan.FromMilliseconds(2500), collectorId, false);
                }

                // An empty result means no trace was created, so the caller gets null rather than
                // a lookup.
                if (string.IsNullOrEmpty(ip))
                {
                    return null;
                }

                return collectors[ip];
            }
        }

        /// <summary>Handles a status change of a collector.</summary>
        /// <param name="e">The <see cref="ICollectorStatusEventArgs"/> instance containing the event data.</param>
        /// <param name="client">The collector whose status changed.</param>
        private async Task OnCollectorStatusChangedAsync(ICollectorStatusEventArgs e, HostCollector client)
        {
            HostCollector removed;
            // A closed collector leaves the map for its mode and then the stopped set. Any other
            // status goes to RemoveCollectorAsync instead.
            if (e.NewStatus == CollectorStatus.Closed)
            {
                if (client.aeg == CollectorMode.Sentinel)
                {
                    activeCollectors.TryRemove(e.CollectorID, out removed);
                    await migrationRunner.GetSquadPersistence().RemoveSquadSessionAsync(client.B(), squadCache.DbID);
                }
                else
                {
                    // The runner is told only when this call actually removed the entry and a
                    // squad is present.
                    if (collectors.TryRemove(e.CollectorID, out removed) && currentSquad != null)
                    {
                        await migrationRunner.GetSquadPersistence().RemoveSquadSessionAsync(client.B(), currentSquad.DbID);
                    }
                }
                stoppedCollectors.TryRemove(client.B(), out removed);
            }
            else
            {
                await RemoveCollectorAsync(client);
            }

            // Sentinel collectors never raise the reconnect handler.
            if (client.aeg == CollectorMode.Sentinel || reconnected == null)
                return;

            await reconnected(e);
        }

        async Task<byte[]> ExportAsync(LicenseStatusMode license, DateTime start, DateTime end, string collectorId, int width)
        {
            var name = Host.C();
            // Without a valid license the archive is written with an empty name.
            if (!LicenseChecker.A(license))
                name = string.Empty;

            DateRange range = null;
            // A default start means no range, and the end is then ignored.
            if (start != default(DateTime))
            {
                range = new DateRange();
                range.SetStartTicks(start.Ticks);
                range.SetEndTicks(end.Ticks);
            }

            var scdr = FindCollector(collectorId);
            try
            {
                // Both -1 and values above the maximum become MaxBufferSize. Other values pass
                // unchanged.
                if (width == -1 || width > MaxBufferSize)
                    width = MaxBufferSize;

                using (var ms = new MemoryStream())
                {
                    await ArchiveWriter.A(scdr, ms, name, Host.B(), Host.a().A(), Host.a().c(), width, range);

                    return ms.ToArray();
                }
            }
            finally
            {
                var exportResults = scdr.aeI;
                lock (exportResults)
                    scdr.aeI.Clear();

                await sessionManager.A(scdr);
            }
        }

        async Task UploadAsync(string collectorId, Stream output, bool includeHeader, string label, DateRange range, CancellationToken cancellationToken)
        {
            await FindCollector(collectorId).A(output, includeHeader, label, range, cancellationToken);
        }

        private sealed class ProgressRemover
        {
            public MagHubRemoteService Host;
            public ProgressInfo Progress;

            public ProgressRemover()
            {
            }

            internal void RemoveProgress()
            {
                lock (Host.progressByCollector)
                {
                    Host.progressByCollector.Remove(Progress.LoaderID);
                }
            }

            internal void RemoveProgressEntry()
            {
                lock (Host.progressByCollector)
                {
                    Host.progressByCollector.Remove(Progress.LoaderID);
                }
            }
        }

        private sealed class ProgressDisposer
        {
            public ProgressInfo Progress;

            public ProgressDisposer()
            {
            }

            /// <summary>
            /// The progress object stays undisposed for ten seconds after this starts. The delay
            /// cannot be cancelled.
            /// </summary>
            internal async Task DisposeAfterDelayAsync()
            {
                await Task.Delay(TimeSpan.FromSeconds(10));
                ((RemotableBase)Progress).Dispose();
            }
        }
    }
}
