using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using AppKit;
using TraceTargets;
using Desktop;
using LocalizationResources;
using Seldevel.ImportExport;
using Seldevel.Model;

namespace GridRows
{
   public partial class TraceWindowController
   {
      /// <summary>An address typed as such is used as it is; a name is looked up, and one that does not resolve is no trace target.</summary>
      private async Task<IPAddress> ResolveAddressAsync(TraceFileRef traceFile)
      {
         string host = TargetDescriptor.Parse(traceFile.TargetName, false).Host;
         if (IPAddress.TryParse(host, out IPAddress address))
         {
            return address;
         }

         try
         {
            return await CloudConnectAppDelegate.Resolver.ResolveAddressAsync(host) ?? throw new TraceTargetException(host);
         }
         catch (SocketException)
         {
            throw new TraceTargetException(host);
         }
      }

      /// <summary>Waits, up to two trace intervals, for the running trace's next reply from its target.</summary>
      private void WaitForProbe(TraceFileRef traceFile, string target)
      {
         var collector = ViewModel.Collector;
         IHost host = collector?.TargetHost;
         if (host == null)
         {
            return;
         }

         DateTime until = DateTime.UtcNow + ViewModel.RefreshInterval + ViewModel.RefreshInterval;
         DateTime asked = DateTime.UtcNow;
         while (DateTime.UtcNow < until && !collector.IsClosed)
         {
            var stats = collector.GetTraceStatsByHostIDsAsync(new[] { host.HostID }, asked, DateTime.UtcNow, null).GetAwaiter().GetResult();
            if (stats.Stats[0].GetValue(HostStatDefList.TotalCountDef, 0) > 0)
            {
               return;
            }
            Thread.Sleep(100);
         }
      }

      private void ShowTargetChangeDuringTraceDialog()
      {
         _ = Alerts.ShowSheetAsync(Window, Strings.TargetChangeDuringTraceMessage, NSAlertStyle.Warning);
      }
   }
}
