namespace Seldevel.PacketGenerator
{
    /// <summary>A packet type the engine can send, by the number the hub knows it by.</summary>
    public class PacketGenInfo
    {
        /// <summary>The ping type of the streaming probe, whose results classify a connection's streaming speed.</summary>
        public const string StreamingPingID = "STREAMING";

        public int GenericPacketType { get; set; }
        public string PingTypeID { get; set; }
    }
}
