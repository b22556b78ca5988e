using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using AppKit;
using Foundation;

using App.Remoting;
using Core;
using GridRows;
using Seldevel.Common;
using Seldevel.Controller;
using Seldevel.Licensing;
using Seldevel.Settings;

namespace Desktop
{
	public partial class CloudConnectAppDelegate : NSApplicationDelegate
	{
		private static readonly DefaultAppInfo appInfo = new DefaultAppInfo();

		public static CloudConnectAppDelegate Instance { get; private set; }

		public static string ApplicationName => appInfo.GetDisplayName();

		/// <summary>The program's engine: the ping server every window traces through.</summary>
		public static MagHubRemoteService PingServer { get; private set; }
		public static SettingStorage Storage { get; private set; }
		public static ClientSettings ClientSettings { get; private set; }
		public static ConfigurationStore ConfigurationStore { get; private set; }
		public static DnsResolver Resolver { get; private set; }
		public static EditionProvider EditionProvider { get; private set; }
		public static Edition Edition => EditionProvider.GetCurrent();

		/// <summary>This build is the full program, which runs in free mode until a licence is activated; not the separate free program.</summary>
		public static bool IsFreeProgram => false;

		/// <summary>The agents Cloud Connect lists: this computer, the account's sentinels, then the entry that manages them.</summary>
		public static List<ClientSentinelInfo> Sentinels { get; } = new List<ClientSentinelInfo>();

		private static readonly ClientSentinelInfo thisComputerSentinel = new ClientSentinelInfo { MachineName = LocalizationResources.Strings.ThisComputerSentinel, Hostname = Environment.MachineName };
		private static readonly ClientSentinelInfo manageSentinelsEntry = new ClientSentinelInfo { MachineName = LocalizationResources.Strings.ManageSentinelsItem };

		public CloudConnectAppDelegate()
		{
			Instance = this;
		}

		/// <summary>
		/// Creates the engine with its settings and licence (free mode until one is activated),
		/// opens its current squad and a trace window. Sessions the engine adopts open in trace
		/// windows.
		/// </summary>
		public override void DidFinishLaunching(NSNotification notification)
		{
			Services.InstallAppInfo(appInfo);
			AppDomain.CurrentDomain.UnhandledException += (sender, e) => ErrorLogger.Instance.LogException((Exception)e.ExceptionObject);

			ConsoleLogger.WriteLineFormat(" {0} {1}", nameof(DidFinishLaunching), ApplicationName);

			Storage = new SettingStorage();
			var licenseService = new LicenseService();
			EditionProvider = new EditionProvider(new Edition(licenseService));
			PingServer = new MagHubRemoteService(Storage, licenseService);
			Resolver = PingServer.GetDnsResolver();
			ClientSettings = new ClientSettings(Storage);
			ConfigurationStore = new ConfigurationStore(Storage);
			PingServer.AdoptionHandler = OpenAdoptedSessionsAsync;
			try
			{
				PingServer.OpenCurrentSquadAsync(ApplicationName).GetAwaiter().GetResult();
			}
			catch (Exception ex)
			{
				ErrorLogger.Instance.LogException(ex);
			}

			OpenTraceWindow();
		}

		/// <summary>Each adopted session opens in a new trace window.</summary>
		private async Task OpenAdoptedSessionsAsync(IEnumerable<string> sessionIds)
		{
			foreach (string sessionId in sessionIds)
			{
				var collector = await PingServer.GetCollectorByIDAsync(sessionId);
				if (collector != null)
				{
					await OpenTraceWindow().ReloadCollectorAsync(collector);
				}
			}
		}

		/// <summary>Opens a new, empty trace window.</summary>
		public TraceWindowController OpenTraceWindow()
		{
			var controller = new TraceWindowController();
			controller.Show();
			return controller;
		}

		/// <summary>A file the user opens goes to a new trace window.</summary>
		public override bool OpenFile(NSApplication sender, string filename)
		{
			TraceWindowController controller = OpenTraceWindow();
			FireAndForget.Run(controller.OpenCollectorFileAsync(filename), ErrorLogger.Instance.LogException);
			return true;
		}

		/// <summary>A Cloud Connect config link the program is opened with.</summary>
		public override void OpenUrls(NSApplication application, NSUrl[] urls)
		{
			foreach (NSUrl url in urls)
			{
				FireAndForget.Run(UseMagnetoConfigUrlAsync(url.AbsoluteString), ErrorLogger.Instance.LogException);
			}
		}

		/// <summary>Keeps a window's frame on the screen: it shrinks to fit and moves inside.</summary>
		public static SeldevelRect ConstrainToScreen(SeldevelRect rect)
		{
			var screen = NSScreen.MainScreen.VisibleFrame;
			float width = Math.Min(rect.Width, (float)screen.Width);
			float height = Math.Min(rect.Height, (float)screen.Height);
			float x = Math.Max((float)screen.X, Math.Min(rect.X, (float)(screen.X + screen.Width) - width));
			float y = Math.Max((float)screen.Y, Math.Min(rect.Y, (float)(screen.Y + screen.Height) - height));
			return new SeldevelRect(x, y, width, height);
		}
	}
}
