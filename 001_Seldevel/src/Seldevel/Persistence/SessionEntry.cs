using System.Threading.Tasks;
using App.Remoting;
using Seldevel.Model;

namespace Seldevel.Persistence
{
    /// <summary>The open session list: it hears of each collector's target host.</summary>
    public class SessionEntry
    {
        public Task UpdateAsync(HostCollector collector, IHost host, int index)
        {
            return Task.CompletedTask;
        }
    }
}
