using System;

using AppKit;
using Foundation;

using App.Remoting;
using Core;

namespace Desktop
{
	public partial class CloudConnectAppDelegate : NSApplicationDelegate
	{
		private static readonly DefaultAppInfo appInfo = new DefaultAppInfo();

		public static CloudConnectAppDelegate Instance { get; private set; }

		public static string ApplicationName => appInfo.GetDisplayName();

		public CloudConnectAppDelegate()
		{
			Instance = this;
		}

		public override void DidFinishLaunching(NSNotification notification)
		{
			Services.InstallAppInfo(appInfo);
			AppDomain.CurrentDomain.UnhandledException += (sender, e) => ErrorLogger.Instance.LogException((Exception)e.ExceptionObject);

			ConsoleLogger.WriteLineFormat(" {0} {1}", nameof(DidFinishLaunching), ApplicationName);
		}
	}
}
