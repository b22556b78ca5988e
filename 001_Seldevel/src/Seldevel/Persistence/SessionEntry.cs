using System;
using System.Linq;
using System.Threading.Tasks;
using App.Remoting;
using Seldevel.Model;

namespace Seldevel.Persistence
{
    /// <summary>
    /// The open session list: it hears of each collector's target host, which joins the open
    /// squad's all-targets summary once.
    /// </summary>
    public class SessionEntry
    {
        private readonly Func<SummaryCollection> allTargets;

        public SessionEntry(Func<SummaryCollection> allTargets)
        {
            this.allTargets = allTargets;
        }

        public Task UpdateAsync(HostCollector collector, IHost host, int index)
        {
            var summary = allTargets();
            if (summary == null || host == null || summary.GetEntries().Any(entry => entry.Collector == collector))
                return Task.CompletedTask;
            return summary.AddSessionAsync(collector, host, index);
        }
    }
}
