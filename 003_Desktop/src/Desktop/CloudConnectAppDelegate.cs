using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using AppKit;

using App.Text;
using App.Windows;
using Charts;
using MagHubShared;
using Seldevel.Controller;

namespace Desktop
{
	public partial class CloudConnectAppDelegate : NSApplicationDelegate
	{
		/// <summary>
		/// A null result from PingServer.GetSentinels() means nothing changed, so the list keeps its
		/// current contents; only a non-null result rebuilds it.
		/// </summary>
		public static async Task UpdateSentinelsListAsync()
		{
			var sentinels = await PingServer.GetSentinels();

			if (sentinels == null)
			{
				// No change
				return;
			}

			// The list is rebuilt in a fixed order: thisComputerSentinel first, then the fetched
			// sentinels, then manageSentinelsEntry last.
			Sentinels.Clear();

			Sentinels.Add(thisComputerSentinel);

			Sentinels.AddRange(sentinels);

			Sentinels.Add(manageSentinelsEntry);
		}

		public void SetSelectdSentinelByName(string name)
		{
			// Matching uses string.Equals and is case-sensitive. The first match wins, and no
			// match sets Selected to null.
			var item = Sentinels.FirstOrDefault(x => x.MachineName.Equals(name));

			PingServer.Sentinels.Selected = item;
		}

		public void SetSelectdSentinelById(long id)
		{
			var item = Sentinels.FirstOrDefault(x => x.ID.Equals(id));

			PingServer.Sentinels.Selected = item;
		}

		/// <summary>
		/// Returns true only for the first button (0), after the cloud config has been cleared.
		/// Button 1 runs ShowCloudConnectWindow() and returns false, as does any other result.
		/// </summary>
		private async Task<bool> ConfirmConfigChangeAsync(string alertMessage)
		{
			// A null or empty message is replaced with ConfigConstants.Prompts.ConfigInUseMessage.
			if (string.IsNullOrEmpty(alertMessage))
			{
				alertMessage = ConfigConstants.Prompts.ConfigInUseMessage;
			}

			var choice = Alerts.ShowChoiceAlert(
				StringTable.q(),
				alertMessage + Environment.NewLine,
				NSAlertStyle.Warning,
				new[]
				{
					AlertButton<int>.Create(StringTable.Q(), 0),
					AlertButton<int>.Create(StringTable.J(), 1),
					AlertButton<int>.Create(StringTable.K(), 2)
				});

			switch (choice)
			{
				case 0:
					await PingServer.ClearCloudConnectConfig();
					return true;
				case 1:
					ShowCloudConnectWindow();
					return false;
				default:
					return false;
			}
		}

		public async Task UseMagnetoConfigUrlAsync(string configUrl)
		{
			// Magneto config or activation URLs are logged as errors and never applied.
			if (MagHubConfigUrl.IsMagnetoConfigOrActivationUrl(configUrl))
			{
				ErrorLogger.Instance.LogException(new InvalidOperationException(LocalizationResources.Strings.CloudConnectControllerDeprecatedMessage));
				return; // Deprecated
			}

			// Check to see if we are configured
			var alreadyConfigured = await PingServer.IsSentinelEnabledAsync();
			if (alreadyConfigured == true)
			{
				// Replacing an existing configuration needs the user's confirmation; declining
				// leaves it untouched.
				var replace = await ConfirmConfigChangeAsync(ConfigConstants.Prompts.ReplaceConfigMessage);
				if (!replace)
				{
					return;
				}
			}

			if (PingServer != null)
			{
				await PingServer.UseMagHubConfigUrlAsync(configUrl, false);
			}
		}
	}
}
