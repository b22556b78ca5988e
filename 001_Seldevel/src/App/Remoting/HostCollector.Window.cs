using System.Threading.Tasks;
using Seldevel.Controller;

namespace App.Remoting
{
    public partial class HostCollector
    {
        public Task<CollectorStatus> GetStatusAsync() => Task.FromResult(Status);

        /// <summary>The target as typed: the host, then its alias when one was given.</summary>
        public string GetOriginalTargetWithAlias() => _TargetName;
    }
}
