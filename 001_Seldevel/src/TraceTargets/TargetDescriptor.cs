using System;
using System.Net;

namespace TraceTargets
{
    /// <summary>
    /// A typed trace target: a host name or address, optionally followed by a space and an alias
    /// ("host1 lab rack" traces host1 under the alias "lab rack").
    /// </summary>
    public class TargetDescriptor
    {
        private TargetDescriptor(string host, string alias)
        {
            Host = host;
            Alias = alias;
        }

        public string Host { get; }
        public string Alias { get; }

        /// <summary>The target's address: the typed one, or the one it was resolved to.</summary>
        public IPAddress Address { get; private set; }

        public void SetAddress(IPAddress address) => Address = address;

        public string GetHost() => Host;
        public string GetAlias() => Alias;

        /// <summary>
        /// Parses a target. Text that holds no valid host name or address throws
        /// TraceTargetException, and so does empty text unless allowEmpty is set.
        /// </summary>
        public static TargetDescriptor Parse(string text, bool allowEmpty)
        {
            var parts = (text ?? string.Empty).Trim().Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                if (allowEmpty)
                    return new TargetDescriptor(string.Empty, null);
                throw new TraceTargetException(text);
            }
            var host = parts[0];
            if (!IPAddress.TryParse(host, out _) && Uri.CheckHostName(host) != UriHostNameType.Dns)
                throw new TraceTargetException(text);
            var target = new TargetDescriptor(host, parts.Length > 1 ? parts[1].Trim() : null);
            if (IPAddress.TryParse(host, out var address))
                target.Address = address;
            return target;
        }
    }

    /// <summary>A trace target that is no host name or address.</summary>
    public class TraceTargetException : FormatException
    {
        public TraceTargetException(string target) : base(target)
        {
            Target = target;
        }

        public string Target { get; }
    }
}
