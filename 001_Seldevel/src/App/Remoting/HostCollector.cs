/*
 * Gives a collector two jobs: switching to a server configuration, and building per-host route
 * statistics over a UTC time range. ApplySettingsAsync copies the configuration's engine settings
 * into _EngineSettings and applies its trace interval; in Magneto mode it also queues the settings
 * for the hub, and when the ID changed it adjusts the route and raises ConfigurationChanged.
 * GetRouteHostStatsAsync reads _EngineSettings.AggregationBucketSize, so the active configuration
 * decides how its time window is split. That window has three parts: a middle of cached aggregate
 * buckets, plus raw samples loaded before and after it. Each host's samples are then folded into
 * one RouteHostStat through the HostStatDefList definitions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Seldevel.Common;
using Seldevel.Controller;
using Seldevel.Model;
using Seldevel.Settings;
using Seldevel.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Remoting;
using MagHubShared.Messaging.Messages;
using MagHubShared.Messaging.Messages.MagnetoMessages;
using Nito.AsyncEx;
using Helpers;
using App.Events;
using Core;

namespace App.Remoting
{
    public partial class HostCollector : global::Remoting.RemotableService, ICollector
        {
        #region Public methods

        /// <summary>
        /// Applies the configuration with the given ID, informs the hub and notifies listeners when
        /// the configuration changed.
        /// </summary>
        /// <param name="configurationId">ID of the configuration to apply.</param>
        public async Task ApplySettingsAsync (string configurationId)
            {
            // Compared before the assignment below, so the change test sees the previous ID.
            bool configurationChanged = ConfigurationID != configurationId;
            ConfigurationID = configurationId;

            var serverConfig = GetServerConfiguration ();
            // The engine settings are copied in place, and the configuration ID is set from the
            // server configuration after the copy.
            _EngineSettings.CopyFrom (serverConfig.Engine);
            _EngineSettings.ConfigurationID = serverConfig.ID;

            // An empty ping type falls back to the first entry of PingType.All.
            if (string.IsNullOrEmpty (_EngineSettings.PingTypeID))
                _EngineSettings.PingTypeID = PingType.All[0].ID;

            // The configuration's interval applies as a changed interval does; a hub session keeps
            // the interval the hub gave it.
            if (_Mode != CollectorMode.Sentinel)
                await SetTraceIntervalAsync (_EngineSettings.TraceInterval);

            // Hub messages are only queued once the collector has left Uninitialized and runs in
            // Magneto mode.
            if (Status != CollectorStatus.Uninitialized && _Mode == CollectorMode.Magneto)
                {
                // Uses the ping type from the server configuration itself, not the possibly
                // defaulted value in _EngineSettings.
                var genericPacketType = PacketTypes.GetGenericPacketType (PingType.All, serverConfig.Engine.PingTypeID);

                _MagnetoMessages.Post (new SetSettingsMessage
                    {
                    SentinelID = SentinelID,
                    SessionID = SessionID,
                    ConfigID = ConfigurationID,
                    ConfigJson = serverConfig.Serialize (),
                    GenericPacketType = genericPacketType
                    });
                }

            // Route adjustment and the event run only on an actual ID change, so reapplying the
            // same configuration just refreshes settings and the hub.
            if (configurationChanged)
                {
                // Passes the inverse of FinalHopOnly, so a final-hop-only configuration gets
                // false.
                await AdjustRouteAsync (!_EngineSettings.FinalHopOnly, null);

                if (ConfigurationChanged != null)
                    {
                    await ConfigurationChanged (new ConfigurationChangedArgs
                        {
                        CollectorID = CollectorID,
                        ConfigurationID = ConfigurationID,
                        ConfigurationName = await GetConfigurationNameAsync ()
                        });
                    }
                }
            }
        #endregion Public methods

        #region Private methods

        /// <summary>
        /// Builds the statistics of the given route hosts between the specified times.
        /// </summary>
        /// <param name="Start">UTC time to start showing results from. (Results not guaranteed to
        /// start at this exact time.)</param>
        /// <param name="End">UTC time to stop showing results at. (Results not guaranteed to end at
        /// this exact time.)</param>
        /// <param name="CancelToken">Cancellation token for a long-running operation.</param>
        /// <param name="HostIds">IDs of the hosts to get statistics for.</param>
        /// <returns>One statistic per requested host.</returns>
        private async Task<IRouteHostStats> GetRouteHostStatsAsync (DateTime Start, DateTime End, CancellationToken CancelToken, int[] HostIds)
            {
            // An invalid time range returns this object before the host loop fills Stats.
            var statsResult = new RouteHostStats();
            // Clamps an early Start, or one set to DateTime.MaxValue, to the first date with data.
            if (Start < DataStartDate || Start == DateTime.MaxValue)
                Start = DataStartDate;

            if (Start <= DateTime.MinValue ||
                Start >= DateTime.MaxValue ||
                End <= DateTime.MinValue ||
                End >= DateTime.MaxValue)
                {
                // The error goes only to CollectorException subscribers; without any, the invalid
                // range is dropped silently.
                CollectorException?.Invoke (
                    new Exception (HubSettings.HubConstants.Nn () + CollectorName + ".GetCachedRouteHostStatsAsync() with " +
                        "invalid time range: " + Start + " .. " + End));

                return statsResult;
                }

            // dataEnd, the end of stored data, caps every later load and window below.
            var registryRange = await GetDataTemporalsAsync();
            var dataEnd = registryRange.End;
            var bucketSize = _EngineSettings.AggregationBucketSize;

            // Get any aggregate data - get any data to be displayed in the graph.
            bool hasExistingData = false;
            DateTime windowStart = DateTime.MinValue, windowEnd = DateTime.MaxValue;
            // Aggregate buckets are used only when an Aggregator exists and its cache keeps
            // aggregations; a null Aggregator counts as false.
            if (Aggregator?.Cache.CachesAggregations ?? false)
                {
                // Rounds the window inward to whole buckets. With 5-minute buckets, Start 10:02
                // and End 10:58 give windowStart 10:05 and windowEnd one tick before 10:55. The
                // pieces outside that window are left to raw samples.
                if (Start >= DataStartDate)
                    windowStart = Start.CeilToWholePeriod (bucketSize);
                else
                    windowStart = Start.FloorToWholePeriod (bucketSize);

                var aggEndFloored = End.FloorToWholePeriod (bucketSize);
                windowEnd = aggEndFloored.AddTicks (-1);

                // The window is skipped when rounding leaves it empty or when it starts after the
                // data ends.
                if (windowStart <= windowEnd && windowStart <= dataEnd)
                    {
                    var bucketSamples = Aggregator.Cache.GetRange (windowStart, windowEnd).OrderBy (s => s.Start).ThenBy (s => s.End).ToList();

                    foreach (var bucket in bucketSamples)
                        {
                        // Buckets already final with a known validity are used as they are; any
                        // others are aggregated first.
                        if (bucket.IsFinal && bucket.IsValid.HasValue)
                            continue;

                        await Aggregator.EnsureAggregatedAsync (bucket);
                        }

                    // Aggregates count only when the last bucket ends after Start.
                    hasExistingData =
                        bucketSamples.Any() && bucketSamples.Last ().End > Start;

                    if (hasExistingData)
                        {
                        // Narrows the window to the buckets that exist, so the raw-sample pieces
                        // can cover the rest.
                        if (windowStart < bucketSamples.First ().Start)
                            windowStart = bucketSamples.First ().Start;

                        var last = bucketSamples.Last ();

                        // A bucket whose End is not after its Start gets End plus Duration as its
                        // end; the window then stops one tick before that.
                        var lastSampleEnd = last.End > last.Start ? last.End : (last.End + last.Duration);

                        if (windowEnd > lastSampleEnd.AddTicks (-1))
                            windowEnd = lastSampleEnd.AddTicks (-1);
                        }

                    bucketSamples = null;
                    }
                }

            // Get any source data - the most recent data we have access to.
            var lookbackStart = dataEnd.AddHours (-ShortAggregationHoursBuffer);

            // Loading happens only when End is later than 15 minutes before now and after
            // lookbackStart.
            if (End.AddMinutes (15) > DataRegistry.UtcNow && End > lookbackStart)
                {
                var loadEnd = End > dataEnd ? dataEnd : End;

                // Without aggregates, the whole span from the later of Start and lookbackStart up
                // to loadEnd is loaded.
                if (!hasExistingData)
                    {
                    await EnsureSampleRangeLoadedAsync (
                        Start < lookbackStart ? lookbackStart : Start, loadEnd, 0, -1, CancelToken);
                    }
                else
                    {
                    // With aggregates, only the gaps before windowStart and after windowEnd are
                    // loaded, and only where they fall inside the lookback span.
                    if (windowStart >= lookbackStart && windowStart < loadEnd)
                        {
                        await EnsureSampleRangeLoadedAsync (
                            Start < lookbackStart ? lookbackStart : Start, windowStart, 0, -1, CancelToken);
                        }

                    if (windowEnd >= lookbackStart && windowEnd < loadEnd)
                        {
                        await EnsureSampleRangeLoadedAsync (windowEnd, loadEnd, 0, -1, CancelToken);
                        }
                    }
                }

            // "Now" splits older samples, read from the data source, from newer ones taken from
            // CachedSamples.
            var recentStart = DataRegistry.UtcNow;
            // Results line up with HostIds by index, one slot per requested ID.
            statsResult.Stats = new IRouteHostStat[HostIds.Length];

            var statDefs = new HostStatDefList (_StatSettings.HostStats);
            string configurationName = null;
            // The configuration name is looked up once, and only when a ConfigurationName
            // statistic is defined.
            if (statDefs.ConfigurationName != null)
                configurationName = GetServerConfiguration ().Name;

            // ttl is shared by all hosts in the loop and is not reset between them.
            ushort ttl = 0;

            // Go through each host and get the data of that host.
            for (int hostIndex = 0; hostIndex < HostIds.Length; hostIndex++)
                {
                var currentHost = HostRegistry.GetHostByHostID (HostIds[hostIndex]);

                // An unknown host ID still fills its slot, with a null address and no statistics.
                if (currentHost == null)
                    {
                    var missingHostStat = new RouteHostStat ();
                    missingHostStat.HostID = HostIds[hostIndex];
                    missingHostStat.Address = null;
                    statsResult.Stats[hostIndex] = missingHostStat;
                    continue;
                    }

                List<SessionItem> hostSamples;
                // Aggregated items are read for this host's key across the bucket window;
                // otherwise the list starts empty.
                if (hasExistingData && windowStart < windowEnd && windowStart < dataEnd)
                    {
                    var session = await GetSessionAsync ();
                    hostSamples = await session.GetItemsAsync (currentHost.HostKey, windowStart, windowEnd, CancelToken);
                    }
                else
                    {
                    hostSamples = new List<SessionItem>();
                    }

                PingSampleRecord aggregateSample = null;
                var shortSamples = new List<SampleSetRecord>();

                if (hasExistingData)
                    {
                    IEnumerable<SampleSetRecord> windowSamples;
                    // A Start at or after "now" takes the leading piece from the in-memory cache
                    // under a lock; an earlier one loads it through a temporary host aimed at this
                    // host.
                    if (Start >= recentStart)
                        {
                        using (await DataRegistry.AcquireDisposableLockAsync ("GetCachedRouteHostStats:GetResult CachedSamples",
                            currentHost.HostID, Start, windowStart))
                            {
                            windowSamples = DataRegistry.CachedSamples.GetRange (Start, windowStart);
                            }
                        }
                    else
                        {
                        var shortHost = new Hosts (null);
                        shortHost.SetTargetHostForShortDataLoad (currentHost);
                        shortHost.IsTemporaryForShortDataLoad = true;

                        windowSamples = await DesignatedPingType.GetSamplesAsync (DataRegistry, shortHost, Start, windowStart, CancelToken);
                        }

                    // The leading piece becomes one aggregate record dated at Start.
                    if (windowSamples.Any())
                        aggregateSample = Aggregator.Aggregate (windowSamples, currentHost, Start);
                    }
                else
                    {
                    // Without aggregates there is no window, so the trailing piece starts at
                    // Start.
                    windowEnd = Start;
                    }

                // Fills the span after the window up to the earliest of now, End and dataEnd.
                if (recentStart > windowEnd && DataStartDate < recentStart)
                    {
                    var shortHost = new Hosts (null);
                    shortHost.SetTargetHostForShortDataLoad (currentHost);
                    shortHost.IsTemporaryForShortDataLoad = true;

                    var recentEnd = recentStart < End ? recentStart : End;

                    if (recentEnd > dataEnd)
                        recentEnd = dataEnd;

                    if (windowEnd < recentEnd)
                        {
                        // Logs to the console when that span is longer than ten minutes.
                        if (recentEnd - windowEnd > TimeSpan.FromMinutes (10))
                            Console.WriteLine (string.Format ("GetCachedRouteHostStats ({0}): aggToEnd - utcFrom " +
                                "\nutcFrom = {2}, aggToEnd = {3}", CollectorName, windowEnd, recentEnd, hasExistingData));

                        shortSamples.AddRange (await DesignatedPingType.GetSamplesAsync (DataRegistry, shortHost, windowEnd, recentEnd, CancelToken));
                        }
                    }

                // When End lies after now, cached samples from windowEnd to End are added under a
                // lock.
                if (recentStart < End && windowEnd <= dataEnd)
                    {
                    using (await DataRegistry.AcquireDisposableLockAsync (HubSettings.HubConstants.NQ (),
                        currentHost.HostID, windowEnd, End))
                        {
                        shortSamples.AddRange (DataRegistry.CachedSamples.GetRange (windowEnd, End));
                        }
                    }

                // Host ID 0 just increments the shared counter. Other hosts read ttl from the hops
                // of the newest trailing sample, and keep the previous value when there are none.
                if (currentHost.HostID == 0)
                    ttl++;
                else
                    shortSamples.LastOrDefault ()?.Hops.TryGetTtl (currentHost.HostID, out ttl);

                // The trailing samples become one aggregate record dated at windowEnd and go at
                // the end.
                if (shortSamples.Any())
                    hostSamples.Add (Aggregator.Aggregate (shortSamples, currentHost, windowEnd));

                // The leading aggregate goes first, so the list runs in order: leading piece,
                // window items, trailing piece.
                if (aggregateSample != null)
                    hostSamples.Insert (0, aggregateSample);

                var currentStat = new RouteHostStat (currentHost.HostID, StatOrigin.Collector, statDefs);
                currentStat.From = Start;
                currentStat.To = End;

                // -1 marks a minimum or maximum not yet seen.
                double weightedAverageSum = 0.0, replyCount = 0.0, weightedAverage2Sum = 0.0;
                float minimum = -1, maximum = -1;
                int totalCount = 0;
                int totalNotDone = 0;

                foreach (var individualSample in hostSamples)
                    {
                    // Every item must be a PingSampleRecord, or the cast throws
                    // InvalidCastException.
                    var individualRecord = (PingSampleRecord)individualSample;
                    totalCount += (int)individualRecord.TotalCount;
                    totalNotDone += (int)individualRecord.TotalNotDone;

                    // The averages are weighted by reply count. Records with average 10 ms and
                    // count 2, plus 20 ms and count 1, give (20 + 20) / 3 ≈ 13.33 ms.
                    weightedAverageSum += individualRecord.ReplyTimeAverage * individualRecord.Count;
                    replyCount += individualRecord.Count;
                    weightedAverage2Sum += individualRecord.ReplyTimeAverage2 * individualRecord.Count;

                    // Records reporting -1 add nothing to the minimum or maximum.
                    if (individualRecord.ReplyTimeMinimum > -1)
                        {
                        if (minimum == -1 || minimum > individualRecord.ReplyTimeMinimum)
                            minimum = individualRecord.ReplyTimeMinimum;
                        }
                    if (individualRecord.ReplyTimeMaximum > -1)
                        {
                        if (maximum == -1 || maximum < individualRecord.ReplyTimeMaximum)
                            maximum = individualRecord.ReplyTimeMaximum;
                        }
                    }

                bool anySampleRecordHasPingReply = false;
                float latestReplyTimeMillisecondsAverage = 0f;
                bool latestReplyFound = false;

                // The latest reply comes from the newest trailing sample that has a reply time of
                // zero or more. FloatComparer.IsZero also accepts a value that is zero within
                // float tolerance.
                if (shortSamples.Any())
                    {
                    for (var sampleIndex = shortSamples.Count - 1; sampleIndex >= 0; sampleIndex--)
                        {
                        if (shortSamples[sampleIndex].TryGetReplyTime (currentHost, out latestReplyTimeMillisecondsAverage))
                            {
                            if (latestReplyTimeMillisecondsAverage >= 0 || FloatComparer.IsZero (latestReplyTimeMillisecondsAverage))
                                {
                                latestReplyFound = true;
                                break;
                                }
                            }
                        }
                    }
                else
                    {
                    // With no trailing samples, the newest record with a non-negative average is
                    // used. This is the only path that can set LatestReplyAvailable to true.
                    foreach (var sample in ListExtensions.Backwards (hostSamples))
                        {
                        if (sample.ReplyTimeAverage >= 0)
                            {
                            if (!anySampleRecordHasPingReply && sample.Count > 0)
                                anySampleRecordHasPingReply = true;

                            latestReplyTimeMillisecondsAverage = sample.ReplyTimeAverage;
                            latestReplyFound = true;
                            break;
                            }
                        }
                    }

                // With no reply found, the latest value is set to FloatComparer.NullPing.
                if (!latestReplyFound)
                    {
                    latestReplyTimeMillisecondsAverage = FloatComparer.NullPing;
                    }

                statDefs.HasAlert.SetValue (currentStat, false, HostHasAlert (currentHost.HostID));
                statDefs.LatestReplyAvailable.SetValue (currentStat, false, anySampleRecordHasPingReply);
                statDefs.LatestReplyTimeMillisecondsAverage.SetValue (currentStat, 0f, latestReplyTimeMillisecondsAverage);

                // With no replies counted, all four reply-time statistics are NaN. A minimum or
                // maximum still at -1 also becomes NaN.
                if (replyCount > 0)
                    {
                    statDefs.ReplyTimeMillisecondsAverage.SetValue (currentStat, 0f,
                        (float)(weightedAverageSum / replyCount));

                    statDefs.ReplyTimeMillisecondsMinimum.SetValue (
                        currentStat, 0f, minimum == -1 ? Single.NaN : minimum);

                    statDefs.ReplyTimeMillisecondsMaximum.SetValue (
                        currentStat, 0f, maximum == -1 ? Single.NaN : maximum);

                    statDefs.R2MS.SetValue (currentStat, 0f, (float)(weightedAverage2Sum / replyCount));
                    }
                else
                    {
                    statDefs.R2MS.SetValue (currentStat, 0f, Single.NaN);
                    statDefs.ReplyTimeMillisecondsAverage.SetValue (currentStat, 0f, Single.NaN);
                    statDefs.ReplyTimeMillisecondsMinimum.SetValue (currentStat, 0f, Single.NaN);
                    statDefs.ReplyTimeMillisecondsMaximum.SetValue (currentStat, 0f, Single.NaN);
                    }

                statDefs.TotalCount.SetValue (currentStat, 0, totalCount);
                statDefs.TotalNotDone.SetValue (currentStat, 0, totalNotDone);
                statDefs.Ttl.SetValue (currentStat, (ushort)0, ttl);

                // The local host also gets the ttl as LocalHostTtl.
                if (currentHost.HostID == LocalHost.HostID)
                    statDefs.LocalHostTtl.SetValue (currentStat, 0, ttl);

                if (configurationName != null)
                    statDefs.ConfigurationName.SetValue (currentStat, null, configurationName);

                // In Magneto mode the sentinel name is fetched again for every host.
                if (_Mode == CollectorMode.Magneto)
                    statDefs.SentinelName.SetValue (currentStat, null, await GetSentinelNameAsync ());

                if (statDefs.Status != null)
                    statDefs.Status.SetValue (currentStat, CollectorStatus.Uninitialized, Status);

                // Columns are computed from values already set above, so they must come last. When
                // every probe is not done (including zero of zero), each column gets the fixed
                // value from HubConstants.F() instead.
                foreach (var column in statDefs.Columns)
                    {
                    if (totalCount == totalNotDone)
                        currentStat.SetValue (column, HubSettings.HubConstants.F ());
                    else
                        currentStat.SetValue (column, column.Compute (currentStat));
                    }

                // Each host property defined in statDefs is copied from the host as a string.
                foreach (var property in statDefs.HostProperties)
                    currentStat.SetValue<string> (property, currentHost.GetProperty (property.Name));

                statsResult.Stats[hostIndex] = currentStat;
                }

            return statsResult;
            }
        #endregion Private methods
        }
}
