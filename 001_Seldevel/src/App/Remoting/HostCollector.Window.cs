using System.Threading.Tasks;
using Seldevel.Controller;

namespace App.Remoting
{
    public partial class HostCollector
    {
        public Task<CollectorStatus> GetStatusAsync() => Task.FromResult(Status);

        /// <summary>The target as typed: the host, then its alias when one was given.</summary>
        public string GetOriginalTargetWithAlias()
        {
            string host = _TargetHost?.HostName ?? _TargetHost?.IPAddress?.ToString();
            return string.IsNullOrEmpty(_TargetName) || _TargetName == host ? host : host + " " + _TargetName;
        }
    }
}
