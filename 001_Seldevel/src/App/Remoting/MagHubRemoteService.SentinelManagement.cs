using MagHubClient;
using System;
using System.Linq;
using System.Threading.Tasks;
using App.Events;
using Seldevel.Controller;

namespace App.Remoting
{
	public partial class MagHubRemoteService
	{
		public async Task<ClientSentinelInfo> CreateSentinel(string sentinelName)
		{
			if (hubService == null)
				throw new Exception("No connection to MagHub!");
			if (hubService.MagnetoClient == null)
				throw new Exception("No MagHub account!");
			var sentinel = await hubService.MagnetoClient.CreateSentinel(sentinelName);
			var info = ClientSentinelInfo.FromSentinelInfo(sentinel);
			var settings = GetSettingStorage().GetMagHubClientSettings();
			// Adds and saves under one lock so the saved list always includes the new entry.
			lock (settings)
			{
				settings.SentinelInfos.Add(info);
				GetSettingStorage().SaveMagHubClientSettings(settings);
			}
			return info;
		}
		public async Task DeleteSentinel(string sentinelId)
		{
			if (hubService == null)
				throw new Exception("No connection to MagHub!");
			if (hubService.MagnetoClient == null)
				throw new Exception("No MagHub account!");
			await hubService.MagnetoClient.DeleteSentinel(sentinelId, false);
		}
		public async Task ForceReconnect(string sentinelId)
		{
			if (hubService == null)
				throw new Exception("No connection to MagHub!");
			if (hubService.MagnetoClient == null)
				throw new Exception("No MagHub account!");
			await hubService.MagnetoClient.ForceReconnect(sentinelId);
		}
		public async Task UpdateSentinelName(string sentinelId, string newName)
		{
			if (hubService == null)
				throw new Exception("No connection to MagHub!");
			if (hubService.MagnetoClient == null)
				throw new Exception("No MagHub account!");
			await hubService.MagnetoClient.UpdateSentinelName(sentinelId, newName);
		}
		public async Task<SentinelInfoWithSessionCounts> GetSentinelInfo(long sentinelId)
		{
			if (hubService == null)
				throw new Exception("No connection to MagHub!");
			if (hubService.MagnetoClient == null)
				throw new Exception("No MagHub account!");
			var (allSessions, associatedSessions, sentinelInfo) = await hubService.MagnetoClient.GetSentinelInfo(sentinelId);
			return new SentinelInfoWithSessionCounts
			{
				AllSessions = allSessions,
				AssociatedSessions = associatedSessions,
				Info = ClientSentinelInfo.FromSentinelInfo(sentinelInfo),
			};
		}
		async Task<string> IPingServerSettings.SendSentinelAutoConfigLink(string payload)
		{
			var (success, error) = await hubService?.MagnetoClient?.SendSentinelAutoConfigLink(payload);
			if (!success)
				throw new Exception(error);
			// On success the second tuple value carries the result, so it is returned here; on
			// failure it becomes the exception message.
			return error;
		}
		async Task<string> IPingServerSettings.GetSentinelConfigLink(string sentinelId)
		{
			var (success, error) = await hubService?.MagnetoClient?.GetSentinelConfigLink(sentinelId);
			if (!success)
				throw new Exception(error);
			return error;
		}
		public async Task<string> GetAutoSentinelConfigLink()
		{
			var (success, error) = await hubService?.MagnetoClient?.GetAutoSentinelConfigLink();
			if (!success)
				throw new Exception(error);
			return error;
		}
		public async Task<string> GetShortAutoSentinelConfigLink()
		{
			var link = await GetAutoSentinelConfigLink();
			// Keeps the text after the last '/', so "a/b/XYZ" gives "XYZ"; with no '/',
			// LastIndexOf returns -1 and the whole link is kept.
			var code = link.Substring(link.LastIndexOf('/') + 1);
			return string.Concat(HubSettings.HubConstants.Qg(), code);
		}

		async Task<string> IPingServerSettings.SendMagicLink(string recipient, string linkTarget)
		{
			if (hubService == null)
				throw new Exception("No connection to MagHub!");
			if (hubService.MagnetoClient == null)
				throw new Exception("No MagHub account!");
			var (success, error) = await hubService.MagnetoClient.SendMagicLink(recipient, linkTarget);
			// The success flag is not checked, so this never throws on failure; the caller gets
			// the second value either way.
			return error;
		}
		public async Task<string> TestMagHubServerConnection()
		{
			var magnetoClient = hubService?.MagnetoClient;
			if (magnetoClient == null)
			{
				hubService.UpdateMagHubClients(throwOnFailure: true);
				magnetoClient = hubService?.MagnetoClient;
			}
			if (!magnetoClient.ConnectionState.IsConnected())
				magnetoClient.StartConnectionMaintainer();
			// Gives the connection maintainer one second before the state is read again, so the
			// result reflects only that window.
			await Task.Delay(1000);
			if (!magnetoClient.ConnectionState.IsConnected())
				return $"Failed to connect to cloud server. ({magnetoClient.LastConnectionErrorMessage}) Please check your Dashboard URLs.";
			else
				return "Connection OK!";
		}
		public async Task<string> TestSentinelServerConnection()
		{
			var sentinelClient = hubService?.SentinelClient;
			if (sentinelClient == null)
			{
				hubService.UpdateMagHubClients(throwOnFailure: true);
				sentinelClient = hubService?.SentinelClient;
			}
			if (!sentinelClient.IsConnected)
				sentinelClient.StartConnectionMaintainer();
			await Task.Delay(1000);
			if (!sentinelClient.IsConnected)
			{
				var servers = string.Join("\r\n", sentinelClient.MagHubConfigUrl.MagHubServers.Select(i => i.ToString()));
				return $"Failed to connect to cloud server. ({sentinelClient.LastConnectionErrorMessage}) Please check your Dashboard URLs.\r\n\r\nCloud server URLs: \r\n" + servers;
			}
			else
				return "Connection OK!";
		}
		public async Task ClearCloudConnectConfig()
		{
			GetHubService()?.SentinelClient?.Close();
			GetHubService()?.MagnetoClient?.Close();
			GetSettingStorage().ClearMaghubClientSettings();
			// Takes a copy first so closing a collector can change sentinelCollectors without
			// breaking the loop.
			var collectors = sentinelCollectors.Values.ToList();
			foreach (var c in collectors)
				await c.CloseAsync(false);
			backupLink?.Dispose();
			// Cleared after disposal so a second call finds null and skips disposing again.
			backupLink = null;
			// Tells listeners that both cloud connections are now off, after the clients, settings
			// and collectors are already shut down.
			cloudConnectConfigChanged?.Invoke(new CloudConnectConfigChangedArgs { MagnetoEnabled = false, SentinelEnabled = false });
		}
	}
}
