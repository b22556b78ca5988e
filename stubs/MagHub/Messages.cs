// Stand-in for the maker's MagHubShared messages that the local engine posts for Magneto sessions.
namespace MagHubShared.Messaging.Messages.MagnetoMessages
{
    public interface IMagnetoMessageForSession
    {
        long SentinelID { get; set; }
        long SessionID { get; set; }
    }

    public class SetSettingsMessage : IMagnetoMessageForSession
    {
        public long SentinelID { get; set; }
        public long SessionID { get; set; }
        public string ConfigID { get; set; }
        public string ConfigJson { get; set; }
        public int GenericPacketType { get; set; }
    }

    /// <summary>A Magneto asks the hub for a new session on a sentinel.</summary>
    public class CreateNewSessionMessage
    {
        public string SessionUniqueId { get; set; }
        public long SessionID { get; set; }
        public long SentinelID { get; set; }
        public string RequestUniqueID { get; set; }
        public string MagnetoUniqueID { get; set; }
        public string ConfigID { get; set; }
        public string ConfigJson { get; set; }
        public int GenericPacketType { get; set; }
        public string TargetDescription { get; set; }
        public uint TraceInterval { get; set; }
        public string TargetCloudConnectAccountId { get; set; }
    }

    public class TraceIntervalMessage : IMagnetoMessageForSession
    {
        public long SentinelID { get; set; }
        public long SessionID { get; set; }
        public uint Interval { get; set; }
    }
}

namespace MagHubShared.Messaging.Messages.HubMessages
{
    public class SentinelDeletedMessage { public long SentinelID { get; set; } }
    public class BetaEndedMessage { }
    public class SidekickTargetLookupMessage { public string SpecialName { get; set; } }
    public class SidekickTargetLookupResultMessage { public string SpecialName { get; set; } public MagHubShared.Data_Transfer_Objects.LndDeviceInfo[] LndDevices { get; set; } }
}

namespace MagHubShared.Messaging.Messages.SentinelMessages
{
    public class LndRequestMessage
    {
        public long SentinelID { get; set; }
        public string MagnetoUniqueID { get; set; }
        public string RequestGuid { get; set; }
        public bool UseProtocolArp { get; set; }
        public bool UseProtocolSsdp { get; set; }
        public bool UseProtocolSubnetPing { get; set; }
        public bool UseProtocolZeroconf { get; set; }
    }
    public class LndRequestAcceptedMessage { public string RequestGuid { get; set; } }
    public class LndStopMessage { public long SentinelID { get; set; } public string MagnetoUniqueID { get; set; } public string RequestGuid { get; set; } }

    public enum SessionRefusedReason
    {
        None = 0,
        SessionLimit,
        UnlicensedTool
    }

    /// <summary>The sentinel's answer to a new session request.</summary>
    public class CreateNewSessionResultMessage
    {
        public long SessionID { get; set; }
        public long SentinelID { get; set; }
        public string RequestUniqueID { get; set; }
        public string SentinelUniqueID { get; set; }
        public bool Successful { get; set; }
        public SessionRefusedReason RefusedReason { get; set; }
        public string ErrorMessage { get; set; }
        public int SessionLimit { get; set; }
        public string TargetIPAddress { get; set; }
        public string TargetHostname { get; set; }
    }
    public class LndDataMessage { public string RequestGuid { get; set; } }
    public class AdminSessionAppropriationMessage { public long SessionID { get; set; } }
    public class SentinelSupportTicketMessage { public string Ticket { get; set; } }
    public class SessionDataReceivedAckMessage { public long SessionID { get; set; } }
    public class SessionDeletedMessage { public long SessionID { get; set; } }
}

namespace MagHubShared.SessionSyncState
{
    /// <summary>The last item of each kind that the hub holds of a session.</summary>
    public interface ISessionSyncState
    {
        long LastRouteID { get; }
        long LastCommentUpdateID { get; }
        long LastExceptionBundleID { get; }
        long LastHostUpdateID { get; }
        long LastSampleSetID { get; }
    }

    public class SentinelSessionSyncState : ISessionSyncState
    {
        public long SessionID { get; set; }
        public long LastRouteID { get; set; }
        public long LastCommentUpdateID { get; set; }
        public long LastExceptionBundleID { get; set; }
        public long LastHostUpdateID { get; set; }
        public long LastSampleSetID { get; set; }
    }

    /// <summary>The Magneto's side of a session's sync: the last item of each kind it holds.</summary>
    public class MagnetoSessionSyncState : ISessionSyncState
    {
        public long LastRouteID { get; set; }
        public long LastCommentUpdateID { get; set; }
        public long LastExceptionBundleID { get; set; }
        public long LastHostUpdateID { get; set; }
        public long LastSampleSetID { get; set; }
    }

    public class CerebroSessionSyncRequest
    {
        public long SessionID { get; set; }
    }
}
