using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Net;
using MagHubShared.Data_Transfer_Objects;
using MagHubShared.Messaging.Messages.HubMessages;
using App.Events;
using Seldevel.Persistence;
using Seldevel.Alerts;
using Seldevel.Controller;
using Seldevel.NetworkDiscovery;
using AsyncTaskRunner = Helpers.AsyncTaskRunner;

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
            }, GetIPFromTarget, RecoverSessionStorageAsync, InitializeRecoveredCollectorAsync, CollectorPool.PacketGenInfos);
            service.ClientDetailsGetter = () => new ClientInfo();
            service.SetCollectorLookup(FindCollectorOfHubSession);
            service.ContextException += OnNonFatalError;
            service.BundleFactory += ex => new Seldevel.ExceptionManagement.ExceptionBundle(ex);
            // The hub's notices of its sentinels reach the program through the sentinel-online handlers.
            service.SentinelOnlineStatusChanged += (sentinelId, online) => sentinelOnlineChanged?.Invoke(sentinelId, online);
            service.OfflineSentinelNotification += sentinelId => sentinelOnlineChanged?.Invoke(sentinelId, false);
            service.CloudConnectDeactivated += args => cloudConnectDeactivated?.Invoke(args);
            service.CloudConnectAccountUpdated += () => licenseChanged?.Invoke();
            service.BetaEnded += msg => licenseChanged?.Invoke();
            service.MagHubConfigUrlRequest += async configUrl =>
            {
                if (!MagHubShared.MagHubConfigUrl.TryParse(configUrl, out var url))
                    throw new CloudConnectException(HubSettings.HubConstants.QE());
                await service.SetupMagnetoClient(url, null, true);
            };
            service.SessionClosedAsync += sessionId => sessionClosed?.Invoke(new CollectorStatusEventArgs { CollectorID = sessionId, NewStatus = CollectorStatus.Closed }) ?? Task.CompletedTask;
            service.LndRequest += request => AsyncTaskRunner.Observe(StartLndAsync(request.RequestGuid), OnNonFatalError);
            // A session the hub hands to an administrator opens as an adopted session.
            service.AdminSessionAppropriated += msg =>
            {
                var collector = FindCollectorOfHubSession(msg.SessionID);
                if (collector != null)
                    AsyncTaskRunner.Observe(LoadSessionsForAdoption(new[] { collector.CollectorID }), OnNonFatalError);
            };
            return service;
        }

        /// <summary>The collector the hub knows under this session ID.</summary>
        private HostCollector FindCollectorOfHubSession(long sessionId) => collectors.Values.Concat(sentinelCollectors.Values).FirstOrDefault(c => c.SessionID == sessionId);

        /// <summary>
        /// Network discovery for a session the hub asked for: the devices of this machine's
        /// network, as the discovery link finds them, go to the hub as the session's LND data.
        /// </summary>
        private async Task StartLndAsync(string sessionId)
        {
            var devices = await GetDeviceLookup().LookupDevicesAsync(HubSettings.HubConstants.gz());
            hubService.SentinelClient.PostOutboundMessage(new MagHubShared.Messaging.Messages.SentinelMessages.LndDataMessage { RequestGuid = sessionId, LndDevices = ToLndDevices(devices.ToArray()) });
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
            var target = TraceTargets.TargetDescriptor.Parse(request.OriginalTarget, false);
            return CreateCollectorAsync(request.OriginalTarget, target.Address, target.GetHost(), request.ConfigID, TimeSpan.FromMilliseconds(request.TraceInterval),
                sessionUniqueId, request.SessionID, CollectorMode.Sentinel, null, request.SentinelUniqueID, request.SentinelID, false, 0);
        }

        private Func<IClientAlertActionEventArgs, Task> alertActionHandler;
        private Func<IClientAlertActionEventArgs, Task> alertEventHandler;

        private NetworkDeviceLookup GetDeviceLookup() => deviceLookupFactory();

        /// <summary>A device not among the known addresses.</summary>
        private bool IsUnknownDevice(DiscoveredDeviceInfoDTO device, IEnumerable<string> knownIPs) => !knownIPs.Contains(device.IPString);

        /// <summary>The devices as the hub's lookup result carries them.</summary>
        private LndDeviceInfo[] ToLndDevices(DiscoveredDeviceInfoDTO[] devices) =>
            devices.Where(d => d != null).Select(d => new LndDeviceInfo { IPAddress = d.IPString, Name = d.Name }).ToArray();
    }
}
