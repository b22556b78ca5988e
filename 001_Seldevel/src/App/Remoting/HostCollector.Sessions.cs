using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core;
using Seldevel.Controller;

namespace App.Remoting
{
    public partial class HostCollector : global::Remoting.RemotableService, ICollector
    {
        /// <summary>The route of a loaded session, which is not traced again while it is not running.</summary>
        internal void SetImportedRoute(IEnumerable<HostRecord> hosts)
        {
            lock (_RunSync)
                _Route = hosts.Select(h => (h, (ushort)0)).ToList();
        }

        private CollectorHistory history;

        /// <summary>What the collector took in before its session was stored.</summary>
        public CollectorHistory GetHistory() => history ?? (history = new CollectorHistory(this));

        /// <summary>The time of the first sample set of imported data; statistics start there.</summary>
        public void SetFirstSampleTime(DateTime time) => DataStartDate = time;

        /// <summary>The time of the last sample set of imported data.</summary>
        public void SetLastSampleTime(DateTime time) => DataEndDate = time;

        public DateTime DataEndDate { get; private set; }

        /// <summary>A temporary collector shows data that is not kept: its stored record was discarded.</summary>
        public bool IsTemporary { get; private set; }

        public void SetTemporary(bool temporary) => IsTemporary = temporary;

        /// <summary>The text the target was typed as.</summary>
        public string GetTargetText() => _TargetName;

        /// <summary>Clears the alert marks of the hosts.</summary>
        public Task ClearMarkersAsync()
        {
            _HostsWithAlert.Clear();
            return Task.CompletedTask;
        }

        public Task SetPersistenceModeAsync(Seldevel.Persistence.SessionPersistenceMode mode)
        {
            return Session == null ? Task.CompletedTask : Session.SetPersistenceModeAsync(mode);
        }

        /// <summary>The stored session's mode; null when the collector has no stored session.</summary>
        public Task<Seldevel.Persistence.SessionPersistenceMode?> GetPersistenceModeAsync()
        {
            return Task.FromResult(Session?.PersistenceMode);
        }

        /// <summary>
        /// Writes the samples of the range (all when null) as comma-separated text: a header of
        /// the route's hosts when asked, then one line per sample set, its time in the timeFormat
        /// ("u" when empty) and each host's reply time in ms, blank when the host was not pinged.
        /// </summary>
        public async Task WriteCsvAsync(Stream output, bool includeHeader, string timeFormat, DateRange range, CancellationToken cancellationToken)
        {
            var from = range == null ? DateTime.MinValue : new DateTime(range.GetStartTicks(), DateTimeKind.Utc);
            var to = range == null ? DateTime.MaxValue : new DateTime(range.GetEndTicks(), DateTimeKind.Utc);
            var hosts = GetRouteHosts();
            using (var writer = new StreamWriter(output, new System.Text.UTF8Encoding(false), 4096, true))
            {
                if (includeHeader)
                    await writer.WriteLineAsync("Time," + string.Join(",", hosts.Select(h => h.PreferredName)));
                foreach (var sample in DataRegistry.CachedSamples.GetRange(from, to))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    var cells = hosts.Select(h => sample.ReplyTimes.TryGetValue(h.HostID, out var ms) ? ms.ToString(CultureInfo.InvariantCulture) : string.Empty);
                    await writer.WriteLineAsync(sample.SampleTime.ToString(string.IsNullOrEmpty(timeFormat) ? "u" : timeFormat, CultureInfo.InvariantCulture) + "," + string.Join(",", cells));
                }
            }
        }
    }

    /// <summary>
    /// What a collector took in before its session is stored: the bare name it was imported under
    /// and the configuration it traced with, which the stored session takes. Discarding it drops
    /// the stored record, so the data is shown but not kept.
    /// </summary>
    public class CollectorHistory
    {
        private readonly HostCollector collector;

        internal CollectorHistory(HostCollector collector)
        {
            this.collector = collector;
        }

        public string Name { get; private set; }

        public void SetName(string name) => Name = name;

        public string GetSettings() => collector.ConfigurationID;

        public void Discard() => collector.Session?.Discard();

        /// <summary>Checks that the stored session holds the store's sample sets; throws when it does not.</summary>
        public Task CheckPersistedAsync(Seldevel.Model.DataRegistry store, Seldevel.Model.HostRegistry hosts, Progress.ProgressInfo progress)
        {
            if (store.CachedSamples.Count > (collector.Session?.LoadSamples()?.Count ?? 0))
                throw new Seldevel.Persistence.LookupException(collector.CollectorID);
            return Task.CompletedTask;
        }
    }
}
