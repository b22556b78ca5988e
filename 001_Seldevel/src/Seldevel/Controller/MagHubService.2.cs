using Newtonsoft.Json;
using Nito.AsyncEx;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reactive.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using MagHubShared;
using MagHubShared.SessionSyncState;
using MagHubShared.Messaging.Messages.HubMessages;
using MagHubShared.Messaging.Messages.MagnetoMessages;
using MagHubShared.Messaging.Messages.SentinelMessages;
using Seldevel.ExceptionManagement;
using Seldevel.PacketGenerator;
using Seldevel.Settings;
using MagHubClient;
using Seldevel.Model;
using A;
using App.Events;
using App.Remoting;
using Core;
using Progress;

namespace Seldevel.Controller
{
	public partial class MagHubService : IDisposable
	{
		private async void HandleUpdateVersionMessage(VersionUpdateMessage msg)
		{
			// new Version throws on a malformed version string, and these parses run outside the
			// try.
			var asVersion = new Version(BuildInfo.AssemblyVersion);
			if (msg.MagnetoVersion != null)
			{
				var magnetoToUpdate = new Version(msg.MagnetoVersion);
				// Only a strictly newer version triggers an update. Null, equal or older versions
				// do nothing.
				if (magnetoToUpdate > asVersion)
				{
					try
					{
						var bytes = await GetVersionInstallerBytes(BuildInfo.PlatformID, msg.MagnetoVersion);

						var updater = new RemotingProxyWrapper<IUpdateWork>("IpcUpdateInstaller");
						await updater.UseProxyAsync(updaterU =>
						{
							if (updaterU == null)
							{
								HandleContextException(new ApplicationException("updater not available"));
								return;
							}
							updaterU.UpdateToVersion(bytes);
						})();
					}
					catch(Exception ex)
					{
						// Download and install failures are reported and not thrown, since nothing
						// awaits this method.
						HandleContextException(new Exception("unable to update application to latest version", ex));
						return;
					}
				}
			}
		}

		private async Task<byte[]> GetVersionInstallerBytes(int platform, string version = "")
		{
			var sentinelClient = new SentinelUpdateClient("____SELDEVEL_KEY____");
			var client = new UpdateClient(sentinelClient, BuildInfo.MagHubAccessToken(), BuildInfo.MagHubHost());
			var res = await client.GetVersionInstallerBytesAsync(platform, version);
			// An unsuccessful result throws, with the server's error message appended to the
			// constant prefix.
			if (!res.Success)
				throw new Exception( HubSettings.HubConstants.GK() + res.ErrorMessage);
			return res.bytes;
		}

		/// <summary>
		/// The whole read, modify and save runs under one lock on the settings object. A failed
		/// deserialize of an existing config throws. A failed deserialize of a new one is reported,
		/// keeps configID as its ID, and is still added.
		/// </summary>
		public ServerConfiguration UpdateSentinelConfiguration(string configID, string configJson, string genericPacketType)
		{
			ServerConfiguration serverConfig = null;
			var serverConfiguration = _sentinelSettingStorage.GetServerSettings();
			lock (serverConfiguration)
			{
				serverConfig = serverConfiguration.Configurations.FirstOrDefault(cfg => (cfg.ID == configID));
				if (serverConfig != null)
				{
					SettingsBase.DeserializeInto(configJson, serverConfig);
				}
				else
				{
					serverConfig = new ServerConfiguration();
					try
					{
						SettingsBase.DeserializeInto(configJson, serverConfig);
					}
					catch(Exception ex)
					{
						serverConfig.ID = configID;
						HandleContextException(ex);
					}
					serverConfiguration.Configurations.Add(serverConfig);
				}

				// A ping type that no known packet generator has is replaced by the one resolved
				// for genericPacketType before saving.
				if (!_packetGenInfos.Any(pg => (pg.ID == serverConfig.Engine.PingTypeID)))
				{
					var googlePing = PacketGenResolver.a(_packetGenInfos, genericPacketType);
					serverConfig.Engine.PingTypeID = googlePing;
				}

				_sentinelSettingStorage.SaveServerSettings(serverConfiguration);
			}
			return serverConfig;
		}

		private void HandleLndRequestMessage(LndRequestMessage arg)
		{
			var acceptedMsg = new MagHubShared.Messaging.Messages.SentinelMessages.LndRequestAcceptedMessage()
			{
				RequestGuid = arg.RequestGuid,
				MagnetoUniqueID = arg.MagnetoUniqueID
			};
			// Acceptance is posted before the handler runs. A missing client or handler is
			// skipped.
			SentinelClient?.PostOutboundMessage(acceptedMsg);
			lndRequestHandler?.Invoke(arg);

		}

		private void HandleLndStopMessage(LndStopMessage arg)
		{
			dir?.Invoke(arg);
		}

		private void HandleAdminSessionMessage(AdminSessionAppropriationMessage arg)
		{
			// Only the pair -1/-1 is ignored. A single -1 still passes.
			if (arg.SentinelID == -1 && arg.SessionID == -1)
				return;

			adminSessionAppropriatedHandler?.Invoke(arg);
		}

		private void HandleBetaEndedMessage(BetaEndedMessage msg)
		{
			betaEndedHandler?.Invoke(msg);
		}

		private void HandleDeactivateClientMessage(DeactivateClientMessage msg)
		{
			cloudConnectDeactivatedHandler?.Invoke(new CloudConnectDeactivatedArgs()
			{
				ShouldUninstall = msg.ShouldUninstall,
			});
		}

	
		
		private async Task HandleSidekickTargetLookupMessage(SidekickTargetLookupMessage args)
		{
			var ip = await DiagnosticNetworkTests.ResolveIPByNetbios(args.Target);
			var res = new SidekickLookupCompleteMessage() 
			{ 
				LookupID = args.LookupID,
				Target = ip
			};
			_magnetoClient.PostOutboundMessage(res);
		}

		private void HandleMagHubNotificationMessage(NotificationMessage msg)
		{
			// Only account updates are handled. Other notification types are ignored.
			if(msg.Type == NotificationMessage.CloudConnectAccountUpdated)
			{
				cloudConnectAccountUpdatedHandler?.Invoke();
				AsyncTaskRunner.A(UpdateSentinelInfosCache(), ErrorReporter);
			}
		}

		#region sentinel session recovery

		class PendingSession
		{
			internal readonly EntityCollection entities = new EntityCollection(null);
			internal Hosts hosts = new Hosts(null);
			internal SessionData storage;
			internal SentinelRecoverSessionsMessage request;
		}

		private async Task HandleSentinelSessionRecoverBatchHandlerAsync(BatchUpdateMessage msg)
		{
			// a scoped context is needed here because the subscribers below will dispose the context after a NotifyBatch
			using (var storage = new DataStorage())
			{
				var pendingSession = new PendingSession()
				{
					storage = DataStorageFactory.CreateSessionDataStorage(storage.DataPath, storage.InstanceID),
					request = msg.RecoverRouteMessageTemplate.RecoverRouteMessageSpec,
				};

				pendingSession.hosts = pendingSession.storage.Hosts;

				// Only EverythingAboutTheSession turns packet sending on. Any other value besides
				// OnlyNewSamples throws before any records are synced.
				switch (pendingSession.request.RecoveryQ)
				{
					case SessionRecoveryQ.EverythingAboutTheSession:
						_magnetoClient.SendPackets = true;
						break;

					case SessionRecoveryQ.OnlyNewSamples:
						break;

					default:
						throw new Exception(HubSettings.HubConstants.GL() + pendingSession.request.RecoveryQ.ToString());
				}

				// The count starts from the records the incoming batch already processed, and both
				// sync steps add to it.
				long recoveredRecords = msg.RecordsProcessed;

				// The hosts-only copy is routed before the recovery template, so hosts exist
				// locally when the template is handled.
				var routedMessages = new List<object>() { BatchUpdateMessage.CreateCopyWithOnlyHosts(msg) };
				routedMessages.Add(msg.RecoverRouteMessageTemplate);

				recoveredRecords += await SentinelSessionRecoveryHostRouteSyncAsync(pendingSession, routedMessages);

				bool tooBig = false;

				// The threshold is half the batch buffer, using integer division. With a buffer of
				// 1001 it is 500 records. Reaching it after either sync step makes the reply a
				// RecoverRouteResponse rather than a completion message.
				if (recoveredRecords >= MagnetoClient.BatchBufferSize / 2)
				{
					tooBig = true;
				}

				var lastID = await SentinelSessionRecoveryHostRouteSyncAsync(pendingSession, pendingSession.entities);

				recoveredRecords += lastID;

				if (recoveredRecords >= MagnetoClient.BatchBufferSize / 2)
				{
					tooBig = true;
				}

				pendingSession.entities.ClearNewIDs();

				if (tooBig)
				{
					_magnetoClient.SendOutboundMessage(BatchUpdateMessage.RecoverRouteResponse);
				}
				else
				{
					_magnetoClient.SendOutboundMessage(new SentinelRecoverSessionCompleteMessage() { LastID = lastID });
				}
			}
		}

		/// <summary>
		/// Returns 0 when the sync produced no most recent sample set. Otherwise it polls once a
		/// second, with a fresh DataStorage each time, until that sample set is stored, then sums
		/// RecordsAffected of the entities from that ID on. The wait has no time limit and blocks
		/// the calling thread.
		/// </summary>
		private async Task<long> SentinelSessionRecoveryHostRouteSyncAsync(PendingSession pendingSession, object msg)
		{
			var sync = await _magnetoClient.HandleGenericMessageReceivedAsync(null, (BaseEntity)msg, pendingSession.storage, pendingSession.entities);

			//because this is most likely a delayed routing sync for a session that no longer has any samples ...
			if (sync.MostRecent == null)
				return 0;

			var lastID = sync.MostRecent.SampleSet.SampleSetID;

			//now we really need to be certain that all of the related samples data has really been written ...
			//this really is not optimal code at all as it will hammer the DB pretty hard on every ... but it's a start ...
			while (true)
			{
				using (var tmpStorage = new DataStorage())
				{
					if (tmpStorage.SampleSetExists(lastID))
					{
						break;
					}
					else
					{
						Task.Delay(TimeSpan.FromSeconds(1)).Wait();
					}
				}
			}

			return pendingSession.entities.AsEnumerable(lastID).Sum(baseEntity => baseEntity.RecordsAffected);
		}

		/// <summary>
		/// Returns a completed task at once. The recovery runs on the thread pool, so its
		/// exceptions never reach the caller.
		/// </summary>
		private Task RecoverSessionsMessageHandlerAsync(SentinelRecoverSessionsMessage recoverRequest)
		{
			Task.Run(async () =>
			{
				// the recover sessions messages works as follows 
				// 1) host is online and send SentinelRecoverSessionsMessage to the Sentinel
				// 2) we wrap up the message in a special batch message ... it will be sent out at the begining of the next NotifyBatchAsync event from Collector 1 - because we have is_recovery set to true !!
				// 3) the batch update message handler on the Hub side will recover the session to the host and set the session state to session.local ... 

				var sentinelRouteStreamNameString = _settingStorage.GetSettingString(MagneticsSettingsKey.NewSessionJsonRouteStreamName);
				if (sentinelRouteStreamNameString == BuildInfo.NewSessionJsonRouteStreamName)
				{
					return;
				}

				var clstrs = await _magnetoClient.GetCollectors();
				// Throws when there are no collectors. Only the first one is used.
				var cltr = clstrs.Take(1).ToArray()[0];

				await cltr.SPInternalSetupSession(recoverRequest.MagnetoSessionDisplayID, recoverRequest.ID);
				BatchUpdateMessage startRecovery = cltr.DataStorageAccessInternal
					(() => BatchUpdateMessage.RecoverRoute(recoverRequest, cltr.h()), tag: "startRecovery_e9cb19");

				await this.SendBatchAsync(startRecovery);
			});
			return Task.CompletedTask;
		}

		private async Task SentinelChangeMaghubConfigLinkAsync(SentinelChangeMaghubConfigLink msg)
		{
			var sentinelRouteStreamName = _settingStorage.GetSettingString(MagneticsSettingsKey.NewSessionJsonRouteStreamName);
			// One-shot: once the stored name equals the build's name, later messages do nothing.
			if (sentinelRouteStreamName == BuildInfo.NewSessionJsonRouteStreamName)
				return;

			_settingStorage.SaveSetting(MagneticsSettingsKey.NewSessionJsonRouteStreamName, BuildInfo.NewSessionJsonRouteStreamName);

			// reset maghub client config because it was created to change hubs, on a one-shot basis
			AsyncTaskRunner.A(ConfigureConfigurator(true), HandleContextException);
		}

		#endregion

		private async void CreateNewSessionMessageHandler(CreateNewSessionRequestMessage msg)
		{
			// The response is always posted, with Success or an ErrorMessage. On success the batch
			// is posted first.
			var resp = new CreateNewSessionResponseMessage() { ReplyGuid = msg.ReplyGuid, };
			var collectors = await _magnetoClient.GetCollectors();
			var cltr = collectors?.FirstOrDefault();
			if (cltr != null)
			{
				var sesh = await cltr.SPInternalSetupSession("test mode", "server device ID");
				await (await cltr.SPInternalHost("127.0.0.1")).LinkSession(sesh.SessionID);
				resp.Success = true;
				cltr.h().AddRouteID(DateTime.Now.Ticks, sesh.SessionID);
				var entities = cltr.CommitDataStorageAccessInternal(tag: "CreateNewSessionMessageHandler_41edad");

				await SendBatchAsync(BatchUpdateMessage.CreateFromEntities(entities));
			}
			else
			{
				resp.ErrorMessage = HubSettings.HubConstants.GX();
			}
			_magnetoClient.PostOutboundMessage(resp);
		}

		public void SetupCollectorAsMagneto(HostCollector cltr)
		{
			if (_magnetoClient == null)
				throw new Exception(HubSettings.HubConstants.Gv());

			// Each collector command goes to the outbox. Subscriber errors go to
			// HandleContextException.
			var commandSubscription = cltr.R()
				.Select(cmd => cmd)
				.SubscribeHandleExceptions(cmd => _magnetoClient.MagnetoMessageOutboxQueue.Post(cmd), HandleContextException);

			// the command subscription ends when the collector closes
			cltr.A((collector, allCollectorsClosing) =>
			{
				commandSubscription?.Dispose();
				return Task.CompletedTask;
			});
		}

		/// <summary>
		/// Read, increment and save happen under one lock, and the value returned is the saved one:
		/// a stored 41 becomes 42 and 42 is returned. The lock only serializes callers that receive
		/// the same settings object.
		/// </summary>
		private long GetNextSentinelExceptionBundleID()
		{
			var settings = _settingStorage.GetMagHubClientSettings();
			long exceptionBundleID;
			lock (settings)
			{
				var s = settings;
				exceptionBundleID = s.LastSentinelExceptionBundleID;
				s.LastSentinelExceptionBundleID = exceptionBundleID + 1;
				_settingStorage.SaveMagHubClientSettings(settings);
				exceptionBundleID = settings.LastSentinelExceptionBundleID;
			}
			return exceptionBundleID;
		}


		public class SentinelCollectorDataAndSubscriptions : IDisposable
		{
			internal HostCollector _collector;
			private IDisposable _newDataAvailableSubscription;
			private MagHubService _magHubService;
			
			internal MagHubClient.AsyncMessageReceivedHandler _magnetoSessionCommandHandler;

			internal SentinelCollectorDataAndSubscriptions(MagHubService magHubService, HostCollector collector, 
				MagHubClient.AsyncMessageReceivedHandler magnetoSessionCommandHandler)
			{
				_magHubService = magHubService;
				_collector = collector;
				_collector.A(OnContextException);
				_magnetoSessionCommandHandler = magnetoSessionCommandHandler;
			}

			/// <summary>
			/// Setting the current value does nothing. False disposes the link. True creates a
			/// fresh ActionBlock each time and links it.
			/// </summary>
			internal bool SendNewData
			{
				get => _newDataAvailableSubscription != null;
				set
				{
					if(SendNewData != value)
					{
						if(!value)
						{
							_newDataAvailableSubscription?.Dispose();
							_newDataAvailableSubscription = null;
							return;
						}
						var newDataQueue = _magHubService.GetSentinelStream(_collector);
						_newDataAvailableSubscription = _collector.aEP.LinkTo(newDataQueue);
					}
				}
			}

			/// <summary>
			/// Every exception takes a new CloudID. It is sent at once when the client is
			/// connected. Otherwise it is stored with the collector under that ID, and this thread
			/// blocks until the store completes.
			/// </summary>
			internal void OnContextException(Exception ex)
			{
				_magHubService.SilentErrorReporter?.Invoke(ex);
				if (_magHubService._sentinelClient != null)
				{
					var exceptionBundle = _magHubService.CreateBundleFromException(ex);
					exceptionBundle.CloudID = _magHubService.GetNextSentinelExceptionBundleID();
					if (_magHubService._sentinelClient.IsConnected)
						_magHubService._sentinelClient?.SendOutboundMessage(MessageMapper.ToExceptionBundleMessageData(exceptionBundle));
					else
						_collector.h().A(exceptionBundle.CloudID, exceptionBundle).GetAwaiter().GetResult();
				}
			}

			/// <summary>
			/// Stops reporting first, then unlinks the data stream and drops the handler.
			/// </summary>
			public void Dispose()
			{
				_collector.a(OnContextException);
				SendNewData = false;
				_magnetoSessionCommandHandler = null;
			}
		}


		/// <summary>
		/// Throws when there is no sentinel client. Any earlier entry for the same key is disposed
		/// before the new router is subscribed.
		/// </summary>
		public SentinelCollectorDataAndSubscriptions SetupCollectorAsSentinel(HostCollector cltr)
		{
			if (_sentinelClient == null)
				throw new Exception(HubSettings.HubConstants.GW());

			if (_sentinelCollectors.TryRemove(cltr.B(), out var sentinelCollectorDataAndSubscription))
			{
				sentinelCollectorDataAndSubscription.Dispose();
			}


			cltr.a(this.OnCollectorClosedAsync);

			cltr.A(this.OnCollectorClosedAsync);

			AsyncMessageReceivedHandler magnetoToSentinelMessageRouter = null;
			magnetoToSentinelMessageRouter = async (sentinelReceivedMsg) =>
			{
				// Session messages are checked before batches. Any other message type throws
				// NotSupportedException out of the event handler.
				if (sentinelReceivedMsg is IMagnetoMessageForSession)
				{
					await MaghubToSentinelMessageHandlerAsync(cltr, (IMagnetoMessageForSession)sentinelReceivedMsg);
				}
				else if (sentinelReceivedMsg is BatchUpdateMessage)
				{
					var batch = ((BatchUpdateMessage)sentinelReceivedMsg);
					await MaghubToMagnetoMessageHandlerAsync(cltr, batch);
				}
				else
				{
					throw new NotSupportedException(HubSettings.HubConstants.GY() + sentinelReceivedMsg.GetType().ToString() + HubSettings.HubConstants.GZ());
				}
			};
			_sentinelClient.MessageReceivedAsync += magnetoToSentinelMessageRouter;

			return _sentinelCollectors.GetOrAdd(cltr.B(), (cltrID) =>
			{
				return new SentinelCollectorDataAndSubscriptions(this, cltr, magnetoToSentinelMessageRouter);
			});
		}

		/// <summary>
		/// The handler must come off MessageReceivedAsync before Dispose runs, because Dispose sets
		/// _magnetoSessionCommandHandler to null and the unsubscribe would then remove nothing.
		/// </summary>
		private Task OnCollectorClosedAsync(HostCollector collector, bool allCollectorsClosing)
		{
			if (_sentinelCollectors.TryRemove(collector.B(), out var sentinelCollectorDataAndSubscription))
			{
				/// take the registered MessageReceivedAsync subscription off ....
				_sentinelClient.MessageReceivedAsync -= sentinelCollectorDataAndSubscription._magnetoSessionCommandHandler;
				sentinelCollectorDataAndSubscription?.Dispose();
			}
			return Task.CompletedTask;
		}

		/// <summary>
		/// Every failure here is reported through HandleContextException and never rethrown.
		/// </summary>
		private async Task OnSentinelSessionClosedAsync(CloseMessage closeMsg)
		{
			try
			{
				var sessionMsg = _settingStorage.GetSettingBool(MagneticsSettingsKey.MinimizeCollectorsSetting) ?
					"IN EFFECT (sending ONLY The Hub session report) during session ID: " + closeMsg.SessionID :
					"DISABLED (sending complete New Session report) during session ID: " + closeMsg.SessionID;
				if (_settingStorage.ExceptionLoggingEnabled)
					HandleContextException(new Exception("NewSession mode is: " + sessionMsg,
						new Exception("Important functions will likely be unavailable when in this state")));

				// handles comments and ...
				await _sentinelClient.SendNewSessionReportAsync(closeMsg);


				if (closeMsg.MagnetoSessionID != null)
				{
					try
					{
					// remove the files that have zero length ...
					var magnetoCapturePath = _settingStorage.GetPathsSettings().CapturedDataPath;
					// Empty .svl files whose name begins with the session ID are removed from all
					// subfolders. Any error while doing so is ignored.
					new DirectoryInfo(magnetoCapturePath).EnumerateFiles(closeMsg.MagnetoSessionID + "*.svl", SearchOption.AllDirectories)
						.Where(fi => fi.Length <= 0).ForEach(fi => fi.Delete());
					} catch { } ///don't care if it doesn't succeed

					// only delete if it's an internal recovery 
					using (var entities = new EntityCollection(null))
					{
						var defaultSession = entities.Sessions[closeMsg.MagnetoSessionID];
						var extSessionData = defaultSession.AnnotationsAndUnits.Where(au => au.Annotation == closeMsg.SessionID);
						// The session is deleted, and the hub asked to reboot recovery, only when
						// it has an annotation equal to the closed session ID.
						if ((defaultSession != null) && extSessionData.Any())
						{
							await Task.Run(() => entities.DeleteFromClause(defaultSession, true));
							var hubSentinelSessionService = _sentinelClient.BuildSentinelHubSessionServiceProxy();
							await hubSentinelSessionService((s) => s.RebootSessionRecovery(_sentinelClient.Settings.MagnetoUniqueID, (long)closeMsg.MagnetoSessionDisplayID));
						}
					}
				}
				else
				{
						HandleContextException(new Exception("Session sync management: closeMsg.MagnetoSessionID was null"));
				}

			}
			catch (Exception ex)
			{
				HandleContextException(ex);
			}
		}

		private async Task<IEnumerable<ExceptionBundle>> GetExceptionBundlesAfterCloudIDAsync(HostCollector cltr, long cloudID)
		{
			var exceptionBundles = cltr.CommitDataStorageAccessInternal(s => s.Hosts.GetExceptionBundlesAfterID(cloudID), tag: "GetExceptionBundlesAfterCloudIDAsync_af10e8");
			return exceptionBundles;
		}

		/// <summary>
		/// True if the hub is ahead on any one of the six counters, even when the local side is
		/// ahead on the others. Local route 10 and hub route 12 give true. Equal counters give
		/// false.
		/// </summary>
		public bool IsHubSyncStateAheadOfLocalSyncState(SentinelSessionSyncState localSyncState, SentinelSessionSyncState hubSyncState)
		{
			return
				localSyncState.LastSampleSetID < hubSyncState.LastSampleSetID ||
				localSyncState.LastRouteID < hubSyncState.LastRouteID ||
				localSyncState.LastHostUpdateID < hubSyncState.LastHostUpdateID ||
				localSyncState.LastCommentUpdateID < hubSyncState.LastCommentUpdateID ||
				localSyncState.LastConfigUpdateID < hubSyncState.LastConfigUpdateID ||
				localSyncState.LastExceptionBundleID < hubSyncState.LastExceptionBundleID;
		}

		private async Task SendBatchAsync(BatchUpdateMessage msg)
		{
			_magnetoClient.PostOutboundMessage(msg);
		}

		/// <summary>
		/// A sync state message is built from the highest route ID that is at or past the stored
		/// LastRouteID and not yet in SentRoutes. With no stored state the value is 0, so a full
		/// state is built.
		/// </summary>
		private async Task SendPendingMessagesToSentinel(HostCollector cltr)
		{
			// account for time taking between post batch and the subscribe to here
			var sessionHostID = cltr.CurrentSession.Host.HostID;
			var settings = _settingStorage.GetMagHubClientSettings();
			var sel = settings.SentinelSyncStateLookup[sessionHostID];

			/// this could all still be empty in the case that no samples were captured ...
			var maxUnsentRouteId = sel == null ? 0 :
				cltr.h().RouteIDs.OrderBy(r => r).Where(route => route.ID >= sel.LastRouteID
					&& sel.SentRoutes?.Contains(route.ID) == false).LastOrDefault()?.ID; ///the local collector DB has the latest max Router ID

			var sentinelSyncMessage = _magnetoClient.h().MakeSentinelSyncStateMessage(
				(!maxUnsentRouteId.HasValue) ? SentinelSessionSyncState.Now :
				new SentinelSessionSyncState()
				{
					LastSampleSetID = cltr.CurrentSession.MostRecentSampleSet.SampleSetID,
					LastHostUpdateID = cltr.CurrentSession.MostRecentSampleSet.Device.Host.LastEdit.Ticks,
					LastCommentUpdateID = cltr.CurrentSession.MostRecentSampleSet.Comments.Max(c => c.UpdateID),
					LastRouteID = maxUnsentRouteId.Value,
					LastConfigUpdateID = cltr.CurrentSession.MostRecentSampleSet.Configuration.UpdateID,
				});
		}

		#region session record recovery handler 

		private async Task MaghubToSentinelMessageHandlerAsync(HostCollector cltr, IMagnetoMessageForSession msg)
		{
			// this is broken out because we need to code the initial collector BELOW, as a common point between Collector0 or Collector1..n
			await this.SendPendingMessagesToSentinel(cltr);
			await this.SentinelClient.PostOutboundMessageAndHandleResponseAsync(msg);
		}


		/// <summary>
		/// A RouteToSessionLink issue with a real local session ID never processes the batch.
		/// Adoption is requested only when the collector has no current session or a different one.
		/// </summary>
		private async Task MaghubToMagnetoMessageHandlerAsync(HostCollector cltr, BatchUpdateMessage msg)
		{
			if (msg.RouteRecoveryIssue != null &&
				msg.RouteRecoveryIssue.IssueType == RouteRecoveryIssueType.RouteToSessionLink &&
				msg.RouteRecoveryIssue.LocalSessionID != -1)
			{
				if (cltr.CurrentSession == null ||
					cltr.CurrentSession.SessionID != msg.RouteRecoveryIssue.LocalSessionID)
				{
					var sessAdopt = new SessionAdoptionRequestMessage();
					sessAdopt.ReplyGuid = msg.MsgID;
					sessAdopt.SessionIds.Add(msg.RouteRecoveryIssue.LocalSessionID);
					_magnetoClient.PostOutboundMessage(sessAdopt);

				}
				return;
			}

			IDataStorage cacheStorage = _settingStorage.IsCacheCollector(cltr) ? DataStorageFactory.Instance : cltr.h();

			using (var tempStorage = new DataStorage(((DataStorage)cacheStorage).DataAccessContext))
			{
				var entities = tempStorage.DataAccessContext.FirstContext.ChangeTracker.Entities;
				SentinelSessionSyncState lastSyncState;
				try
				{
					lastSyncState = await _magnetoClient.HandleGenericMessageReceivedAsync(null, msg, cacheStorage, entities);
				}
				catch (Exception ex)
				{
					// A failed handling leaves the state null, so neither step below runs.
					lastSyncState = null;
				}
				if (lastSyncState != null)
				{
					// The first time a template arrives, it is only marked as linked and the call
					// returns. Recovery routing happens on a later batch.
					if (msg.RecoverRouteMessageTemplate != null && !msg.RecoverRouteMessageTemplate.RouteRecoveryIssue.LinkSessionSucceeded)
					{
						msg.RecoverRouteMessageTemplate.RouteRecoveryIssue.LinkSessionSucceeded = true;
						return;
					}
					/// don't combine below, even if the message doesn't have a template
					if (msg.MsgClass == MagHubShared.Messaging.Messages.HubMessages.BatchUpdateMessage.MessageClassSetRecoveryRouter)
					{
						await this.HandleSentinelSessionRecoverRouteAsync(msg);
						return;
					}
				}
			}

		}

		#endregion

		#region pending messages to sentinel

		private void beginBatchHandling()
		{
			debounceCancel.Cancel();
		}

		private async Task endBatchHandlingAsync(long recordsProcessed)
		{
			var batchToPost = new BatchUpdateMessage();
			_magnetoClient.SentinelSyncStateEntity.AddToBatch(batchToPost);
			await postBatchAsync();
		}


		/// <summary>
		/// Debounce: beginBatchHandling cancels the token made here. A cancelled 150 ms wait, or
		/// any failure while notifying, ends the call silently with nothing posted.
		/// </summary>
		private async Task postBatchAsync()
		{
			try
			{
				debounceCancel = new CancellationTokenSource();
				await Task.Delay(150, debounceCancel.Token); /// give 150 ms, because CloseComplete might happen e.g. < 10 ms after a small previously overlapping batch, and then recieve a new data message

				// The dictionary is copied first so collectors added during the awaits do not
				// disturb the loop.
				foreach (var collector in collectorBatchData.ToArray().Select(b => b.Value))
				{
					await NotifyBatchAsync(collector); /// send each new batch and session state that was collected for the different collectors. this way, there are no timing problems, 
													   /// since new data messages are synced with this despatchers while the others are fire and forget

				}
			}
			catch
			{
				return;
			}


		}

		/// <summary>
		/// Nothing is sent while the collector has a recovery session ID, because the recovery path
		/// produces its own message then.
		/// </summary>
		public async Task NotifyBatchAsync(CollectorBatch collectorBatch)
		{
			if (!String.IsNullOrEmpty(collectorBatch.cltr.h().SentinelRecoverySessionID))  ///if we're recovering a route, let the Collector's MakeRecoveryMessage() generate it's message 
			{
				return;
			}

			/// get local mod suppression config WAN, LAN, WLAN and put on the DT
			var mostRecentSampleSet = collectorBatch.mostRecentSampleSet;
			BatchUpdateMessage msg = null;
			if (mostRecentSampleSet == null)
			{
				msg = BatchUpdateMessage.Now;
			}
			else
			{
				// "before" is one less than the newest sample set ID: for sample set 1200 it is
				// 1199.
				msg = collectorBatch.cltr.CommitDataStorageAccessInternal
					(() => BatchUpdateMessage.BuildRouteTableUpdate(collectorBatch.cltr.h(), collectorBatch.hostsWithData.Select(h => h.Key.HostID),
					mostRecentSampleSet, collectorBatch.hasRouteChange, before: mostRecentSampleSet.SampleSetID - 1), tag: "NotifyBatchAsync_88187f");

			}

			await SendBatchAsync(msg);

			var flows = collectorBatch.cltr.CurrentSession?.Flows.ToArray();
			// The sync state message follows only when there is no current session or it has no
			// flows.
			if(flows == null || flows.Length == 0)//We only send lightweight if none of the devices are client_flow sampling
			{
				await SendPendingMessagesToSentinel(collectorBatch.cltr);
			}
		}


		public class CollectorBatch
		{
			/// this is a separate side bucket of data that tracks the state of the collector batch, and posts a message to check for when the collector is done collecting
			public HostCollector cltr;
			public bool hasRouteChange;
			public ConcurrentDictionary<HostRecord, DateTime> hostsWithData = new ConcurrentDictionary<HostRecord, DateTime>();
			public SampleSetRecord mostRecentSampleSet;

		}

		private CollectorBatch getBatchForCollector(HostCollector cltr)
		{
			var collectorData = collectorBatchData.GetOrAdd(cltr.C(), (e) => new CollectorBatch()
			{
				cltr = cltr,
				hasRouteChange = false,
			});

			return collectorData;
		}
		#endregion

		/// <summary>
		/// BoundedCapacity 1 with a single worker means one signal is held at a time, counting the
		/// one in progress. Further offers from the linked source are postponed, not queued here.
		/// </summary>
		public ActionBlock<bool> GetSentinelStream(HostCollector cltr)
		{
		  return new ActionBlock<bool>(async e => {
				await cltr.aEP.Task; 
				/// only the hard good onerpoint collector supports sending direct SIAP data (it can MITM only at this point)
				var isSoftCollector = (cltr != cltr.Entities.FirstContext.Collectors[BuildInfo.HardCollectorKey]);
				foreach (var asatBatch in cltr.AsATUnflushed.Batches)
				{
					NotifyBatch(cltr, asatBatch);
					// Only the collector stored under HardCollectorKey sends SIAP batches. Soft
					// collectors still have their SIAP list cleared below.
					if(!isSoftCollector)
					foreach (var siapBatch in cltr.SIAPUnflushed.Batches)
					{
						NotifyBatch(cltr, siapBatch);
					}
				}
				// Set to null when there were no AsAT batches, which makes NotifyBatchAsync send
				// BatchUpdateMessage.Now.
				getBatchForCollector(cltr).mostRecentSampleSet = cltr.AsATUnflushed.Batches.LastOrDefault()?.SampleSet;
				// EventingEnabled only ever turns on here: once any batch carries switch events,
				// it stays true.
				cltr.AsATUnflushed.Batches.ToList().ForEach(b => cltr.EventingEnabled = (cltr.EventingEnabled || b.SwitchEvents.Length > 0));
				cltr.AsATUnflushed.Batches.Clear();
				cltr.SIAPUnflushed.Batches.Clear();
			}, new ExecutionDataflowBlockOptions()
			{
				BoundedCapacity = 1,
				MaxDegreeOfParallelism = 1,
			});
		}

		/// <summary>
		/// Streaming ping results and WLAN scans are answered directly and return -1 before any
		/// sync state is sent.
		/// </summary>
		private async Task<long> MagnetoMessageDataHandlerAsync(HostCollector cltr, object msg, bool topLevel = false)
		{
			var senderClient = _magnetoClient;

			var pingResultGroups = msg as IEnumerable<PingResultGroup> ?? new PingResultGroup[0];
			// This matches only an actual WlanScanGroup array, not other sequences.
			var wlanScanGroups = msg as WlanScanGroup[] ?? new WlanScanGroup[0];
			
			if(pingResultGroups.Any() &&  
				pingResultGroups.SelectMany(prg => prg).SelectMany(pr => pr.PingResults).Any(pr => pr.ID == PacketGenerator.PacketGenInfo.StreamingPingID))
			{
				var streamingPingGroup = pingResultGroups.SelectMany(prg => prg).Where(pr => pr.PingResults.Any(streamingRes => streamingRes.ID == PacketGenerator.PacketGenInfo.StreamingPingID)).ToArray();
				var mostRecentQualityResponse = streamingPingGroup.SelectMany(stream => stream.PingResults).Where(res => res.TrackingProtocol == TrackingProtocol.NetFlix).LastOrDefault();
				// Uses the last NetFlix result, while the reply goes to the first streaming
				// group's ReplyGuid.
				var description = mostRecentQualityResponse != null ? "Your current speed classification is: " + mostRecentQualityResponse.StreamingQuality.GetDescription() : "No streaming data captured in this time window. Please wait and try again";
				var speedResponse = new SpeedTestMessageResponse()
				{
					 Description = description,
					 ReplyGuid = streamingPingGroup.FirstOrDefault().ReplyGuid
				};
				senderClient.PostOutboundMessage(speedResponse);
				return -1;
			}


			if(wlanScanGroups.Any(wlg => wlg.WlanScanResults.Any()))
			{
				var review = new NetworkReview(wlanScanGroups.Select(wlg => wlg.WlanScanResults).Last());
				senderClient.PostOutboundMessage(review);
				return -1;
			}
			

			await this.SendPendingMessagesToSentinel(cltr);
			var magnetoMessage = (msg as NotifyOutboundMessage);
			SentinelReadyMessage sentinelReady = null;
			if(magnetoMessage != null)
			{
				magnetoMessage = await HandleSentinelConfigRequestsAsync(senderClient, magnetoMessage);
				sentinelReady = magnetoMessage.ExchangeMessages<SentinelReadyMessage>().FirstOrDefault();
			}

			if(sentinelReady != null)
			{
				if (topLevel && topLevel == true)
				{
					return -1;
				}

				// Returns the object ID of the last exchanged message that has one, or -1 when
				// none does.
				return magnetoMessage.ExchangeMessages<IHaveAnObjectID>().LastOrDefault()?.ObjectID ?? -1;
			}
			else
				return -1;
		}

		public bool SendSentinelSupportTicketMessage(long sentinelID)
		{
			var ticketToSendToCloud = new MagHubShared.Messaging.Messages.MagnetoMessages.SentinelSupportTicketMessage()
			{
				SentinelID = sentinelID,
				MagnetoUniqueID = _magnetoClient.MagnetoUniqueID
			};

			_magnetoClient.MagnetoMessageOutboxQueue.Post(ticketToSendToCloud);

			// Always returns true. Posting outcome is not checked.
			return true;
		}

		public void Dispose()
		{
			_httpClient?.Dispose();
		}

		public Task AdoptSessions(List<string> sessionIds)
		{
			return _magnetoClient.AdoptSessions(sessionIds);
		}


		private void OnClientConnected()
		{
			clientConnectedHandler?.Invoke();
		}

		private void OnStreamConnectionResult(StreamConnectionResult result)
		{
			magnetoConnectionRejectedHandler?.Invoke(result, _magnetoClient);
		}

		private void OnConnectionStateChanged(MagHubClientConnectionState state)
		{
			magnetoClientConnectionChangedHandler?.Invoke(new MagnetoClientConnectionChangedArgs()
			{
				State = (int)state
			});
		}

		private async Task SentinelClient_SyncStatesUpdatedAsync(SentinelSessionSyncState[] syncStates)
		{
			debugConnectionState = false;
			try
			{
				// Connected is reported before the ping. A failure sets debugConnectionState and
				// is only reported.
				magnetoClientConnectionChangedHandler?.Invoke(new MagnetoClientConnectionChangedArgs()
				{
					State = (int)MagHubClientConnectionState.Connected
				});
				var settings = _settingStorage.GetMagHubClientSettings();
				// Null entries are skipped so only stored states are pinged.
				var states = settings.SentinelSyncStateLookup.Keys.Select(key => settings.SentinelSyncStateLookup[key]).Where(st => st != null).ToList();

				await _magnetoClient.PingSyncStatesAsync(states);

				if (_settingStorage.GetSettingBool(MagneticsSettingsKey.SentinelSyncDebugging))
				{
					HandleContextException(new Exception("start sync states",
						new Exception(String.Join(Environment.NewLine, states.Select(ss => "l/h routeID: " + ss.LastRouteID + " " + ss.SentRoutesYes + "/" + settings.HubSyncStateLookup[ss.LastRouteID].LastRouteID + " " + ss.SentRoutesNo)))));
				}
			}
			catch(Exception ex)
			{
				debugConnectionState = true;
				HandleContextException(ex);
			}
		}

		private async Task<string> GetSentinelHostsAsync(string linkUsedOnDifferentMachine)
		{
			MagHubShared.MagHubConfigUrl.TryParse(linkUsedOnDifferentMachine, out var url);
			// attempt to link this machine with the configuration of the paired magnetoname ...
			var requestUrl = new System.UriBuilder(url.MagHubServers[0]);
			requestUrl.Path = HubSettings.HubConstants.kT();
			requestUrl.SetQuery(new System.Collections.Generic.Dictionary<string, string>()
			{ 
				{ HubSettings.HubConstants.kt(), linkUsedOnDifferentMachine },
				{ HubSettings.HubConstants.kU(), url.UniqueID },
				{ HubSettings.HubConstants.Ff(), url.SecurityKey },
			});
			var urlStr = requestUrl.ToString();
			var response = await _httpClient.GetStringAsync(urlStr);
			var result = Newtonsoft.Json.JsonConvert.DeserializeObject<MagHubShared.Messaging.Messages.MagicAgentEnablementResponse>(response);
			// An unsuccessful response throws with the server's error message.
			if (!result.Success)
				throw new System.Exception(result.ErrorMessage);
			return result.SentinelConfigUrl;
		}

		private async System.Threading.Tasks.Task<bool> GetAdminTagLink(string licenseKey, string magnetoName, string machineID)
		{
			var requestUrl = new System.UriBuilder(MagHubClient.BuildInfo.MagHubHost());
			requestUrl.Path = HubSettings.HubConstants.kV();

			/// this stuff has to be in this order because it's footer data on the server ... 
			requestUrl.SetQuery(new System.Collections.Generic.Dictionary<string, string>()
				{ 
					{ HubSettings.HubConstants.kv(), licenseKey },
					{ HubSettings.HubConstants.kW(), magnetoName },
					{ HubSettings.HubConstants.kw(), machineID },
				}
			);

			var urlStr = requestUrl.ToString();
			var response = await _httpClient.GetStringAsync(urlStr);

			var result =  JsonConvert.DeserializeObject<MagHubShared.Messaging.Messages.LicenseKeyEntitlementResponse>(response);
			// An unsuccessful response throws. Success is only returned after the new config URL
			// has been applied.
			if (!result.Success)
				throw new System.Exception(HubSettings.HubConstants.kX() + result.ErrorMessage);

			/// must set the controller to the new URL now, otherwise the newly registered account will not be the admin
			await this.UseMagHubConfigUrlRequest(result.MagnetoConfigUrl);

			return true;
		}

		private async System.Threading.Tasks.Task<bool> GetCloudConnectUrlAndSetMagnetoConfig(string activationID, string magnetoName, string machineID)
		{
			var requestUrl = new System.UriBuilder(MagHubClient.BuildInfo.MagHubHost());
			requestUrl.Path = HubSettings.HubConstants.kV();

			/// this stuff has to be in this order because it's footer data on the server ... 
			requestUrl.SetQuery(new System.Collections.Generic.Dictionary<string, string>()
				{ 
					{ HubSettings.HubConstants.Fs(), activationID },
					{ HubSettings.HubConstants.kW(), magnetoName },
					{ HubSettings.HubConstants.kw(), machineID },
				}
			);

			var urlStr = requestUrl.ToString();
			var response = await _httpClient.GetStringAsync(urlStr);
			var result = Newtonsoft.Json.JsonConvert.DeserializeObject<MagHubShared.Messaging.Messages.LicenseKeyEntitlementResponse>(response);
			// Same path as the license request, but keyed by the activation ID. Failure throws,
			// and success applies the returned URL.
			if (!result.Success)
				throw new System.Exception(HubSettings.HubConstants.kX() + result.ErrorMessage);

			// use the entitlement URL below, if valid ...
			await this.UseMagHubConfigUrlRequest(result.MagnetoConfigUrl);

			return true;
		}
	}
}
