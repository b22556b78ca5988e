/*
 * Extension methods that turn model records into message data objects, building a new object for
 * each call. Most fields are copied across directly. A route keeps only its hosts' IDs, and an
 * exception bundle is sent as compact JSON under its cloud ID. A sample set packs its latencies
 * into bytes and converts its times to whole milliseconds.
 */
using System;
using System.Linq;
using MagHubShared.Messaging.Messages.SentinelMessages;
using App.Remoting;
using Seldevel.Model;
using Seldevel.Utils;
using Core;
using Newtonsoft.Json;

namespace Progress
{
    public static class MessageMapper
    {
        public static HostMessageData ToHostMessageData(this HostRecord host)
        {
            return new HostMessageData
            {
                ObjectID = host.ObjectID,
                HostID = host.HostID,
                IPAddress = host.IPAddress.ToString(),
                Hostname = host.HostName,
                Alias = host.AliasName,
            };
        }

        public static ExceptionBundleMessageData ToExceptionBundleMessageData(this Seldevel.ExceptionManagement.ExceptionBundle bundle)
        {
            return new ExceptionBundleMessageData
            {
                ObjectID = bundle.CloudID,
                ExceptionBundleJson = bundle.ToJson(Formatting.None),
            };
        }

        public static RouteMessageData ToRouteMessageData(this RouteRecord route)
        {
            return new RouteMessageData
            {
                ObjectID = route.ObjectID,
                HostIDs = route.Hosts.Select(h => h.HostID).ToArray(),
            };
        }

        public static SampleSetMessageData ToSampleSetMessageData(this SampleSetRecord sampleSet)
        {
            var latencies = sampleSet.Latencies.Values.ToArray();
            // The buffer holds four bytes per latency, and Buffer.BlockCopy copies the raw
            // in-memory bytes of the values in platform byte order; for example, 3 latencies give
            // a 12-byte array.
            var latenciesBytes = new byte[latencies.Length * 4];
            Buffer.BlockCopy(latencies, 0, latenciesBytes, 0, latenciesBytes.Length);

            return new SampleSetMessageData
            {
                ObjectID = sampleSet.ObjectID,
                SampleSetDateTime = sampleSet.SampleTime.ToUnixTimeMilliseconds(),
                IsStartTrace = sampleSet.IsStartTrace,
                Latencies = latenciesBytes,
                RouteID = sampleSet.Route.ObjectID,
                TraceInterval = (uint)Math.Ceiling(sampleSet.TraceInterval.TotalMilliseconds),
            };
        }

        public static CommentMessageData ToCommentMessageData(this CollectorComment comment)
        {
            return new CommentMessageData
            {
                CommentID = comment.CommentID,
                CommentValue = comment.CommentValue,
                DateTime = comment.DateTime.ToUnixTime(),
                ObjectID = comment.ObjectID,
            };
        }
    }
}
