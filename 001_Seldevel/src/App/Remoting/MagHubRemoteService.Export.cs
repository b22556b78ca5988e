using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using App.Events;
using C;
using SessionFiles;
using Core;
using TraceTargets;
using Progress;
using Newtonsoft.Json.Linq;
using Nito.AsyncEx;
using Remoting;
using Seldevel.Controller;
using Seldevel.Licensing;
using Seldevel.Model;

namespace App.Remoting
{
    public partial class MagHubRemoteService : RemotableService, IPingServer, IPingServerSettings, IDisposable
    {
        async Task<byte[]> ExportAsync(LicenseStatusMode license, DateTime start, DateTime end, string collectorId, int width)
        {
            var name = Host.GetUserName();
            // Without a valid license the archive is written with an empty name.
            if (!LicenseChecker.IsLicensed(license))
                name = string.Empty;

            DateRange range = null;
            // A default start means no range, and the end is then ignored.
            if (start != default(DateTime))
            {
                range = new DateRange();
                range.SetStartTicks(start.Ticks);
                range.SetEndTicks(end.Ticks);
            }

            var collector = FindCollector(collectorId);
            try
            {
                // Both -1 and values above the maximum become MaxBufferSize. Other values pass
                // unchanged.
                if (width == -1 || width > MaxBufferSize)
                    width = MaxBufferSize;

                using (var ms = new MemoryStream())
                {
                    await ArchiveWriter.WriteAsync(collector, ms, name, Host.GetDisplayName(), Host.GetBuildInfo().GetVersion(), Host.GetBuildInfo().GetMachineId(), width, range);

                    return ms.ToArray();
                }
            }
            finally
            {
                await sessionManager.RemoveAsync(collector);
            }
        }

        async Task WriteCsvAsync(string collectorId, Stream output, bool includeHeader, string label, DateRange range, CancellationToken cancellationToken)
        {
            await FindCollector(collectorId).WriteCsvAsync(output, includeHeader, label, range, cancellationToken);
        }

        private sealed class ProgressRemover
        {
            public MagHubRemoteService Host;
            public ProgressInfo Progress;

            public ProgressRemover()
            {
            }

            internal void RemoveProgress()
            {
                lock (Host.progressByCollector)
                {
                    Host.progressByCollector.Remove(Progress.LoaderID);
                }
            }

            internal void RemoveProgressEntry()
            {
                lock (Host.progressByCollector)
                {
                    Host.progressByCollector.Remove(Progress.LoaderID);
                }
            }
        }

        private sealed class ProgressDisposer
        {
            public ProgressInfo Progress;

            public ProgressDisposer()
            {
            }

            /// <summary>
            /// The progress object stays undisposed for ten seconds after this starts. The delay
            /// cannot be cancelled.
            /// </summary>
            internal async Task DisposeAfterDelayAsync()
            {
                await Task.Delay(TimeSpan.FromSeconds(10));
                Progress.Dispose();
            }
        }
    }
}
