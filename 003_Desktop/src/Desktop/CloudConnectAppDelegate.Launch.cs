using System;
using System.Collections.Generic;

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

		/// <summary>This build is the free program: free mode holds it to one trace per window.</summary>
		public static bool IsFreeProgram => true;

		/// <summary>The remote agents Cloud Connect lists.</summary>
		public static List<ClientSentinelInfo> Sentinels { get; } = new List<ClientSentinelInfo>();

		public CloudConnectAppDelegate()
		{
			Instance = this;
		}

		/// <summary>
		/// Creates the engine with its settings and licence (free mode until one is activated) and
		/// opens a trace window.
		/// </summary>
		public override void DidFinishLaunching(NSNotification notification)
		{
			Services.InstallAppInfo(appInfo);
			AppDomain.CurrentDomain.UnhandledException += (sender, e) => ErrorLogger.Instance.LogException((Exception)e.ExceptionObject);

			ConsoleLogger.WriteLineFormat(" {0} {1}", nameof(DidFinishLaunching), ApplicationName);

			PingServer?.Dispose();
			Storage = new SettingStorage();
			var licenseService = new LicenseService();
			EditionProvider = new EditionProvider(new Edition(licenseService));
			PingServer = new MagHubRemoteService(Storage, licenseService);
			Resolver = PingServer.GetConfigurationSource();
			ClientSettings = new ClientSettings(Storage);
			ConfigurationStore = new ConfigurationStore(Storage);

			OpenTraceWindow();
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
