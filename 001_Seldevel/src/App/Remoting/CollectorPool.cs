using System.Collections.Generic;
using System.Linq;
using Seldevel.Model;
using Seldevel.PacketGenerator;
using Seldevel.Settings;

namespace App.Remoting
{
    /// <summary>The configurations the server's collectors share, read from the settings.</summary>
    public class CollectorPool
    {
        /// <summary>The packet types the engine sends, numbered as the hub knows them.</summary>
        public static readonly List<PacketGenInfo> PacketGenInfos = PingType.All.Select((t, i) => new PacketGenInfo { GenericPacketType = i, PingTypeID = t.ID }).ToList();

        private readonly SettingStorage settings;

        public CollectorPool(SettingStorage settings)
        {
            this.settings = settings;
        }

        /// <summary>Drops the configurations read so far; the next use reads them again.</summary>
        public void Clear() => settings.Reload();
    }
}
