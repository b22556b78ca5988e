using App.Remoting;

namespace Seldevel.Model
{
    /// <summary>
    /// A host selection that sample reads are limited to; a temporary one for a short data load
    /// names the single host whose samples are read.
    /// </summary>
    public class Hosts
    {
        private readonly HostRegistry registry;

        public Hosts(HostRegistry registry)
        {
            this.registry = registry;
        }

        public HostRecord TargetHost { get; private set; }

        public bool IsTemporaryForShortDataLoad { get; set; }

        public void SetTargetHostForShortDataLoad(HostRecord host)
        {
            TargetHost = host;
        }
    }
}
