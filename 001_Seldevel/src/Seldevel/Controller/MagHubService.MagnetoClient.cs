/*
 * Connects this service to the MagHub backend as a Magneto client. It exchanges activation
 * credentials at a license-key server for a config URL, which it hands to
 * UseMagHubConfigUrlRequest. It can also download a sentinel config, or test a config URL's
 * credentials and report the result as text. SetupMagnetoClient creates or replaces the shared
 * _magnetoClient, subscribes MagHubMessageHandlerAsync to its messages, and refreshes the sentinel
 * list cached in settings. The HTTP calls share _httpClient.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Collections.Generic;
using System.Threading.Tasks;

using MagHubShared;
using MagHubClient;
using MagHubShared.Data_Transfer_Objects;
using MagHubShared.Messaging.Messages;
using MagHubShared.Messaging.Messages.SentinelMessages;
using MagHubShared.Messaging.Messages.HubMessages;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using App.Remoting;
using Progress;
using HubConstants = HubSettings.HubConstants;

namespace Seldevel.Controller
{
	public partial class MagHubService: IDisposable
	{
		/// <summary>
		/// Returns true or throws, never false. A Success flag of false becomes an exception
		/// carrying the server's error message, and GetStringAsync throws on a non-success HTTP
		/// status.
		/// </summary>
		public async Task<bool> SetClientCredentials(string activationID, string magnetoName, string machineID)
		{
			UriBuilder builder = new UriBuilder(HubConstants.LicenseKeyServerUri());
			builder.Path = HubConstants.LicenseKeyServerEntitlementPath();
			builder.SetQuery(new Dictionary<string, string>
			{
				{ HubConstants.ActivationID(), activationID },
				{ HubConstants.MagnetoName(), magnetoName },
				{ HubConstants.MachineID(), machineID }
			});
			string uri = builder.ToString();
			string jsonResponse = await _httpClient.GetStringAsync(uri);
			LicenseKeyEntitlementResponse response = JsonConvert.DeserializeObject<LicenseKeyEntitlementResponse>(jsonResponse);
			if (!response.Success)
			{
				throw new Exception(HubConstants.LicenceCheckFailedPrefix() + response.ErrorMessage);
			}
			await UseMagHubConfigUrlRequest(response.MagnetoConfigUrl);
			return true;
		}

		public async Task<string> GetSentinelConfigForDownload(CloudConnectAgentConfig config)
		{
			UriBuilder builder = new UriBuilder(HubConstants.LicenseKeyServerUri());
			// The link ID is appended directly to the config-file path, so the path constant must
			// end where the ID should begin.
			builder.Path = HubConstants.LicenseKeyServerConfigFilePath() + config.ConfigLinkID;
			builder.SetQuery(new Dictionary<string, string>
			{
				{ HubConstants.AgentName(), config.AgentName },
				{ HubConstants.MachineID(), config.MachineID }
			});
			string uri = builder.ToString();
			using HttpResponseMessage response = await _httpClient.GetAsync(uri);
			// A 404 is reported as a missing resource; every other non-success status becomes an
			// HttpRequestException whose message includes the status code.
			if (response.StatusCode == HttpStatusCode.NotFound)
			{
				throw new ResourceNotFoundException(HubConstants.ConfigFile404ErrorMessage());
			}
			if (!response.IsSuccessStatusCode)
			{
				throw new HttpRequestException(HubConstants.ConfigFileUnknownError() + response.StatusCode + HubConstants.ConfigFileContactAdminPostfix());
			}
			string jsonResponse = await response.Content.ReadAsStringAsync();
			JObject obj = JObject.Parse(jsonResponse);
			// Only one property of the response body is returned; if it is absent, Value<string>
			// yields null rather than throwing.
			return obj.Value<string>(HubConstants.ClientConfigJson());
		}

		/// <summary>
		/// Failures come back as text, not exceptions: every error inside the try, including HTTP
		/// errors from EnsureSuccessStatusCode and the authentication failure thrown below, ends at
		/// the catch that returns ex.Message.
		/// </summary>
		public async Task<string> ValidateConfigURL(string configUrl, MagHubConfigMode clientMode, string machineID)
		{
			try
			{
				if (!MagHubConfigUrl.TryParse(configUrl, out MagHubConfigUrl magHubConfigUrl)) //parse config url
				{
					return HubConstants.ConfigurationUrlParseError();
				}
				else if (magHubConfigUrl.Mode != clientMode)
				{
					//Error
					return string.Format(HubConstants.ConfigModeMismatchFormat(), clientMode);
				}
				Uri apiUri;
				// Only the first entry of MagHubServers is tested; an empty list throws here, and
				// that exception's message is what the method returns.
				if (clientMode == MagHubConfigMode.Magneto)
				{
					apiUri = ApiUriBuilder.CreateMagnetoApiUri(magHubConfigUrl.MagHubServers[0]
						, magHubConfigUrl.UniqueID, magHubConfigUrl.SecurityKey, machineID, HubConstants.TestAuthentication());
				}
				else
				{
					apiUri = ApiUriBuilder.CreateSentinelApiUri(magHubConfigUrl.MagHubServers[0]
						, magHubConfigUrl.UniqueID, magHubConfigUrl.SecurityKey, machineID, HubConstants.TestAuthentication());
				}
				using var response = await _httpClient.GetAsync(apiUri);
				response.EnsureSuccessStatusCode();

				string jsonResponse = await response.Content.ReadAsStringAsync();
				MagHubAuthenticationTestResult result;
				try
				{
					result = JsonConvert.DeserializeObject<MagHubAuthenticationTestResult>(jsonResponse);
				}
				catch (Exception ex)
				{
					// Wrapping the parse failure means the caller sees the fixed processing-error
					// text rather than the JSON parser's message.
					throw new Exception(HubConstants.ServerResponseProcessError(), ex);
				}
				if (result.Success)
				{
					return HubConstants.AuthenticationSuccessMessage();
				}
				else
				{
					throw new Exception(HubConstants.AuthenticationErrorMessagePrefix() + result.ErrorMessage);
				}
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
		}

		#region Client Notification Callbacks
		/// <summary>
		/// Dispatches on the message's runtime type. Only the first matching branch runs, and
		/// unmatched types are ignored. Exceptions go to SilentErrorReporter and are not rethrown,
		/// so one bad message does not fault the event.
		/// </summary>
		private async Task MagHubMessageHandlerAsync(MagHubMessageHandlerEventArgs args)
		{
			try
			{
				object message = args.Message;
				if (message is BatchUpdateMessage batchUpdateMessage)
				{
					// A batch update is routed by its hub session ID; if no collector owns that
					// session, the update is reported and dropped.
					HostCollector hostCollector = GetCollectorByHubSessionId(batchUpdateMessage.SessionID);
					if (hostCollector == null)
					{
						SilentErrorReporter?.Invoke(new Exception(HubConstants.MagHubMessageHandlerError_ErrorInfo1() + batchUpdateMessage.SessionID + HubConstants.MagHubMessageHandlerError_ErrorInfo2()));
						return;
					}
					await MaghubToMagnetoMessageHandlerAsync(hostCollector, batchUpdateMessage);
				}
				else if (message is ClientOnlineStatusChangeMessage msg)
				{
					ProcessSentinelOnlineStatusChangedMessage(msg);
				}
				else if (message is SessionDeletedMessage sessionDeletedMessage)
				{
					sessionDeletedMessageAsyncHandler?.Invoke(sessionDeletedMessage);
				}
				else if (message is SentinelDeletedMessage sentinelDeletedMessage)
				{
					magnetoClientSentinelDeletedHandler?.Invoke(sentinelDeletedMessage);
				}
				else if (message is NotificationAboutOfflineSentinelMessage notificationAboutOfflineSentinelMessage)
				{
					NotificationAboutOfflineSentinelMessageHandler(notificationAboutOfflineSentinelMessage);
				}
				else if (message is LndDataMessage lndDataMsg)
				{
					ProcessLndDataFromSentinel(lndDataMsg);
				}
				else if (message is AdminSessionAppropriationMessage controllerTransferMessage)
				{
					HandleAdminSessionMessage(controllerTransferMessage);
				}
				else if (message is VersionUpdateMessage updateVersionMessage)
				{
					HandleUpdateVersionMessage(updateVersionMessage);
				}
				else if (message is ClientDetailsRequestMessage)
				{
					_magnetoClient.SendClientDetails();
				}
				else if (message is DeactivateClientMessage deactivateClientMessage)
				{
					HandleDeactivateClientMessage(deactivateClientMessage);
				}
				else if (message is NotificationMessage notificationMessage)
				{
					HandleMagHubNotificationMessage(notificationMessage);
				}
				else if (message is IEnumerable<SpeedTest.PingResultGroup> || message is SpeedTest.WlanScanGroup[])
				{
					// A sentinel's streaming results or WLAN scans, relayed for this Magneto's answer.
					await MagnetoMessageDataHandlerAsync(null, message, false);
				}
			}
			catch (Exception ex)
			{
				SilentErrorReporter?.Invoke(ex);
			}
		}
		#endregion

		/// <summary>
		/// Reuses the existing client when its config URL matches. In that case nothing is rebuilt
		/// and no change notification fires.
		/// </summary>
		public async Task SetupMagnetoClient(MagHubConfigUrl magHubConfigUrl, int? maghubMessageServicerThreadCount, bool startConnections)
		{
			// Set before anything can fail, so it stays true even if client setup throws.
			IsRunningAsCerebroPingServer = true;
			bool clientChanged = false;
			try
			{
				try
				{
					// A different config URL closes and discards the old client before a new one
					// is built, and marks the client as changed right away.
					if (_magnetoClient != null && _magnetoClient.MagHubConfigUrl != magHubConfigUrl)
					{
						newMagnetoConfiguredHandler?.Invoke();
						_magnetoClient.Close();
						_magnetoClient = null;
						clientChanged = true;
					}
					if (_magnetoClient == null)
					{
						_settingStorage.GetMagHubClientSettings();
						_magnetoClient = new MagnetoClient(magHubConfigUrl, Core.Services.GetAppInfo().GetDisplayName(), Core.Services.GetInfo().GetMachineId(), _getRegisteredSessionSyncStates, maghubMessageServicerThreadCount, ClientDetailsGetter, App.Core.ClientFactoryHost.CreateClient(HubConstants.FeatureNameMagnetoClient()));
						_magnetoClient.ContextException += HandleContextException;
						_magnetoClient.MagHubMessageReceivedEventAsync += MagHubMessageHandlerAsync;
						// These handlers read the _magnetoClient field when the event fires, not
						// when they are attached, so they always see whichever client is current
						// at that moment.
						_magnetoClient.ConnectionEstablished += delegate
						{
							clientConnectedHandler?.Invoke();
						};
						_magnetoClient.ConnectionRejected += delegate(StreamConnectionResult r)
						{
							magnetoConnectionRejectedHandler?.Invoke(r, _magnetoClient);
						};
						_magnetoClient.ConnectionChanged += delegate(MagHubClientConnectionState e)
						{
							magnetoClientConnectionChangedHandler?.Invoke(new MagnetoClientConnectionChangedArgs
							{
								State = (int)e
							});
						};
						_magnetoClient.LoadUptoDateEntitiesForSessionAsync += async delegate(string sessionId)
						{
						};
						// With startConnections false, the client is created and wired but its
						// connection maintainer is not started.
						if (startConnections)
						{
							_magnetoClient.StartConnectionMaintainer();
						}
						// If the sentinel refresh throws, the catch below reports it.
						// clientChanged may already be true from replacing an old client, and the
						// finally block then still notifies listeners.
						await UpdateSentinelInfosCache();
						clientChanged = true;
					}
				}
				catch (Exception exception)
				{
					HandleContextException(exception);
				}
			}
			finally
			{
				if (clientChanged)
				{
					magnetoClientChangedHandler?.Invoke();
				}
			}
		}

		/// <summary>
		/// A null sentinel array leaves the cached list unchanged. Otherwise the cache is replaced:
		/// for example, three returned sentinels clear the old list and leave exactly three
		/// entries.
		/// </summary>
		private async Task UpdateSentinelInfosCache()
		{
			SentinelInfo[] sentinels = await _magnetoClient.GetClusterSentinels();
			List<ClientSentinelInfo> sentinelInfos = sentinels?.Select(ClientSentinelInfo.FromSentinelInfo)?.ToList();
			if (sentinelInfos == null)
			{
				return;
			}
			MagHubClientSettings settings = _settingStorage.GetMagHubClientSettings();
			// Locking the settings object makes the clear-and-refill appear as one step to other
			// code that locks the same object.
			lock (settings)
			{
				settings.SentinelInfos.Clear();
				settings.SentinelInfos.AddRange(sentinelInfos);
			}
		}
	}
}
