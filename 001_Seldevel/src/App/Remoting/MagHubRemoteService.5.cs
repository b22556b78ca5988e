using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

using Remoting;

using Seldevel.Controller;
using Seldevel.NetworkDiscovery;
using Seldevel.Persistence;

using MagHubShared;

using App.Core;
using Seldevel.Model;

using App.Events;

namespace App.Remoting
{
	public partial class MagHubRemoteService : RemotableService, IPingServer, IPingServerSettings, IDisposable
	{
		public async Task<HostCollector> CreateCollectorAsync(string hostName, IPAddress address, string targetName, string configuration, TimeSpan traceInterval, string sessionUniqueId, long sessionId, CollectorMode mode, string magnetoUniqueId, string configId, long sentinelId, bool start, long requestId)
		{
			// Special target names are resolved only in the default mode. If discovery finds no
			// device, the original name and address are kept.
			if (mode == default(CollectorMode) && SidekickSpecialNameLookupOptions.IsSidekickTarget(targetName))
			{
				IEnumerable<DiscoveredDeviceInfoDTO> enumerable = await connectionFactory().A(targetName);
				if (enumerable.Any<DiscoveredDeviceInfoDTO>())
				{
					// Only the first discovered device is used, and an IP string that cannot be
					// parsed stops creation with a ConfigurationException.
					if (!IPAddress.TryParse(enumerable.FirstOrDefault<DiscoveredDeviceInfoDTO>().IPString, out address))
					{
						throw new ConfigurationException(HubSettings.HubConstants.pw() + targetName);
					}
					// The target name is cleared here, so DNS name resolution further down still
					// starts for discovered devices.
					targetName = string.Empty;
					hostName = address.ToString();
				}
			}
			// An earlier stored session with this id is deleted only in default or Sentinel mode,
			// and only when persistence is initialized.
			if (!string.IsNullOrEmpty(sessionUniqueId) && IsPersistenceInitialized() && (mode == default(CollectorMode) || mode == CollectorMode.Sentinel))
			{
				await migrationRunner.DeleteSessionAsync(sessionUniqueId);
			}
			HostCollector collector = await StartCollectorAsync(mode, sessionUniqueId, sessionId, magnetoUniqueId, configId, sentinelId, null);
			if (configuration != null)
			{
				await collector.ApplySettingsAsync(configuration);
			}
			hostName = hostName.Trim();
			if (traceInterval != default(TimeSpan))
			{
				collector.SetTraceInterval(traceInterval);
			}
			if (IsPersistenceInitialized())
			{
				SessionData session = await migrationRunner.CreateSessionAsync(collector.CollectorID, hostName, magnetoUniqueId, configId, sentinelId, sessionId, mode, !collector.FinalHopOnly, false, requestId);
				// The session name is the host name up to its first space, so "host1 lab rack"
				// gives "host1".
				session.SetName(hostName.Split(new char[]
				{
					' '
				}, 2).FirstOrDefault<string>());
				// Sentinel and Magneto sessions always persist locally. Other modes follow the
				// server's ad hoc setting.
				if (mode == CollectorMode.Sentinel || mode == CollectorMode.Magneto)
				{
					await session.SetPersistenceModeAsync(SessionPersistenceMode.PersistLocally);
				}
				else
				{
					await session.SetPersistenceModeAsync(GetSettingStorage().GetServerSettings().AdHocSettings.StartNewSessionsAdHocMode ? SessionPersistenceMode.AdHoc : SessionPersistenceMode.PersistLocally);
				}
				DynamicDnsMode dnsMode = (DynamicDnsMode)GetSettingStorage().GetServerSettings().DynamicDnsSettings.UpdateMode;
				await session.SetDynamicDnsModeAsync(dnsMode);
				collector.SetSessionKey(session.GetKey());
				await collector.AttachSessionAsync(session);
				await collector.SetTargetAsync(hostName, address, targetName);
				if (mode != CollectorMode.Magneto && string.IsNullOrEmpty(targetName))
				{
					collector.HostRegistry.BeginResolveDnsName(GetConfigurationSource(), collector.GetHost());
				}
				if (mode == CollectorMode.Sentinel)
				{
					using (await collector.DataRegistry.AcquireDisposableLockAsync(HubSettings.HubConstants.pX(), new object[0]))
					{
						await session.SaveAsync(collector.DataRegistry, collector.HostRegistry, true);
					}
				}
			}
			if (start)
			{
				await collector.StartAsync();
			}
			await RemoveCollectorAsync(collector);
			if (mode != CollectorMode.Sentinel && sessionState != null)
			{
				await sessionState.UpdateAsync(collector, collector.GetHost(), 0);
			}
			return collector;
		}

		/// <summary>
		/// Returns null when no collector is opened for the host.
		/// </summary>
		public async Task<string> ResolveSessionNameAsync(string hostName)
		{
			HostCollector collector = await OpenCollectorAsync(hostName, true, HubSettings.HubConstants.F());
			return collector?.CollectorID;
		}
	}
}
