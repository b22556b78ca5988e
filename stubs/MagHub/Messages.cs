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

    public class StartMessage : IMagnetoMessageForSession { public long SentinelID { get; set; } public long SessionID { get; set; } }
    public class PauseMessage : IMagnetoMessageForSession { public long SentinelID { get; set; } public long SessionID { get; set; } }

    /// <summary>The hub closes a session; the Magneto's own session key and number come with it.</summary>
    public class CloseMessage : IMagnetoMessageForSession
    {
        public long SentinelID { get; set; }
        public long SessionID { get; set; }
        public string MagnetoSessionID { get; set; }
        public int MagnetoSessionDisplayID { get; set; }
    }

    /// <summary>A Magneto's answer to a speed test request: the streaming speed class it found.</summary>
    public class SpeedTestMessageResponse { public string Description { get; set; } public string ReplyGuid { get; set; } }

    /// <summary>A Magneto's review of the wireless networks a scan found.</summary>
    public class NetworkReview
    {
        public NetworkReview(System.Collections.Generic.List<SpeedTest.WlanScanResult> results) { Results = results; }
        public System.Collections.Generic.List<SpeedTest.WlanScanResult> Results { get; }
    }

    /// <summary>A Magneto asks the hub to open a support ticket for a sentinel.</summary>
    public class SentinelSupportTicketMessage
    {
        public long SentinelID { get; set; }
        public string MagnetoUniqueID { get; set; }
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
    public class SessionDataReceivedAckMessage { public long SessionID { get; set; } public string RequestId { get; set; } }
    public class SentinelStartSessionsSyncMessage { public MagHubShared.SessionSyncState.SentinelSessionSyncState[] SessionsToStart { get; set; } public string RequestId { get; set; } }
    public class SentinelStopSessionsSyncMessage { public long[] SessionsToStop { get; set; } }
    public class SentinelRequestSessionListMessage { public string RequestId { get; set; } }
    /// <summary>The hub asks a sentinel to rebuild a session it lost, from the hub's copy.</summary>
    public class SentinelRecoverSessionsMessage
    {
        public string RequestId { get; set; }
        public long SessionID { get; set; }
        public string SessionUniqueID { get; set; }
        public long SentinelID { get; set; }
        public string SentinelUniqueID { get; set; }
        public string OriginalTarget { get; set; }
        public string ConfigID { get; set; }
        public string ConfigJson { get; set; }
        public string GenericPacketType { get; set; }
        public long TraceInterval { get; set; }
        public long LastSampleSetID { get; set; }
        public long LastCommentUpdateID { get; set; }
        public long LastRouteID { get; set; }
        public long LastHostUpdateID { get; set; }
        public long LastExceptionBundleID { get; set; }
    }
    public class VersionUpdateMessage { public string MagnetoVersion { get; set; } public string Version { get; set; } }
    public class DeactivateClientMessage { public bool ShouldUninstall { get; set; } }
    public class NotificationMessage
    {
        public const int CloudConnectAccountUpdated = 1;
        public int Type { get; set; }
    }
    public class ClientOnlineStatusChangeMessage { public long SentinelID { get; set; } public bool IsOnline { get; set; } }
    public class NotificationAboutOfflineSentinelMessage { public long SentinelID { get; set; } }
    public class ClientDetailsRequestMessage { }
    public class HeartbeatMessage { }
    public class NetworkInterfaceDataRequest { public string RequestId { get; set; } }
    public class SidekickLookupCompleteMessage { public string Target { get; set; } }

    /// <summary>The hub hands a Magneto's new session request to the sentinel that should run it.</summary>
    public class CreateNewSessionRequestMessage
    {
        public long SessionID { get; set; }
        public string SessionUniqueID { get; set; }
        public long SentinelID { get; set; }
        public string SentinelUniqueID { get; set; }
        public string RequestUniqueID { get; set; }
        public string MagnetoUniqueID { get; set; }
        public string ConfigID { get; set; }
        public string ConfigJson { get; set; }
        public string GenericPacketType { get; set; }
        public string TargetDescription { get; set; }
        public uint TraceInterval { get; set; }
    }
    public class CreateNewSessionResponseMessage { public bool Success { get; set; } public string ErrorMessage { get; set; } }
    public class SentinelChangeMaghubConfigLink { public string URL { get; set; } public string RequestId { get; set; } }
    public class SessionAdoptionRequestMessage
    {
        public System.Collections.Generic.List<long> SessionIds { get; } = new System.Collections.Generic.List<long>();
    }
    public class SidekickTargetLookupMessage { public string SpecialName { get; set; } public string Target { get; set; } }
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
    public class LndRequestAcceptedMessage { public string RequestGuid { get; set; } public string MagnetoUniqueID { get; set; } }
    public class LndStopMessage { public long SentinelID { get; set; } public string MagnetoUniqueID { get; set; } public string RequestGuid { get; set; } }

    public enum SessionRefusedReason
    {
        None = 0,
        SessionLimit,
        UnlicensedTool,
        BadConfiguration
    }

    /// <summary>The sentinel's answer to a new session request.</summary>
    public class CreateNewSessionResultMessage
    {
        public long SessionID { get; set; }
        public long SentinelID { get; set; }
        public string RequestUniqueID { get; set; }
        public string SentinelUniqueID { get; set; }
        public string SessionUniqueID { get; set; }
        public string MagnetoUniqueID { get; set; }
        public bool Successful { get; set; }
        public SessionRefusedReason RefusedReason { get; set; }
        public string ErrorMessage { get; set; }
        public int SessionLimit { get; set; }
        public string TargetIPAddress { get; set; }
        public string TargetHostname { get; set; }
    }
    /// <summary>What a sentinel's network discovery found for an LND request.</summary>
    public class LndDataMessage { public string RequestGuid { get; set; } public MagHubShared.Data_Transfer_Objects.LndDeviceInfo[] LndDevices { get; set; } }
    public class AdminSessionAppropriationMessage { public long SentinelID { get; set; } public long SessionID { get; set; } }
    public class CommandResultsMessage { public bool Success { get; set; } public string RequestId { get; set; } public string MessageResultJson { get; set; } }
    public class HeartbeatPongMessage { public long UnixTimestampInMS { get; set; } }
    public class SentinelSyncStateResultsMessage { public MagHubShared.SessionSyncState.SentinelSessionSyncState[] SyncStates { get; set; } public string RequestId { get; set; } }
    public class GetMissingSessionDataMessage { public string RequestId { get; set; } public long SessionID { get; set; } public long StartingHostUpdateId { get; set; } public long StartingRouteUpdateId { get; set; } }
    public class SessionSyncCompletedMessage { public string SyncRequestID { get; set; } public bool Successful { get; set; } public string ErrorMessage { get; set; } }


    public class HostMessageData { public int HostID { get; set; } public long ObjectID { get; set; } public string IPAddress { get; set; } public string Hostname { get; set; } public string Alias { get; set; } }
    public class RouteMessageData { public long ObjectID { get; set; } public int[] HostIDs { get; set; } }
    public class SampleSetMessageData { public long ObjectID { get; set; } public long SampleSetDateTime { get; set; } public long RouteID { get; set; } public uint TraceInterval { get; set; } public bool IsStartTrace { get; set; } public byte[] Latencies { get; set; } }
    public class CommentMessageData { public long ObjectID { get; set; } public long CommentID { get; set; } public string CommentValue { get; set; } public long DateTime { get; set; } public bool Deleted { get; set; } }
    public class ExceptionBundleMessageData { public long ObjectID { get; set; } public string ExceptionBundleJson { get; set; } }

    /// <summary>A session's new data, as one batch between a sentinel and the hub.</summary>
    public class BatchUpdateMessage
    {
        public long SessionID { get; set; }
        public HostMessageData[] HostUpdates { get; set; }
        public RouteMessageData[] NewRoutes { get; set; }
        public SampleSetMessageData[] NewSampleSets { get; set; }
        public CommentMessageData[] CommentUpdates { get; set; }
        public ExceptionBundleMessageData[] ExceptionBundles { get; set; }
    }
    public class SessionDeletedMessage { public long SessionID { get; set; } }
}

namespace MagHubShared.Messaging.Messages
{
    public class LicenseKeyEntitlementResponse { public bool Success { get; set; } public string ErrorMessage { get; set; } public string MagnetoConfigUrl { get; set; } }
    public class MagicAgentEnablementResponse { public bool Success { get; set; } public string ErrorMessage { get; set; } public string SentinelConfigUrl { get; set; } }
    public class MagHubAuthenticationTestResult { public bool Success { get; set; } public string ErrorMessage { get; set; } }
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

    public enum TraceStatusEnum
    {
        Running = 0,
        Paused
    }

    public class SentinelSessionSyncState : ISessionSyncState
    {
        public long SessionID { get; set; }
        public string SessionUniqueID { get; set; }
        public long SentinelID { get; set; }
        public string OriginalTarget { get; set; }
        public long TraceInterval { get; set; }
        public TraceStatusEnum TraceStatus { get; set; }
        public string ConfigurationID { get; set; }
        public string ConfigurationJSON { get; set; }
        public string GenericPacketType { get; set; }
        public long LastConfigUpdateID { get; set; }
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

namespace SpeedTest
{
    public enum TrackingProtocol { None = 0, NetFlix }

    public enum StreamingQuality
    {
        [System.ComponentModel.Description("unknown")] Unknown = 0,
        [System.ComponentModel.Description("standard definition")] StandardDefinition,
        [System.ComponentModel.Description("high definition")] HighDefinition,
        [System.ComponentModel.Description("ultra high definition")] UltraHighDefinition
    }

    public static class StreamingQualityExtensions
    {
        /// <summary>The quality's description, else its name.</summary>
        public static string GetDescription(this StreamingQuality quality)
        {
            var field = typeof(StreamingQuality).GetField(quality.ToString());
            var description = field == null ? null : (System.ComponentModel.DescriptionAttribute)System.Attribute.GetCustomAttribute(field, typeof(System.ComponentModel.DescriptionAttribute));
            return description?.Description ?? quality.ToString();
        }
    }

    /// <summary>One probe's result: its ping type, and for a streaming probe the service and quality.</summary>
    public class PingResult
    {
        public string ID { get; set; }
        public TrackingProtocol TrackingProtocol { get; set; }
        public StreamingQuality StreamingQuality { get; set; }
    }

    /// <summary>The results of one request, with the ID its answer goes to.</summary>
    public class PingResponse
    {
        public string ReplyGuid { get; set; }
        public PingResult[] PingResults { get; set; }
    }

    /// <summary>The results a sentinel relays through the hub, request by request.</summary>
    public class PingResultGroup : System.Collections.Generic.List<PingResponse> { }

    public class WlanScanResult { }

    public class WlanScanGroup { public System.Collections.Generic.List<WlanScanResult> WlanScanResults { get; set; } = new System.Collections.Generic.List<WlanScanResult>(); }
}
