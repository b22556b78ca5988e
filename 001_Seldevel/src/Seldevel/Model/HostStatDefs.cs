using System;
using System.Collections.Generic;
using System.Linq;
using Seldevel.Controller;

namespace Seldevel.Model
{
    public enum StatOrigin
    {
        Collector = 0,
        Cloud
    }

    public enum HostStatKind
    {
        /// <summary>A figure the collector sets.</summary>
        Value = 0,
        /// <summary>A figure computed from the values.</summary>
        Column,
        /// <summary>A custom value of the host.</summary>
        Property
    }

    /// <summary>A statistic that a route-host statistic can carry.</summary>
    public interface IHostStatDef
    {
        int ID { get; }
        string Name { get; }
        HostStatKind Kind { get; }
        object Compute(IRouteHostStat stat);
    }

    public class HostStatDef : IHostStatDef
    {
        private readonly Func<IRouteHostStat, object> compute;

        public HostStatDef(int id, string name, HostStatKind kind, Func<IRouteHostStat, object> compute = null)
        {
            ID = id;
            Name = name;
            Kind = kind;
            this.compute = compute;
        }

        public int ID { get; }
        public string Name { get; }
        public HostStatKind Kind { get; }

        public object Compute(IRouteHostStat stat) => compute?.Invoke(stat);
    }

    /// <summary>A statistic of a known type; a value equal to the default is not stored.</summary>
    public class HostStatDef<T> : HostStatDef
    {
        public HostStatDef(int id, string name) : base(id, name, HostStatKind.Value)
        {
        }

        public void SetValue(RouteHostStat stat, T defaultValue, T value)
        {
            stat.SetValue(this, EqualityComparer<T>.Default.Equals(value, defaultValue) ? (object)null : value);
        }
    }

    /// <summary>
    /// The statistics a request asks for. The figures the collector always sets are present even
    /// when not asked for; configuration name, sentinel name and status only when asked for.
    /// </summary>
    public class HostStatDefList
    {
        public static readonly HostStatDef<bool> HasAlertDef = new HostStatDef<bool>(1, "HasAlert");
        public static readonly HostStatDef<bool> LatestReplyAvailableDef = new HostStatDef<bool>(2, "LatestReplyAvailable");
        public static readonly HostStatDef<float> LatestReplyDef = new HostStatDef<float>(3, "Cur");
        public static readonly HostStatDef<float> AverageDef = new HostStatDef<float>(4, "ReplyAvg");
        public static readonly HostStatDef<float> MinimumDef = new HostStatDef<float>(5, "Min");
        public static readonly HostStatDef<float> MaximumDef = new HostStatDef<float>(6, "Max");
        public static readonly HostStatDef<float> R2MSDef = new HostStatDef<float>(7, "R2MS");
        public static readonly HostStatDef<int> TotalCountDef = new HostStatDef<int>(8, "Count");
        public static readonly HostStatDef<int> TotalNotDoneDef = new HostStatDef<int>(9, "Lost");
        public static readonly HostStatDef<ushort> TtlDef = new HostStatDef<ushort>(10, "Hop");
        public static readonly HostStatDef<int> LocalHostTtlDef = new HostStatDef<int>(11, "LocalHop");
        public static readonly HostStatDef<string> ConfigurationNameDef = new HostStatDef<string>(12, "Configuration");
        public static readonly HostStatDef<string> SentinelNameDef = new HostStatDef<string>(13, "Sentinel");
        public static readonly HostStatDef<CollectorStatus> StatusDef = new HostStatDef<CollectorStatus>(14, "Status");

        /// <summary>Every statistic a collector can give.</summary>
        public static readonly IHostStatDef[] All = new IHostStatDef[]
        {
            HasAlertDef, LatestReplyAvailableDef, LatestReplyDef, AverageDef, MinimumDef, MaximumDef, R2MSDef,
            TotalCountDef, TotalNotDoneDef, TtlDef, LocalHostTtlDef, ConfigurationNameDef, SentinelNameDef, StatusDef,
            new HostStatDef(15, "Avg", HostStatKind.Column, stat => stat.GetValue<float>(AverageDef, 0f)),
            new HostStatDef(16, "PL", HostStatKind.Column, stat =>
                {
                    int count = stat.GetValue<int>(TotalCountDef, 0);
                    return count == 0 ? 0 : (int)Math.Round(100.0 * stat.GetValue<int>(TotalNotDoneDef, 0) / count);
                })
        };

        public HostStatDefList(IEnumerable<IHostStatDef> defs)
        {
            Defs = (defs ?? All).ToArray();
            ConfigurationName = Requested(ConfigurationNameDef);
            SentinelName = Requested(SentinelNameDef);
            Status = Requested(StatusDef);
        }

        public IHostStatDef[] Defs { get; }

        public HostStatDef<bool> HasAlert => HasAlertDef;
        public HostStatDef<bool> LatestReplyAvailable => LatestReplyAvailableDef;
        public HostStatDef<float> LatestReplyTimeMillisecondsAverage => LatestReplyDef;
        public HostStatDef<float> ReplyTimeMillisecondsAverage => AverageDef;
        public HostStatDef<float> ReplyTimeMillisecondsMinimum => MinimumDef;
        public HostStatDef<float> ReplyTimeMillisecondsMaximum => MaximumDef;
        public HostStatDef<float> R2MS => R2MSDef;
        public HostStatDef<int> TotalCount => TotalCountDef;
        public HostStatDef<int> TotalNotDone => TotalNotDoneDef;
        public HostStatDef<ushort> Ttl => TtlDef;
        public HostStatDef<int> LocalHostTtl => LocalHostTtlDef;
        public HostStatDef<string> ConfigurationName { get; }
        public HostStatDef<string> SentinelName { get; }
        public HostStatDef<CollectorStatus> Status { get; }

        public IEnumerable<IHostStatDef> Columns => Defs.Where(d => d.Kind == HostStatKind.Column);
        public IEnumerable<IHostStatDef> HostProperties => Defs.Where(d => d.Kind == HostStatKind.Property);

        private HostStatDef<T> Requested<T>(HostStatDef<T> def) => Defs.Any(d => d.ID == def.ID) ? def : null;
    }
}
