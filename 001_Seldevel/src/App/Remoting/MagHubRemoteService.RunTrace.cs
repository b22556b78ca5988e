using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Nito.AsyncEx;
using Remoting;
using Seldevel.Controller;
using Seldevel.Persistence;
using MagHubShared.Messaging.Messages.MagnetoMessages;
using MagHubShared.Messaging.Messages.SentinelMessages;
using App.Events;

namespace App.Remoting
{
    public partial class MagHubRemoteService : RemotableService, IPingServer, IPingServerSettings, IDisposable
    {
        public async Task<string> RunTrace(string corAccountId, string magnetoId, string host, TimeSpan traceInterval, string teamGuid, long sessionID, long sentinelID, string requestId)
        {
            // Traces for the same corAccountId run one at a time; different accounts proceed in
            // parallel. One lock is created per account on first use.
            using (await sessionLocks.GetOrAdd(corAccountId, key => new AsyncLock()).LockAsync())
            {
                if (!GetLicenseProvider()().IsCloudConnectEnabled())
                    throw new Exception(HubSettings.HubConstants.pV());

                if (hubService.MagnetoClient == null)
                    throw new Exception(HubSettings.HubConstants.pv());

                var requestUniqueId = Seldevel.Utils.GuidExtensions.NewBase32Guid();

                // A zero interval means "use the default", and the result must still be at least
                // one second.
                if (traceInterval == default(TimeSpan))
                    traceInterval = GetDefaultTraceInterval();

                if (traceInterval < TimeSpan.FromSeconds(1))
                    throw new CloudConnectException(HubSettings.HubConstants.Nq());

                var config = GetSettingStorage().GetServerConfiguration(teamGuid);
                // TraceInterval is rounded up to whole milliseconds, e.g. 1.0004 s becomes 1001.
                var newSessionMessage = new CreateNewSessionMessage()
                {
                    SessionUniqueId = corAccountId,
                    SessionID = sessionID,
                    SentinelID = sentinelID,
                    RequestUniqueID = requestUniqueId,
                    MagnetoUniqueID = hubService.MagnetoClient.MagnetoUniqueID,
                    ConfigID = teamGuid,
                    ConfigJson = config.Serialize(),
                    GenericPacketType = PacketGenResolver.GetGenericPacketType(CollectorPool.PacketGenInfos, config.Engine.PingTypeID),
                    TargetDescription = host,
                    TraceInterval = (uint)Math.Ceiling(traceInterval.TotalMilliseconds),
                    TargetCloudConnectAccountId = magnetoId,
                };

                var localState = await migrationRunner.CreateSessionAsync(newSessionMessage.SessionUniqueId, newSessionMessage.TargetDescription, newSessionMessage.MagnetoUniqueID, requestId, sentinelID, sessionID, CollectorMode.PersistAndStream, false, false, sessionID);
                CreateNewSessionResultMessage createSessionResult;
                try
                {
                    // The reply must match both the sentinel and this call's fresh request id, so
                    // a late reply to an earlier request is not taken for this one. The hub has 10
                    // seconds to answer.
                    using var replyTimeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
                    createSessionResult = await hubService.MagnetoClient.SendMessageWithExpectedResponse<CreateNewSessionResultMessage>(replyTimeout.Token, newSessionMessage, m => m.SentinelID == sentinelID && m.RequestUniqueID == requestUniqueId, true);
                }
                catch (OperationCanceledException)
                {
                    // Callers see the expired wait as a timeout, not a cancellation.
                    throw new TimeoutException(HubSettings.HubConstants.pW());
                }

                if (!createSessionResult.Successful)
                {
                    // Listeners are told about the refusal before the exception is thrown.
                    var refusedArgs = new SessionRefusedArgs()
                    {
                        SentinelID = sentinelID,
                        SessionID = createSessionResult.SessionID,
                        Reason = createSessionResult.RefusedReason,
                        Message = createSessionResult.ErrorMessage,
                        SessionLimit = createSessionResult.SessionLimit
                    };
                    if (createSessionResult.RefusedReason == SessionRefusedReason.UnlicensedTool)
                    {
                        // For an unlicensed tool, the hub's error is wrapped in a display string.
                        refusedArgs.Message = MagHubShared.ClientDisplayStringHelpers.AgentStartTraceError(createSessionResult.ErrorMessage);
                    }
                    sessionRefused?.Invoke(refusedArgs);
                    throw new CloudConnectException(createSessionResult.ErrorMessage);
                }

                var cloudSession = await StartCollectorAsync(CollectorMode.PersistAndStream, newSessionMessage.SessionUniqueId, sessionID, newSessionMessage.MagnetoUniqueID, createSessionResult.SentinelUniqueID, newSessionMessage.SentinelID, null);
                await localState.SetPersistenceModeAsync(SessionPersistenceMode.PersistLocally);
                cloudSession.SetSessionKey(localState.GetKey());
                await cloudSession.AttachSessionAsync(localState);
                // IPAddress.Parse throws if the hub returns no address or an unparsable one.
                await cloudSession.SetTargetAsync(host, IPAddress.Parse(createSessionResult.TargetIPAddress), createSessionResult.TargetHostname);
                await cloudSession.ApplySettingsAsync(teamGuid);
                var mode = (DynamicDnsMode)GetSettingStorage().GetServerSettings().DynamicDnsSettings.UpdateMode;
                await localState.SetDynamicDnsModeAsync(mode);
                await cloudSession.StartAsync();
                await SaveSquadSessionAsync(cloudSession);
                return cloudSession.CollectorID;
            }
        }
    }
}
