using System;
using System.Linq;
using App.Remoting;
using MagHubShared.Messaging.Messages.SentinelMessages;
using Seldevel.ExceptionManagement;
using Seldevel.Model;
using Seldevel.Utils;

namespace Seldevel.Controller
{
    /// <summary>The collector's records as the cloud link's batches carry them, and back.</summary>
    internal static class CloudLinkMapping
    {
        public static HostMessageData ToHostUpdate(this HostRecord host)
        {
            return new HostMessageData { HostID = host.HostID, IPAddress = host.IPAddress?.ToString(), Hostname = host.HostName, Alias = host.AliasName };
        }

        /// <summary>Reply times in host order, four bytes each; the set's time in Unix seconds.</summary>
        public static SampleSetMessageData ToSampleSetUpdate(this SampleSetRecord sampleSet, TimeSpan traceInterval)
        {
            var latencies = sampleSet.ReplyTimes.OrderBy(r => r.Key).Select(r => r.Value).ToArray();
            var bytes = new byte[latencies.Length * 4];
            Buffer.BlockCopy(latencies, 0, bytes, 0, bytes.Length);
            return new SampleSetMessageData
            {
                SampleSetDateTime = sampleSet.SampleTime.ToUnixTime(),
                TraceInterval = (uint)Math.Ceiling(traceInterval.TotalMilliseconds),
                Latencies = bytes
            };
        }

        public static RouteMessageData ToRouteUpdate(this RouteRecord route)
        {
            return new RouteMessageData { ObjectID = route.ObjectID, HostIDs = route.Hosts.Select(h => h.HostID).ToArray() };
        }

        public static CommentMessageData ToCommentUpdate(this CollectorComment comment)
        {
            return new CommentMessageData { ObjectID = comment.ObjectID, CommentID = comment.CommentID, CommentValue = comment.CommentValue, DateTime = comment.DateTime.ToUnixTime() };
        }

        public static ExceptionBundleMessageData ToExceptionBundleUpdate(this ExceptionBundle bundle)
        {
            return new ExceptionBundleMessageData { ObjectID = bundle.CloudID, ExceptionBundleJson = Newtonsoft.Json.JsonConvert.SerializeObject(new { bundle.Exception.Message, Type = bundle.Exception.GetType().FullName }) };
        }
    }
}
