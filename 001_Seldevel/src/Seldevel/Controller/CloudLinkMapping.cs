using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using App.Remoting;
using MagHubShared.Messaging.Messages.SentinelMessages;
using Seldevel.ExceptionManagement;
using Seldevel.Model;

namespace Seldevel.Controller
{
    /// <summary>The collector's records as the cloud link's batches carry them, and back.</summary>
    internal static class CloudLinkMapping
    {
        public static HostMessageData ToHostUpdate(this HostRecord host)
        {
            return new HostMessageData { HostID = host.HostID, IPAddress = host.IPAddress?.ToString(), Hostname = host.HostName, Alias = host.AliasName };
        }

        /// <summary>Reply times in host order, four bytes each; the set's time in Unix milliseconds.</summary>
        public static SampleSetMessageData ToSampleSetUpdate(this SampleSetRecord sampleSet, TimeSpan traceInterval)
        {
            var latencies = sampleSet.ReplyTimes.OrderBy(r => r.Key).Select(r => r.Value).ToArray();
            var bytes = new byte[latencies.Length * 4];
            Buffer.BlockCopy(latencies, 0, bytes, 0, bytes.Length);
            return new SampleSetMessageData
            {
                SampleSetDateTime = new DateTimeOffset(DateTime.SpecifyKind(sampleSet.SampleTime, DateTimeKind.Utc)).ToUnixTimeMilliseconds(),
                TraceInterval = (uint)Math.Ceiling(traceInterval.TotalMilliseconds),
                Latencies = bytes
            };
        }

        /// <summary>A received sample set over the hosts in host order.</summary>
        public static SampleSetRecord ToSampleSet(this SampleSetMessageData data, IList<HostRecord> hosts)
        {
            var sampleSet = new SampleSetRecord(DateTimeOffset.FromUnixTimeMilliseconds(data.SampleSetDateTime).UtcDateTime);
            var latencies = new float[(data.Latencies?.Length ?? 0) / 4];
            if (latencies.Length > 0)
                Buffer.BlockCopy(data.Latencies, 0, latencies, 0, latencies.Length * 4);
            for (int i = 0; i < latencies.Length && i < hosts.Count; i++)
                sampleSet.ReplyTimes[hosts[i].HostID] = latencies[i];
            return sampleSet;
        }

        public static ExceptionBundleMessageData ToExceptionBundleUpdate(this ExceptionBundle bundle)
        {
            return new ExceptionBundleMessageData { ObjectID = bundle.CloudID, ExceptionBundleJson = Newtonsoft.Json.JsonConvert.SerializeObject(new { bundle.Exception.Message, Type = bundle.Exception.GetType().FullName }) };
        }
    }
}
