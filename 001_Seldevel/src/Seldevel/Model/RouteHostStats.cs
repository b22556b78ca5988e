using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace Seldevel.Model
{
    /// <summary>The statistics of one host of a route over a time range.</summary>
    public interface IRouteHostStat
    {
        int HostID { get; }
        string Address { get; }
        DateTime From { get; }
        DateTime To { get; }
        /// <summary>The values by statistic name, as UTF-8 JSON.</summary>
        byte[] StatValues { get; }
        T GetValue<T>(IHostStatDef def, T defaultValue);
    }

    public interface IRouteHostStats
    {
        IRouteHostStat[] Stats { get; }
        void SetStatDefs(HostStatDefList defs);
    }

    public class RouteHostStat : IRouteHostStat
    {
        private readonly Dictionary<int, object> values = new Dictionary<int, object>();
        private readonly Dictionary<int, IHostStatDef> defs = new Dictionary<int, IHostStatDef>();

        public RouteHostStat()
        {
        }

        public RouteHostStat(int hostId, StatOrigin origin, HostStatDefList defList)
        {
            HostID = hostId;
            Origin = origin;
            DefList = defList;
        }

        public int HostID { get; set; }
        public string Address { get; set; }
        public StatOrigin Origin { get; }
        public HostStatDefList DefList { get; set; }
        public DateTime From { get; set; }
        public DateTime To { get; set; }

        public byte[] StatValues =>
            Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(values.ToDictionary(v => defs[v.Key].Name, v => v.Value)));

        /// <summary>A null value removes the statistic.</summary>
        public void SetValue(IHostStatDef def, object value)
        {
            if (value == null)
            {
                values.Remove(def.ID);
                return;
            }
            values[def.ID] = value;
            defs[def.ID] = def;
        }

        public void SetValue<T>(IHostStatDef def, T value) => SetValue(def, (object)value);

        public T GetValue<T>(IHostStatDef def, T defaultValue)
        {
            if (!values.TryGetValue(def.ID, out var value) || value == null)
                return defaultValue;
            if (value is T typed)
                return typed;
            try
            {
                return (T)Convert.ChangeType(value, typeof(T));
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException)
            {
                return defaultValue;
            }
        }
    }

    public class RouteHostStats : IRouteHostStats
    {
        public IRouteHostStat[] Stats { get; set; } = Array.Empty<IRouteHostStat>();

        public void SetStatDefs(HostStatDefList defs)
        {
            foreach (var stat in Stats.OfType<RouteHostStat>())
                stat.DefList = defs;
        }
    }
}
