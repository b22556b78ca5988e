using System;
using System.Threading;
using Desktop;
using SystemConfiguration;
using Xunit;

namespace Seldevel.Tests
{
	public class PageHostTests
	{
		static readonly TimeSpan Patience = TimeSpan.FromSeconds(30);

		[Fact]
		public void NetworkMonitorReportsAChangeItIsToldOf()
		{
			using var monitor = new NetworkReachabilityMonitor();
			using var changed = new ManualResetEventSlim();
			EventHandler<EventArgs> handler = (sender, e) => changed.Set();
			monitor.AddChangedHandler(handler);

			DynamicStore.NotifyChange();
			Assert.True(changed.Wait(Patience));

			// A removed handler hears of no later change; after Dispose the store is off the run loop.
			changed.Reset();
			monitor.RemoveChangedHandler(handler);
			DynamicStore.NotifyChange();
			Assert.False(changed.IsSet);
		}
	}
}
