namespace Seldevel.PacketGenerator
{
    /// <summary>A packet type the engine can send, by the number the hub knows it by.</summary>
    public class PacketGenInfo
    {
        public int GenericPacketType { get; set; }
        public string PingTypeID { get; set; }
    }
}
