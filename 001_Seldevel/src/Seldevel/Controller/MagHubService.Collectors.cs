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
using Seldevel.Updater.Client;
using Remoting.Interceptor;
using Seldevel.Persistence;
using Seldevel.Utils;
using Helpers;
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
			var currentVersion = new Version(BuildInfo.AssemblyVersion);
			if (msg.MagnetoVersion != null)
			{
				var magnetoToUpdate = new Version(msg.MagnetoVersion);
				// Only a strictly newer version triggers an update. Null, equal or older versions
				// do nothing.
				if (magnetoToUpdate > currentVersion)
				{
					try
					{
						var bytes = await GetVersionInstallerBytes(BuildInfo.PlatformID, msg.MagnetoVersion);

						var updater = new RemotingProxyWrapper<IUpdateWork>("IpcUpdateInstaller");
						await updater.UseProxyAsync(updateWork =>
						{
							if (updateWork == null)
							{
								HandleContextException(new ApplicationException("updater not available"));
								return;
							}
							updateWork.UpdateToVersion(bytes);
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
				serverConfig = _sentinelSettingStorage.GetServerConfigurations().OfType<ServerConfiguration>().FirstOrDefault(cfg => (cfg.ID == configID));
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
				}

				// A ping type that no known packet generator has is replaced by the one resolved
				// for genericPacketType before saving.
				if (!_packetGenInfos.Any(pg => (pg.PingTypeID == serverConfig.Engine.PingTypeID)))
				{
					serverConfig.Engine.PingTypeID = PacketGenResolver.GetPingTypeID(_packetGenInfos, genericPacketType);
				}

				_sentinelSettingStorage.SaveServerConfiguration(serverConfig);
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
			lndStopHandler?.Invoke(arg);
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

	
		
		private void HandleMagHubNotificationMessage(NotificationMessage msg)
		{
			// Only account updates are handled. Other notification types are ignored.
			if(msg.Type == NotificationMessage.CloudConnectAccountUpdated)
			{
				cloudConnectAccountUpdatedHandler?.Invoke();
				AsyncTaskRunner.Observe(UpdateSentinelInfosCache(), ErrorReporter);
			}
		}

		#region sentinel session recovery

		class PendingSession
		{
			internal HostRegistry hosts = new HostRegistry();
			internal readonly DataRegistry entities;
			internal readonly List<RouteRecord> routes = new List<RouteRecord>();
			internal PendingSession() { entities = new DataRegistry(hosts); }
			internal SessionData storage;
			internal SentinelRecoverSessionsMessage request;
		}

		#endregion

		public void SetupCollectorAsMagneto(HostCollector cltr)
		{
			if (_magnetoClient == null)
				throw new Exception(HubSettings.HubConstants.Gv());

			// Each collector command goes to the outbox. Subscriber errors go to
			// HandleContextException.
			var commandSubscription = cltr.GetMagnetoCommands()
				.Select(cmd => cmd)
				.SubscribeHandleExceptions(cmd => _magnetoClient.MagnetoMessageOutboxQueue.Post(cmd), HandleContextException);

			// the command subscription ends when the collector closes
			cltr.AddClosed((collector, allCollectorsClosing) =>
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
				exceptionBundleID = settings.LastSentinelExceptionBundleID;
				settings.LastSentinelExceptionBundleID = exceptionBundleID + 1;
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
				_collector.CollectorException += OnContextException;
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
						_newDataAvailableSubscription = _collector.NewDataAvailable.LinkTo(newDataQueue);
					}
				}
			}

			/// <summary>
			/// Every exception takes a new CloudID. It is sent at once when the client is
			/// connected. Otherwise it is stored with the collector under that ID, for the next sync.
			/// </summary>
			internal void OnContextException(Exception ex)
			{
				_magHubService.SilentErrorReporter?.Invoke(ex);
				if (_magHubService._sentinelClient != null)
				{
					var exceptionBundle = _magHubService.CreateBundleFromException(ex);
					exceptionBundle.CloudID = _magHubService.GetNextSentinelExceptionBundleID();
					if (_magHubService._sentinelClient.IsConnected)
						_magHubService._sentinelClient?.SendOutboundMessage(new BatchUpdateMessage { SessionID = _collector.SessionID, ExceptionBundles = new[] { exceptionBundle.ToExceptionBundleMessageData() } });
					else
						_collector.StoreExceptionBundle(exceptionBundle);
				}
			}

			/// <summary>
			/// Stops reporting first, then unlinks the data stream and drops the handler.
			/// </summary>
			public void Dispose()
			{
				_collector.CollectorException -= OnContextException;
				SendNewData = false;
				_magnetoSessionCommandHandler = null;
			}
		}


		/// <summary>
		/// Throws when there is no sentinel client. Any earlier entry for the same key has its router
		/// taken off and is disposed before the new router is subscribed.
		/// </summary>
		public SentinelCollectorDataAndSubscriptions SetupCollectorAsSentinel(HostCollector cltr)
		{
			if (_sentinelClient == null)
				throw new Exception(HubSettings.HubConstants.GW());

			if (_sentinelCollectors.TryRemove(cltr.CollectorID, out var sentinelCollectorDataAndSubscription))
			{
				_sentinelClient.MessageReceivedAsync -= sentinelCollectorDataAndSubscription._magnetoSessionCommandHandler;
				sentinelCollectorDataAndSubscription.Dispose();
			}


			cltr.RemoveClosed(this.OnCollectorClosedAsync);

			cltr.AddClosed(this.OnCollectorClosedAsync);

			AsyncMessageReceivedHandler magnetoToSentinelMessageRouter = async (sentinelReceivedMsg) =>
			{
				// Session messages are checked before batches. Any other message type throws
				// NotSupportedException out of the event handler.
				// Those of other sessions are left to their own collectors.
				if (sentinelReceivedMsg is IMagnetoMessageForSession)
				{
					if (((IMagnetoMessageForSession)sentinelReceivedMsg).SessionID == cltr.SessionID)
						await MaghubToSentinelMessageHandlerAsync(cltr, (IMagnetoMessageForSession)sentinelReceivedMsg);
				}
				else if (sentinelReceivedMsg is BatchUpdateMessage)
				{
					var batch = ((BatchUpdateMessage)sentinelReceivedMsg);
					if (batch.SessionID == cltr.SessionID)
						await MaghubToMagnetoMessageHandlerAsync(cltr, batch);
				}
				else
				{
					throw new NotSupportedException(HubSettings.HubConstants.GY() + sentinelReceivedMsg.GetType().ToString() + HubSettings.HubConstants.GZ());
				}
			};
			_sentinelClient.MessageReceivedAsync += magnetoToSentinelMessageRouter;

			return _sentinelCollectors.GetOrAdd(cltr.CollectorID, (cltrID) =>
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
			if (_sentinelCollectors.TryRemove(collector.CollectorID, out var sentinelCollectorDataAndSubscription))
			{
				/// take the registered MessageReceivedAsync subscription off ....
				_sentinelClient.MessageReceivedAsync -= sentinelCollectorDataAndSubscription._magnetoSessionCommandHandler;
				sentinelCollectorDataAndSubscription?.Dispose();
				return MagHubSessionClosedAsync_Helper(collector.CollectorID);
			}
			return Task.CompletedTask;
		}

		/// <summary>
		/// A session the hub closed: its collectors close, the hub gets the session report, empty
		/// capture files of the Magneto's session go, and a stored session made for the closed
		/// session is deleted and the hub asked to start its recovery again. Every failure here is
		/// reported through HandleContextException and never rethrown.
		/// </summary>
		private async Task OnSentinelSessionClosedAsync(CloseMessage closeMsg)
		{
			try
			{
				await ClearCollectorForAllOpenSentinelCollectorsAsync(closeMsg);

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
					using (var entities = new MigrationRunner(_settingStorage.Folder))
					{
						var storedSession = await entities.LoadSessionAsync(closeMsg.MagnetoSessionID, false);
						// The session is deleted, and the hub asked to reboot recovery, only when
						// it was stored for the closed session ID.
						if ((storedSession != null) && storedSession.CloudSessionID == closeMsg.SessionID)
						{
							await entities.DeleteSessionAsync(storedSession.SessionID);
							var hubSentinelSessionService = _sentinelClient.BuildSentinelHubSessionServiceProxy();
							await hubSentinelSessionService((s) => s.RebootSessionRecovery(_sentinelClient.Settings.MagnetoUniqueID, closeMsg.MagnetoSessionDisplayID));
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

		private async Task PostBatchAsMagnetoAsync(BatchUpdateMessage msg)
		{
			_magnetoClient.PostOutboundMessage(msg);
		}

		/// <summary>
		/// What the hub lacks of the collector's data goes to the hub.
		/// </summary>
		private async Task SendPendingMessagesToSentinel(HostCollector cltr)
		{
			await SynchronizeDataWithHubAsync(cltr);
		}

		#region session record recovery handler 

		private async Task MaghubToSentinelMessageHandlerAsync(HostCollector cltr, IMagnetoMessageForSession msg)
		{
			// this is broken out because we need to code the initial collector BELOW, as a common point between Collector0 or Collector1..n
			await this.SendPendingMessagesToSentinel(cltr);
			await this.MagnetoMessageSessionHandlerAsync(msg, cltr);
			await this.SentinelClient.PostOutboundMessageAndHandleResponseAsync(msg);
		}


		/// <summary>
		/// A batch the hub sent for one of this Magneto's sessions goes into its collector.
		/// </summary>
		private async Task MaghubToMagnetoMessageHandlerAsync(HostCollector cltr, BatchUpdateMessage msg)
		{
			await MagnetoMessageDataHandlerAsync(cltr, msg);
		}

		#endregion

		#region pending messages to sentinel

		private void beginBatchHandling()
		{
			debounceCancel.Cancel();
		}

		private async Task endBatchHandlingAsync(long recordsProcessed)
		{
			await postBatchDebouncedAsync();
		}


		/// <summary>
		/// Debounce: beginBatchHandling cancels the token made here. A cancelled 150 ms wait ends
		/// the call silently with nothing posted; a collector whose notifying fails is reported and
		/// the others are still notified.
		/// </summary>
		private async Task postBatchDebouncedAsync()
		{
			try
			{
				debounceCancel = new CancellationTokenSource();
				await Task.Delay(150, debounceCancel.Token); /// give 150 ms, because CloseComplete might happen e.g. < 10 ms after a small previously overlapping batch, and then recieve a new data message

				// The dictionary is copied first so collectors added during the awaits do not
				// disturb the loop.
				foreach (var collector in collectorBatchData.ToArray().Select(b => b.Value))
				{
					try
					{
						await NotifyBatchAsync(collector); /// send each new batch and session state that was collected for the different collectors. this way, there are no timing problems, 
														   /// since new data messages are synced with this despatchers while the others are fire and forget
					}
					catch (Exception ex)
					{
						HandleContextException(ex);
					}

				}
			}
			catch
			{
				return;
			}


		}

		/// <summary>
		/// The batch's newest data goes into its collector host by host, then the collector's new
		/// data goes to the hub as far as the hub lacks it.
		/// </summary>
		public async Task NotifyBatchAsync(CollectorBatch collectorBatch)
		{
			await ProcessBatch(collectorBatch);
			await SendPendingMessagesToSentinel(collectorBatch.cltr);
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
			return collectorBatchData.GetOrAdd(cltr.CollectorID, (e) => new CollectorBatch()
			{
				cltr = cltr,
				hasRouteChange = false,
			});
		}
		#endregion

		/// <summary>
		/// BoundedCapacity 1 with a single worker means one signal is held at a time, counting the
		/// one in progress. Further offers from the linked source are postponed, not queued here.
		/// A failed sync, such as one while the connection is down, is reported silently and the
		/// stream goes on, so the next new data syncs what the hub still lacks.
		/// </summary>
		public ActionBlock<bool> GetSentinelStream(HostCollector cltr)
		{
		  return new ActionBlock<bool>(async e => {
				// The new sample sets of the collector go to the hub as one batch.
				try
				{
					await NotifyBatchAsync(getBatchForCollector(cltr));
				}
				catch (Exception ex)
				{
					SilentErrorReporter?.Invoke(ex);
				}
			}, new ExecutionDataflowBlockOptions()
			{
				BoundedCapacity = 1,
				MaxDegreeOfParallelism = 1,
			});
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

		/// <summary>
		/// The hub started syncing sessions: the connection is reported up and the sync states are
		/// pinged back to the hub. A failure sets syncStartFailed and is only reported.
		/// </summary>
		private async Task SentinelClient_SyncStatesUpdatedAsync(SentinelSessionSyncState[] syncStates)
		{
			syncStartFailed = false;
			try
			{
				// Connected is reported before the ping. A failure sets syncStartFailed and
				// is only reported.
				magnetoClientConnectionChangedHandler?.Invoke(new MagnetoClientConnectionChangedArgs()
				{
					State = (int)MagHubClientConnectionState.Connected
				});
				// Null entries are skipped so only real states are pinged.
				var states = syncStates.Where(st => st != null).ToList();

				await _sentinelClient.PingSyncStatesAsync(states);

				if (_settingStorage.GetSettingBool(MagneticsSettingsKey.SentinelSyncDebugging))
				{
					HandleContextException(new Exception("start sync states",
						new Exception(String.Join(Environment.NewLine, states.Select(ss => "session " + ss.SessionID + " routeID: " + ss.LastRouteID)))));
				}
			}
			catch(Exception ex)
			{
				syncStartFailed = true;
				HandleContextException(ex);
			}
		}

		private async Task<string> GetSentinelConfigUrlAsync(string linkUsedOnDifferentMachine)
		{
			if (!MagHubShared.MagHubConfigUrl.TryParse(linkUsedOnDifferentMachine, out var url))
				throw new CloudConnectException(HubSettings.HubConstants.QE());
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
