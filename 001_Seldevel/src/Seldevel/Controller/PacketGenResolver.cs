using System.Collections.Generic;
using System.Linq;
using Seldevel.PacketGenerator;

namespace Seldevel.Controller
{
    /// <summary>Translates between the engine's ping types and the hub's packet type numbers.</summary>
    public static class PacketGenResolver
    {
        /// <summary>The hub's number of the ping type; the first packet type's when none sends it.</summary>
        public static int GetGenericPacketType(List<PacketGenInfo> packetGens, string pingTypeId)
        {
            return (packetGens.FirstOrDefault(p => p.PingTypeID == pingTypeId) ?? packetGens[0]).GenericPacketType;
        }

        /// <summary>The ping type of the hub's packet type number; the first one's when the number is unknown.</summary>
        public static string GetPingTypeID(List<PacketGenInfo> packetGens, string genericPacketType)
        {
            return (packetGens.FirstOrDefault(p => p.GenericPacketType.ToString() == genericPacketType) ?? packetGens[0]).PingTypeID;
        }
    }
}
