using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Net;
using MagHubShared.Data_Transfer_Objects;
using MagHubShared.Messaging.Messages.HubMessages;
using Seldevel.Persistence;
using Seldevel.Alerts;
using Seldevel.Controller;
using Seldevel.NetworkDiscovery;

namespace App.Remoting
{
    /// <summary>The cloud link's hooks into the server, the network discovery link and the client's alert handlers.</summary>
    public partial class MagHubRemoteService
    {
        /// <summary>The cloud link, made as the server's: the Sentinel side makes its traces and recovers its sessions here.</summary>
        private MagHubService CreateHubService()
        {
            MagHubService service = null;
            service = new MagHubService(GetSettingStorage(), async (hostName, address, targetName, configuration, traceInterval, sessionUniqueId, sessionId, mode, magnetoUniqueId, configId, sentinelId, start, requestId) =>
            {
                var collector = await CreateCollectorAsync(hostName, address, targetName, configuration, traceInterval, sessionUniqueId, sessionId, mode, magnetoUniqueId, configId, sentinelId, start, requestId);
                if (mode == CollectorMode.Sentinel)
                    service.SetupCollectorAsSentinel(collector);
                return collector;
            }, GetIPFromTarget, RecoverSessionStorageAsync, InitializeRecoveredCollectorAsync, CollectorPool.gE);
            service.ClientDetailsGetter = () => new ClientInfo();
            service.SetCollectorLookup(sessionId => collectors.Values.Concat(activeCollectors.Values).FirstOrDefault(c => c.SessionID == sessionId));
            service.ContextException += OnNonFatalError;
            return service;
        }

        /// <summary>This machine, as the hub asks about it.</summary>
        private class ClientInfo : IClientInfo
        {
            public string MachineName => Environment.MachineName;
            public int Platform => MagHubClient.BuildInfo.PlatformID;
        }

        /// <summary>The stored session a recovered Sentinel session is rebuilt into; none without the session store.</summary>
        private Task<SessionData> RecoverSessionStorageAsync(string originalTarget, string configId, TimeSpan traceInterval, string sessionUniqueId, long sessionId,
            string sentinelUniqueId, long sentinelId, long lastSampleSetId, long lastCommentUpdateId, long lastRouteId, long lastHostUpdateId, long lastExceptionBundleId)
        {
            if (!IsPersistenceInitialized())
                throw new InvalidOperationException(HubSettings.HubConstants.PersistCheckMessage());
            return migrationRunner.CreateSessionAsync(sessionUniqueId, originalTarget, null, configId, sentinelId, sessionId, CollectorMode.Sentinel, true, false, 0);
        }

        /// <summary>The Sentinel collector of a recovered session, not yet started.</summary>
        private Task<HostCollector> InitializeRecoveredCollectorAsync(string sessionUniqueId, SentinelRecoverSessionsMessage request)
        {
            var target = D.TargetDescriptor.Parse(request.OriginalTarget, false);
            return CreateCollectorAsync(request.OriginalTarget, target.Address, target.GetHost(), request.ConfigID, TimeSpan.FromMilliseconds(request.TraceInterval),
                sessionUniqueId, request.SessionID, CollectorMode.Sentinel, null, request.SentinelUniqueID, request.SentinelID, false, 0);
        }

        private Func<IClientAlertActionEventArgs, Task> akh;
        private Func<IClientAlertActionEventArgs, Task> akI;

        private BI akP() => connectionFactory();

        /// <summary>A device not among the known addresses.</summary>
        private bool A(DiscoveredDeviceInfoDTO device, IEnumerable<string> knownIPs) => !knownIPs.Contains(device.IPString);

        /// <summary>The devices as the hub's lookup result carries them.</summary>
        private LndDeviceInfo[] A(DiscoveredDeviceInfoDTO[] devices) =>
            devices.Where(d => d != null).Select(d => new LndDeviceInfo { IPAddress = d.IPString, Name = d.Name }).ToArray();
    }
}
