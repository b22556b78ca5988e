using System.Linq;
using System.Threading.Tasks;

namespace App.Remoting
{
    public partial class MagHubRemoteService
    {
        /// <summary>The running collector that holds the stored session with this ID; null if none.</summary>
        public Task<string> GetCollectorIDBySessionIDAsync(string sessionId)
        {
            var collector = ListActiveCollectors().OfType<HostCollector>().FirstOrDefault(c => c.Session?.SessionID == sessionId);
            return Task.FromResult(collector?.CollectorID);
        }
    }
}
