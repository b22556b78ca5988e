using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using App.Remoting;
using Core;
using Progress;
using Seldevel.Model;

namespace SessionFiles
{
    /// <summary>Writes a collector's session as a session file.</summary>
    public static class ArchiveWriter
    {
        /// <summary>
        /// Writes the hosts, route and at most maxSampleSets sample sets of the range (all when
        /// range is null) under the owner's name.
        /// </summary>
        public static Task WriteAsync(HostCollector collector, Stream output, string owner, string product, string version, string machineId, int maxSampleSets, DateRange range)
        {
            var from = range == null ? DateTime.MinValue : new DateTime(range.GetStartTicks(), DateTimeKind.Utc);
            var to = range == null ? DateTime.MaxValue : new DateTime(range.GetEndTicks(), DateTimeKind.Utc);
            var file = new SessionFile
            {
                Name = collector.CollectorName,
                Owner = owner,
                Target = collector.CollectorName,
                TargetAddress = collector.GetTargetHost()?.IPAddress?.ToString(),
                Route = collector.GetRouteHosts().Select(h => h.HostID).ToArray()
            };
            file.Hosts.AddRange(collector.HostRegistry.GetHosts().Select(h => new SessionFileHost { HostID = h.HostID, IPAddress = h.IPAddress?.ToString(), HostName = h.HostName, AliasName = h.AliasName }));
            file.SampleSets.AddRange(collector.DataRegistry.CachedSamples.GetRange(from, to).Take(maxSampleSets).Select(s => new SessionFileSampleSet
            {
                Ticks = s.SampleTime.Ticks,
                HostIDs = s.ReplyTimes.Keys.ToArray(),
                Latencies = s.ReplyTimes.Values.ToArray()
            }));
            file.Write(output);
            return Task.CompletedTask;
        }
    }

    /// <summary>Reads a session file into a collector that is not running.</summary>
    public static class SampleSetImporter
    {
        /// <summary>
        /// Loads the file's hosts, route and sample sets; a positive limit keeps only that many
        /// sample sets. A damaged file throws CrcValidationFailedException.
        /// </summary>
        public static async Task ImportAsync(HostCollector collector, Stream stream, ProgressInfo progress, string identity, int limit)
        {
            var file = SessionFile.Read(stream);
            var hosts = new Dictionary<int, HostRecord>();
            foreach (var host in file.Hosts.Where(h => h.IPAddress != null))
            {
                var record = collector.HostRegistry.GetOrAdd(IPAddress.Parse(host.IPAddress), host.HostName);
                if (!string.IsNullOrEmpty(host.AliasName))
                    await collector.HostRegistry.SetAliasNameAsync(record, host.AliasName);
                hosts[host.HostID] = record;
            }
            if (file.TargetAddress != null)
                await collector.SetTargetAsync(file.Target, IPAddress.Parse(file.TargetAddress), file.Name);
            collector.SetImportedRoute(file.Route.Where(hosts.ContainsKey).Select(id => hosts[id]));

            var sets = limit > 0 ? file.SampleSets.Take(limit).ToList() : file.SampleSets;
            var samples = new List<SampleSetRecord>();
            foreach (var set in sets)
            {
                progress.CancelTokenSource.Token.ThrowIfCancellationRequested();
                var sample = new SampleSetRecord(new DateTime(set.Ticks, DateTimeKind.Utc));
                for (int i = 0; i < set.HostIDs.Length; i++)
                    if (hosts.TryGetValue(set.HostIDs[i], out var host))
                        sample.ReplyTimes[host.HostID] = set.Latencies[i];
                samples.Add(sample);
                progress.UpdateProgress(100f * samples.Count / sets.Count, null);
            }
            collector.AddSamples(samples);
        }
    }
}
