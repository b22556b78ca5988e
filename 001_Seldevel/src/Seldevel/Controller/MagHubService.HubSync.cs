/*
 * Pushes a collector's session data to the sentinel client in batches, closes the collectors of a
 * closed session, and checks the connection before each send. SynchronizeDataWithHubAsync reads
 * two sync states, one from the collector and one the client keeps for the session, and copies
 * their counters under the registry lock. It then sends exception bundles, host updates, routes,
 * sample sets and comments, in that order. Every send goes through SendBatchAsync, so a lost
 * connection throws and stops the sync partway through. After each category is sent, the client's
 * sync state is moved to the snapshot's upper bound, so the next call starts from there.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core;
using Progress;
using App.Remoting;
using Seldevel.ExceptionManagement;
using MagHubShared;
using MagHubShared.Messaging.Messages.MagnetoMessages;
using MagHubShared.Messaging.Messages.SentinelMessages;
using MagHubShared.SessionSyncState;

namespace Seldevel.Controller
{
  public partial class MagHubService : IDisposable
  {
    /// <summary>
    /// Closes every open collector whose SessionID equals the message's, awaiting each close before
    /// testing the next entry.
    /// </summary>
    private async Task ClearCollectorForAllOpenSentinelCollectorsAsync(CloseMessage closeMsg)
    {
      foreach (KeyValuePair<String, SentinelCollectorDataAndSubscriptions> scAndSub in _sentinelCollectors)
      {
        if (scAndSub.Value._collector.SessionID == closeMsg?.SessionID)
        {
          await scAndSub.Value._collector.CloseAsync(false);
        }
      }
    }
    /// <summary>
    /// Keeps only bundles whose CloudID is strictly above cloudID; for example, with IDs 4, 5 and 6
    /// and a cloudID of 5, only 6 is returned. An empty source gives an empty list, and the session
    /// is saved either way.
    /// </summary>
    private async Task<IEnumerable<ExceptionBundle>> GetExceptionBundlesAfterCloudIDAsync(HostCollector cltr, long cloudID)
    {
      IEnumerable<ExceptionBundle> allEbs = await cltr.GetExceptionBundlesAsync();
      List<ExceptionBundle> ebsFiltered = new List<ExceptionBundle>();

      if (allEbs.Any())
      {
        ebsFiltered = allEbs.Where(x => x.CloudID > cloudID).ToList();
      }

      // Called after the filter has been materialized with ToList, since the filtered list is
      // returned afterwards.
      // The storage is the collector's stored session: it keeps what the collector holds.
      await cltr.Session.SaveAsync(cltr.DataRegistry, cltr.HostRegistry, false);

      return ebsFiltered;
    }

    public async Task SendBatchAsync(BatchUpdateMessage msg)
    {
      // A null client also throws; the ?. operator lets the message be built with an empty ID
      // instead of failing while it is built.
      if(_sentinelClient == null || !_sentinelClient.IsConnected)
      {
        throw new CollectorClosedException(HubSettings.HubConstants.LQ() + _sentinelClient?.SentinelUniqueID + HubSettings.HubConstants.Lq());
      }

      await _sentinelClient.SendOutboundMessage(msg);
    }

    private async Task SynchronizeDataWithHubAsync(HostCollector cltr)
    {
      if (cltr.Status == CollectorStatus.Closed)
      {
        return;
      }

      long sessionId = cltr.SessionID;

      // The counters named hub below come from this collector state, and the others from the state
      // the client holds for the session.
      var sentinelSyncState = await cltr.GetSyncStateAsync();

      var clientSyncState = _sentinelClient.GetSyncStateForSession(sessionId);

      if (IsHubSyncStateAheadOfLocalSyncState(sentinelSyncState, clientSyncState))
      {
        // When the client's state is judged ahead of the collector's, the collector takes it over,
        // and its state is read again so the snapshot below reflects it.
        await cltr.ApplySyncStateAsync(clientSyncState);
        sentinelSyncState = await cltr.GetSyncStateAsync();
      }

      long hubExceptionBundleId, exceptionBundleId;
      long hubHostId, hostId;
      long hubRouteId, routeId;
      long hubSampleSetId, sampleSetId;
      long commentUpdateId, commentUpdateIdUpperBound;

      // The lock covers only the copying of the counters; data added after this point lies past
      // the snapshot's upper bounds and is left for the next sync.
      using (await cltr.DataRegistry.AcquireDisposableLockAsync(HubSettings.HubConstants.LR()))
      {
        hubExceptionBundleId = sentinelSyncState.LastExceptionBundleID;
        exceptionBundleId = clientSyncState.LastExceptionBundleID;

        hubHostId = sentinelSyncState.LastHostUpdateID;
        hostId = clientSyncState.LastHostUpdateID;

        hubRouteId = sentinelSyncState.LastRouteID;
        routeId = clientSyncState.LastRouteID;

        hubSampleSetId = sentinelSyncState.LastSampleSetID;
        sampleSetId = clientSyncState.LastSampleSetID;

        commentUpdateId = clientSyncState.LastCommentUpdateID;
        commentUpdateIdUpperBound = sentinelSyncState.LastCommentUpdateID;
      }

      if (hubExceptionBundleId > exceptionBundleId) // hub has exception bundles
      {
        var newExceptionBundles = await GetExceptionBundlesAfterCloudIDAsync(cltr, exceptionBundleId);

        foreach (var ebx in newExceptionBundles)
        {
          var ebMsgData = ebx.ToExceptionBundleMessageData();

          if (ebMsgData.ObjectID > hubExceptionBundleId) // sanity test, protect roll-over
            continue;

          // The client state is advanced per bundle once it is sent, so a failed send leaves it
          // before the bundle, which the next sync sends again.
          await SendBatchAsync(new BatchUpdateMessage()
          {
            SessionID = sessionId,
            ExceptionBundles = new[] { ebMsgData }
          });
          clientSyncState.LastExceptionBundleID = ebMsgData.ObjectID;
        }

        // Set to the snapshot bound even when bundles were skipped by the check above.
        clientSyncState.LastExceptionBundleID = hubExceptionBundleId;
      }

      if (hubHostId > hostId) // hub has host records
      {
        var hosts = cltr.HostRegistry.GetHostsCopyAfterUpdateNumber(hostId);

        // With no hosts nothing is sent, yet LastHostUpdateID still moves to hubHostId.
        if(hosts.Length != 0)
        {
          await SendBatchAsync(new BatchUpdateMessage()
          {
            SessionID = sessionId,
            HostUpdates = hosts.Select(h => h.ToHostMessageData()).ToArray(),
          });
        }

        clientSyncState.LastHostUpdateID = hubHostId;
      }

      if (hubRouteId > routeId) // hub has routes
      {
        while (true)
        {
          var routesBatch = await cltr.GetRoutesAsync(routeId, hubRouteId, batchSize: 50);

          if (!routesBatch.Any())
            break;

          await SendBatchAsync(new BatchUpdateMessage()
          {
            SessionID = sessionId,
            NewRoutes = routesBatch.Select(r => r.ToRouteMessageData()).ToArray()
          });

          // The lower bound moves to the largest ObjectID sent; for example, starting at routeId
          // 100 with hubRouteId 230, a batch ending at 150 makes the next request start at 150.
          // The loop stops once a batch reaches 230 or comes back empty.
          clientSyncState.LastRouteID = routeId = routesBatch.Max(r => r.ObjectID);
          if (routeId >= hubRouteId)
            break;
        }

        clientSyncState.LastRouteID = hubRouteId;
      }

      if (hubSampleSetId > sampleSetId) // hub has samples
      {
        while (true)
        {
          // The lower bound is read from the client state and moves forward because
          // LastSampleSetID is advanced after every batch; the upper bound is the locked snapshot.
          var sampleSetsBatch = await cltr.GetSampleSetsAsync(clientSyncState.LastSampleSetID, hubSampleSetId, batchSize: 50);

          if (!sampleSetsBatch.Any())
            break;

          await SendBatchAsync(new BatchUpdateMessage()
          {
            SessionID = sessionId,
            NewSampleSets = sampleSetsBatch.Select(ss => ss.ToSampleSetMessageData()).ToArray()
          });

          // Sample sets are tracked by SampleTime ticks, so the value compared with hubSampleSetId
          // is the latest tick sent, not an object ID.
          clientSyncState.LastSampleSetID = sampleSetId = sampleSetsBatch.Max(ss => ss.SampleTime.Ticks);
          if (sampleSetId >= hubSampleSetId)
            break;
        }

        clientSyncState.LastSampleSetID = hubSampleSetId;
      }

      if (commentUpdateIdUpperBound > commentUpdateId) // hub has comments 
      {
        // Only comments with a CommentID up to the snapshot bound are sent, so those added after
        // the snapshot wait for the next sync.
        var cmts = (await cltr.GetCommentsAfterAsync(commentUpdateId)).Where((c) => c.CommentID <= commentUpdateIdUpperBound);
        if (cmts.Count() > 0)
        {
          // fill batch object and send out
          await SendBatchAsync(new BatchUpdateMessage()
          {
            SessionID = sessionId,
            CommentUpdates = cmts.Select(c => c.ToCommentMessageData()).ToArray()
          });
        }
        // Advanced even when no comment passed the filter and nothing was sent.
        clientSyncState.LastCommentUpdateID = commentUpdateIdUpperBound;
      }
    }
  }
}
