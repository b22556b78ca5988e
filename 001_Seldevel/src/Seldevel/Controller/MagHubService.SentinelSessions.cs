/*
 * Manages the Sentinel side of trace sessions in MagHubService. It rebuilds a session from stored
 * data plus a fresh sync, creates a new Sentinel session on request, and switches the config URL
 * the client uses when it next connects. Each handler sends its outcome back over _sentinelClient
 * as a result message, and failures go to ErrorReporter instead of being thrown to the caller.
 * Recovery runs in a fixed order: load storage, register a pending entry, request missing data,
 * wait for completion, save, then start a collector. Small context classes pair a collector with
 * its owning service so per-session callbacks can validate, route, flush and unsubscribe.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using MagHubClient;
using MagHubShared;
using MagHubShared.Messaging.Messages;
using MagHubShared.Messaging.Messages.HubMessages;
using MagHubShared.Messaging.Messages.MagnetoMessages;
using MagHubShared.Messaging.Messages.SentinelMessages;
using MagHubShared.SessionSyncState;
using Seldevel.Model;
using Seldevel.Persistence;
using Seldevel.Utils;
using App.Remoting;
using Import;
using Progress;
using Task = System.Threading.Tasks.Task;

namespace Seldevel.Controller
{
  public partial class MagHubService : IDisposable
  {
    private sealed partial class RecoverSessionContext
    {
      /// <summary>
      /// Recovers the session described by recoverRequest. It posts a CommandResultsMessage with
      /// Success true once the collector is set up, or with Success false and the serialized error
      /// if a step throws. The success result is posted before the collector starts, so an
      /// exception from StartAsync or from adding the comment produces a second, failing result
      /// with the same RequestId.
      /// </summary>
      internal async Task RecoverSessionAsync()
      {
        try
        {
          // The delegate receives every last-seen ID from the request. TraceInterval is read as
          // milliseconds, so a value of 500 becomes a half-second interval.
          var storageData = await owner._sessionRecoveryDelegateAsync(recoverRequest.OriginalTarget, recoverRequest.ConfigID, TimeSpan.FromMilliseconds(recoverRequest.TraceInterval), recoverRequest.SessionUniqueID, recoverRequest.SessionID, recoverRequest.SentinelUniqueID, recoverRequest.SentinelID, recoverRequest.LastSampleSetID, recoverRequest.LastCommentUpdateID, recoverRequest.LastRouteID, recoverRequest.LastHostUpdateID, recoverRequest.LastExceptionBundleID);

          var pendingSession = new PendingSession() { storage = storageData, request = recoverRequest };
          Console.WriteLine(HubSettings.HubConstants.oo() + recoverRequest.SessionUniqueID);
          // The pending entry is keyed by SessionID and added before the sync request is posted,
          // so it already exists when replies for this session arrive. The finally block below
          // removes it whether or not the sync succeeds.
          owner.sessionsPendingRebuild.Add(recoverRequest.SessionID, pendingSession);

          try
          {
            // A fresh ID ties this request to its SessionSyncCompletedMessage. Both starting
            // update IDs are zero, so host and route data is requested from the first update.
            var syncRequestId = GuidExtensions.NewBase32Guid();
            var connectionToken = owner._sentinelClient.GetConnectionCancellationTokenSource();
            owner._sentinelClient.PostOutboundMessage(new GetMissingSessionDataMessage()
            {
              RequestId = syncRequestId,
              SessionID = recoverRequest.SessionID,
              StartingHostUpdateId = 0,
              StartingRouteUpdateId = 0
            });

            // The wait is cancelled if the connection token is cancelled, or after ten minutes
            // through CancelAfter, whichever comes first.
            using (var cancellationSource = CancellationTokenSource.CreateLinkedTokenSource(connectionToken))
            {
              cancellationSource.CancelAfter(TimeSpan.FromMinutes(10));
              var syncResult = await owner._sentinelClient.WaitForResponse<SessionSyncCompletedMessage>(m => m.SyncRequestID == syncRequestId, false, cancellationSource.Token);

              if (!syncResult.Successful)
              {
                throw new Exception(HubSettings.HubConstants.oP() + recoverRequest.SentinelUniqueID + HubSettings.HubConstants.J() + syncResult.ErrorMessage);
              }

              Console.WriteLine(string.Format(HubSettings.HubConstants.op(), recoverRequest.SessionUniqueID, pendingSession.hosts.Count, pendingSession.routes.Count));

              // The rebuilt host set must contain a target host; without one nothing is saved and
              // recovery fails.
              if (pendingSession.hosts.TargetHost == null)
              {
                throw new Exception(HubSettings.HubConstants.oQ() + recoverRequest.SessionUniqueID + HubSettings.HubConstants.oq() + recoverRequest.SentinelUniqueID);
              }

              // Entities and hosts gathered in the pending session during the wait are saved
              // before the finally block removes the entry.
              await storageData.SaveAsync(pendingSession.entities, pendingSession.hosts, true);
              // The rebuilt session stays in the local store, as every Sentinel session does.
              await storageData.SetPersistenceModeAsync(SessionPersistenceMode.PersistLocally);
            }
          }
          finally
          {
            owner.sessionsPendingRebuild.Remove(recoverRequest.SessionID);
          }

          owner._sentinelClient.AddSessionSyncState(new SentinelSessionSyncState()
          {
            SessionID = recoverRequest.SessionID,
            OriginalTarget = recoverRequest.OriginalTarget,
            TraceInterval = recoverRequest.TraceInterval,
            TraceStatus = default(TraceStatusEnum),
            ConfigurationID = recoverRequest.ConfigID,
            SentinelID = recoverRequest.SentinelID,
            GenericPacketType = recoverRequest.GenericPacketType,
            SessionUniqueID = recoverRequest.SessionUniqueID,
            LastRouteID = recoverRequest.LastRouteID,
            ConfigurationJSON = recoverRequest.ConfigJson,
            LastCommentUpdateID = recoverRequest.LastCommentUpdateID,
            LastExceptionBundleID = recoverRequest.LastExceptionBundleID,
            LastHostUpdateID = recoverRequest.LastHostUpdateID,
            LastSampleSetID = recoverRequest.LastSampleSetID
          });
          owner.UpdateSentinelConfiguration(recoverRequest.ConfigID, recoverRequest.ConfigJson, recoverRequest.GenericPacketType);

          var collector = await owner._initializeSentinelCollectorDelegate(recoverRequest.SessionUniqueID, recoverRequest);
          collector.SetTraceInterval(TimeSpan.FromMilliseconds(recoverRequest.TraceInterval));
          await collector.ApplySettingsAsync(recoverRequest.ConfigID);

          // Advances the host registry's update counter until it reaches the last host update ID
          // from the request. If each call adds one, a registry at 3 with LastHostUpdateID 7 takes
          // four calls. A counter already at or past the target is left unchanged.
          while (collector.HostRegistry.LastUpdateNumber < recoverRequest.LastHostUpdateID)
          {
            collector.HostRegistry.GetNextUpdateNumber();
          }
          // Route numbering continues from the request's LastRouteID.
          collector.DataRegistry.LastRouteID = recoverRequest.LastRouteID;

          // Subscriptions are created before the success result is posted and before the collector
          // starts.
          var collectorSubscriptions = owner.SetupCollectorAsSentinel(collector);
          owner._sentinelClient.PostOutboundMessage(new CommandResultsMessage() { Success = true, RequestId = recoverRequest.RequestId });

          // New data is held back from the Sentinel while the collector starts and is enabled once
          // StartAsync returns. If StartAsync throws, the flag stays false.
          collectorSubscriptions.SendNewData = false;
          await collector.StartAsync();
          collectorSubscriptions.SendNewData = true;

          // Adds a comment with a UTC timestamp to the restarted collector.
          var comment = new CollectorComment();
          comment.CommentValue = HubSettings.HubConstants.oR();
          comment.DateTime = DateTime.UtcNow;
          await collector.UpdateCommentAsync(comment, CommentAction.Create);
        }
        catch (Exception ex)
        {
          // Failures from any step, including the sync wait and the collector start, end here and
          // become a failing CommandResultsMessage for the same RequestId.
          owner.ErrorReporter?.Invoke(ex);
          owner._sentinelClient.PostOutboundMessage(new CommandResultsMessage() { Success = false, MessageResultJson = owner.serializeError(ex), RequestId = recoverRequest.RequestId });
        }
      }
    }

    /// <summary>
    /// Switches the MagHub configuration URL when a Sentinel asks. The URL must parse and be in
    /// Server mode; it is then stored through _settingStorage and passed to the client with
    /// UpdateConfigUrlForNextConnect. The result starts as successful and any exception marks it
    /// failed; it is sent and awaited in every case.
    /// </summary>
    private async Task HandleSentinelChangeMaghubConfigLinkAsync(SentinelChangeMaghubConfigLink msg)
    {
        var resultMessage = new MagHubShared.Messaging.Messages.SentinelMessages.CommandResultsMessage() { Success = true, RequestId = msg.RequestId };
        
        try
        {
          //protocol check below
          if (!MagHubConfigUrl.TryParse(msg.URL, out var server))
          {
              throw new Exception(LangText.Current.MagHubServiceHandleMaghubSentinelMessageCouldNotParseServerUrl()  + msg.URL);
          }
          else if (server.Mode != MagHubConfigMode.Server)
          {
              throw new Exception(msg.URL + LangText.Current.MagHubServiceHandleMaghubSentinelMessageIsNotTheCorrectProtocol());
          }

          await _settingStorage.UseMagHubConfigUrlAsync(msg.URL);

          // The switch is logged through ErrorReporter as an exception carrying the new URL, even
          // though nothing has failed.
          ErrorReporter?.Invoke(new Exception(Seldevel.Utils.LangText.Current.MagHubServiceHandleMaghubSentinelMessageSwitchingUrlNow() + msg.URL));

          _sentinelClient.UpdateConfigUrlForNextConnect(server);
        }
        catch (Exception ex)
        {
          ErrorReporter?.Invoke(ex);
          resultMessage.Success = false;
          resultMessage.MessageResultJson = serializeError(ex);
        }

        await _sentinelClient.SendOutboundMessage(resultMessage);
    }

      /// <summary>
      /// Creates a Sentinel session from a CreateNewSessionRequestMessage. The method is async
      /// void, so each failure is caught here and answered with a refused
      /// CreateNewSessionResultMessage. If posting that refusal also throws, the error goes to
      /// HandleContextException.
      /// </summary>
      private async void HandleCreateSessionMessageAsync(CreateNewSessionRequestMessage msg)         
      {
        try
        {
          // The configuration is applied before the target is parsed, so it stays applied even if
          // the session is later refused.
          this.UpdateSentinelConfiguration(msg.ConfigID, msg.ConfigJson, msg.GenericPacketType);

          var targetDescriptor = TraceTargets.TargetDescriptor.Parse(msg.TargetDescription, false);

          // Only addresses that still need resolving go through DNS. A lookup failure is answered
          // with BadConfiguration and returns without creating a collector.
          if (Helpers.AddressValidator.NeedsResolving(targetDescriptor.Address))
          {
            try
            {
              var ip = await _dnsResolver.ResolveAddressAsync(targetDescriptor.GetHost());
              targetDescriptor.SetAddress(ip);
            }
            catch(Exception ex)
            {
                _sentinelClient?.PostOutboundMessage(new CreateNewSessionResultMessage { SessionID = msg.SessionID, RequestUniqueID = msg.RequestUniqueID, SentinelID = msg.SentinelID, SentinelUniqueID = msg.SentinelUniqueID, SessionUniqueID = msg.SessionUniqueID, MagnetoUniqueID = msg.MagnetoUniqueID, ErrorMessage = LangText.Current.MagHubServiceHandleCreateSessionMessageAsyncMessage() + targetDescriptor.GetHost() + LangText.Current.MagHubServiceHandleCreateSessionMessageAsyncCouldNotBeResolved() + ex.Message, RefusedReason = SessionRefusedReason.BadConfiguration, Successful = false });
                return;
            }
          }

          // The collector key is the session unique ID with dashes removed, so "ab-12-cd" becomes
          // "ab12cd".
          var collectorKey = msg.SessionUniqueID.Replace("-", "");
          // The collector is created in Sentinel mode with the resolved address and host, and the
          // trace interval is read as milliseconds.
          var collector = await this._createNewTraceDelegateAsync((msg.TargetDescription), targetDescriptor.Address, targetDescriptor.GetHost(), msg.ConfigID, TimeSpan.FromMilliseconds(msg.TraceInterval), collectorKey, msg.SessionID, CollectorMode.Sentinel, null, msg.SentinelUniqueID, msg.SentinelID, false, 0);

          _sentinelClient?.AddSessionSyncState( new SentinelSessionSyncState() { SentinelID = msg.SentinelID, SessionID = msg.SessionID, SessionUniqueID = msg.SessionUniqueID, OriginalTarget=msg.TargetDescription });
          _sentinelClient?.PostOutboundMessage(new CreateNewSessionResultMessage { SessionID = msg.SessionID, RequestUniqueID = msg.RequestUniqueID, SentinelUniqueID = msg.SentinelUniqueID, SentinelID = msg.SentinelID, SessionUniqueID = msg.SessionUniqueID, MagnetoUniqueID = msg.MagnetoUniqueID, TargetHostname = targetDescriptor.GetHost(), TargetIPAddress = targetDescriptor.Address.ToString(), Successful = true });
          // Data flow to the Sentinel is enabled only after the success result is posted, and only
          // if a subscription entry exists under the same dash-free key.
          if (this._sentinelCollectors.TryGetValue(collectorKey, out var collectorSubscriptions))
          {
            collectorSubscriptions.SendNewData = true;
          }
        }
        catch (Exception ex)
        {
            try
            {
              ErrorReporter?.Invoke(ex);
              _sentinelClient?.PostOutboundMessage(new CreateNewSessionResultMessage { SessionID = msg.SessionID, RequestUniqueID = msg.RequestUniqueID, SentinelID = msg.SentinelID, SentinelUniqueID = msg.SentinelUniqueID, SessionUniqueID = msg.SessionUniqueID, MagnetoUniqueID = msg.MagnetoUniqueID, ErrorMessage = ex.Message, RefusedReason = SessionRefusedReason.BadConfiguration, Successful = false });
            }
            catch (Exception ex2)
            {
              HandleContextException(ex2);
            }
        }
      }

    /// <summary>
    /// Holds a collector and its owning service for a per-session command subscription.
    /// </summary>
    private sealed class SessionCommandContext
    {
      public HostCollector collector;
      public MagHubService owner;
      public IDisposable commandSubscription;

      /// <summary>
      /// Throws while the collector has no CollectorID or no SentinelUniqueID. Otherwise it returns
      /// the same message unchanged, so it acts as a pass-through check.
      /// </summary>
      internal IMagnetoMessageForSession ValidateSessionMessage(IMagnetoMessageForSession msg)
      {
        if (string.IsNullOrEmpty(collector.CollectorID))
        {
          throw new Exception(HubSettings.HubConstants.LP());
        }
        if (string.IsNullOrEmpty(collector.SentinelUniqueID))
        {
          throw new Exception(HubSettings.HubConstants.Lp());
        }
        return msg;
      }

      internal void PostToMagnetoOutbox(IMagnetoMessageForSession msg)
      {
        owner._magnetoClient.MagnetoMessageOutboxQueue.Post(msg);
      }

      /// <summary>
      /// Neither argument is used. The subscription is disposed synchronously and an already
      /// completed task is returned.
      /// </summary>
      internal Task DisposeSubscription(HostCollector closedCollector, bool all)
      {
        commandSubscription.Dispose();
        return Task.CompletedTask;
      }
    }

    private sealed class PendingMessagesContext
    {
      public MagHubService owner;
      public HostCollector collector;

      /// <summary>
      /// Sends queued messages for the collector only when the Sentinel client exists and is
      /// connected and the collector is not closed.
      /// </summary>
      internal async Task FlushPendingMessagesAsync(bool flag)
      {
        try
        {
          if ((owner._sentinelClient?.IsConnected ?? false) && collector.Status != CollectorStatus.Closed)
          {
            await owner.SendPendingMessagesToSentinel(collector);
          }
        }
        catch (CollectorClosedException)
        {
        }
        catch (Exception ex)
        {
          // A CollectorClosedException is swallowed without being reported; any other error goes
          // to SilentErrorReporter.
          owner.SilentErrorReporter?.Invoke(ex);
        }
      }
    }

    private sealed class SessionMessageRouter
    {
      public HostCollector collector;
      public MagHubService owner;
      public AsyncMessageReceivedHandler magnetoToSentinelMessageRouter;

      /// <summary>
      /// Returns false for any message that is not an IMagnetoMessageForSession or that belongs to
      /// a different SessionID. Otherwise it forwards the message to
      /// MaghubToSentinelMessageHandlerAsync with this collector and returns true.
      /// </summary>
      internal async Task<bool> RouteMessageAsync(object msg)
      {
        var sessionMessage = msg as IMagnetoMessageForSession;
        if (sessionMessage == null || sessionMessage.SessionID != collector.SessionID)
        {
          return false;
        }

        await owner.MaghubToSentinelMessageHandlerAsync(collector, sessionMessage);
        return true;
      }

      /// <summary>
      /// The key argument is not used. The result is built from the owner, the collector and the
      /// router handler held in this context.
      /// </summary>
      internal SentinelCollectorDataAndSubscriptions CreateCollectorData(string key)
      {
        return new SentinelCollectorDataAndSubscriptions(owner, collector, magnetoToSentinelMessageRouter);
      }
    }
  }
}
