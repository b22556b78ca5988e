using System;
using System.Net;
using System.Threading.Tasks;
using Remoting;
using Seldevel.Controller;

namespace App.Remoting
{
    public partial class MagHubRemoteService : RemotableService, IPingServer, IPingServerSettings, IDisposable
    {
        public async Task<string> RunLocalTrace(string targetDesc, IPAddress targetIP, string hostName, string team, TimeSpan traceInterval, string teamGuid, bool createLocalCloudConnectSession)
        {
            // Unlike RunTrace, this takes no account lock and does no licence or hub check.
            // Session and sentinel ids are zero.
            var cloudSession = await CreateCollectorAsync(targetDesc, targetIP, hostName, team, traceInterval, teamGuid, 0, CollectorMode.AnalyzeLocally, null, null, 0, createLocalCloudConnectSession, 0);
            return cloudSession.CollectorID;
        }
    }
}
