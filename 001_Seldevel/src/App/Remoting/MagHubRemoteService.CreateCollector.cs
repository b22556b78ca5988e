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
using Seldevel.Licensing;

namespace App.Remoting
{
	public partial class MagHubRemoteService : RemotableService, IPingServer, IPingServerSettings, IDisposable
	{
		public async Task<HostCollector> CreateCollectorAsync(string hostName, IPAddress address, string targetName, string configuration, TimeSpan traceInterval, string sessionUniqueId, long sessionId, CollectorMode mode, string magnetoUniqueId, string configId, long sentinelId, bool start, long requestId)
		{
			// A collector running under the same ID aborts creation before any stored session is
			// deleted or any collector is stopped.
			if (!string.IsNullOrEmpty(sessionUniqueId))
			{
				foreach (var runningId in GetRunningCollectorsIDs())
				{
					if (runningId.Equals(sessionUniqueId))
						throw new Exception("Another trace is already running on this collector.");
				}

				if (mode == CollectorMode.Diagnostic)
				{
					// Re-creating a diagnostic collector for the same session is refused when Sentinel
					// is enabled. Otherwise the old collector is stopped so the new one can take its
					// key.
					if (ContainsCollectorKey(collectorId: sessionUniqueId))
					{
						if (IsSentinelClientEnabled())
						{
							throw new Exception("Sentinel sessions are limited to one at a time on this Sentinel instance.");
						}

						StopCollector(sessionUniqueId);
					}
				}
			}
			if (!CanAcceptSession((uint)(collectors.Count + sentinelCollectors.Count), mode == CollectorMode.Sentinel))
				throw new Exception("No further sessions can be accepted.");
			// Special target names are resolved only in the default mode. If discovery finds no
			// device, the original name and address are kept.
			if (mode == default(CollectorMode) && SidekickSpecialNameLookupOptions.IsSidekickTarget(targetName))
			{
				IEnumerable<DiscoveredDeviceInfoDTO> enumerable = await deviceLookupFactory().LookupDevicesAsync(targetName);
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
				await DeleteSessionAsync(sessionUniqueId);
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
					collector.HostRegistry.BeginResolveDnsName(GetDnsResolver(), collector.GetTargetHost());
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
			// Outside agent mode a licence notice follows the start.
			if (IsSentinelClientEnabled() == false)
			{
				ILicense ls = null;

				// Outside agent mode every create waits a fixed 7 seconds before the licensing
				// refresh, so this method returns no sooner than that.
				await Task.Delay(7000);

				// A failed licensing refresh leaves ls null, and both notification branches below
				// are skipped.
				try {
					ls = GetLicenseProvider()();
				}
				catch (Exception) { }

				// The upsell notice takes priority over the trial notice, so at most one is
				// raised.
				if (ls != null && ls.IsFreeMode())
				{
					aLicensingServerError = $"A {ls.EffectiveMode} licence " + "(limited to stored session history)";
					await OnCollectorStatusChangedAsync(new LicenseStatusEventArgs($"\"{aLicensingServerError}\"") { CollectorID = collector.CollectorID, OldStatus = collector.Status, NewStatus = collector.Status },
						collector).ConfigureAwait(false);
				}
				else if (ls != null && ls.EffectiveMode == LicenseStatusMode.Trial)
				{
					aLicensingServerError = $"A {ls.EffectiveMode} licence";
					await OnCollectorStatusChangedAsync(new LicenseStatusEventArgs($"\"{aLicensingServerError}\"") { CollectorID = collector.CollectorID, OldStatus = collector.Status, NewStatus = collector.Status },
						collector).ConfigureAwait(false);
				}
			}
			await SaveSquadSessionAsync(collector);
			if (mode != CollectorMode.Sentinel && sessionState != null)
			{
				await sessionState.UpdateAsync(collector, collector.GetTargetHost(), 0);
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
