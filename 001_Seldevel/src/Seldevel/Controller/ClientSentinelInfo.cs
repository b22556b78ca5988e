using System;
using System.Collections.Generic;
using MagHubShared.Data_Transfer_Objects;

namespace Seldevel.Controller
{
    /// <summary>A sentinel of the account as the program lists and stores it.</summary>
    public class ClientSentinelInfo
    {
        public string IPEndpoint { get; set; }
        public string Hostname { get; set; }
        public string MachineName { get; set; }
        /// <summary>The hub's sentinel ID in hex.</summary>
        public string HexSlotID { get; set; }
        /// <summary>The hub's sentinel ID.</summary>
        public string UniqueID { get; set; }
        public int NumberOfEngines { get; set; }
        public bool CloudEnabled { get; set; }
        public bool LndEnabled { get; set; }

        public static ClientSentinelInfo FromSentinelInfo(SentinelInfo info)
        {
            return new ClientSentinelInfo
            {
                IPEndpoint = info.SentinelIPEndpoint,
                Hostname = info.SentinelHostname,
                MachineName = info.SentinelName,
                HexSlotID = Convert.ToInt64(info.SentinelID).ToString("X2"),
                UniqueID = info.SentinelID,
                NumberOfEngines = info.NumberOfEngines,
                CloudEnabled = info.CloudEnabled,
                LndEnabled = info.LndEnabled
            };
        }
    }

    /// <summary>A sentinel and the sessions the hub holds: all of the account's and its own.</summary>
    public class SentinelInfoWithSessionCounts
    {
        public int AllSessions { get; set; }
        public int AssociatedSessions { get; set; }
        public ClientSentinelInfo Info { get; set; }
    }

    /// <summary>The agent configuration a config link carries.</summary>
    public class CloudConnectAgentConfig
    {
        public string ConfigLinkID { get; set; }
        public string AgentName { get; set; }
        public string MachineID { get; set; }
        public string CloudId { get; set; }
        public string ApiKey { get; set; }
    }

    /// <summary>The Sentinel side of the cloud link as the Cloud Connect page shows it.</summary>
    public interface ISentinelConnectionInfo
    {
        MagHubClient.MagHubClientConnectionState ConnectionState { get; }
        string LastConnectionErrorMessage { get; }
        int OpenSentinelSessions { get; }
    }

    public class SentinelConnectionInfo : ISentinelConnectionInfo
    {
        public MagHubClient.MagHubClientConnectionState ConnectionState { get; set; }
        public string LastConnectionErrorMessage { get; set; }
        public int OpenSentinelSessions { get; set; }
    }

    /// <summary>The Magneto side of the cloud link as the Cloud Connect page shows it.</summary>
    public interface IMagnetoConnectionInfo
    {
        MagHubClient.MagHubClientConnectionState ConnectionState { get; }
        string LastConnectionErrorMessage { get; }
        int OpenMagnetoSessions { get; }
        string MagnetoUniqueId { get; }
    }

    public class MagnetoConnectionInfo : IMagnetoConnectionInfo
    {
        public MagHubClient.MagHubClientConnectionState ConnectionState { get; set; }
        public string LastConnectionErrorMessage { get; set; }
        public int OpenMagnetoSessions { get; set; }
        public string MagnetoUniqueId { get; set; }
    }

    /// <summary>A Magneto session's state: its sentinel and its data so far.</summary>
    public interface ICloudConnectSessionInfo
    {
        string SessionUniqueID { get; }
        long SentinelID { get; }
        DateTime LastDataTime { get; }
    }

    public class CloudConnectSessionInfo : ICloudConnectSessionInfo
    {
        public string SessionUniqueID { get; set; }
        public long SentinelID { get; set; }
        public DateTime LastDataTime { get; set; }
    }
}
