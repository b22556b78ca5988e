using System;
using System.Threading.Tasks;
using MagHubClient;

namespace Seldevel.Controller
{
    /// <summary>
    /// The cloud link's clients as the ping server reads them, and its shutdown. Posting batches
    /// and the fuller shutdown come with the cloud link's other pieces; until then there are no
    /// batches to post.
    /// </summary>
    public partial class MagHubService : IDisposable
    {
        public SentinelClient SentinelClient => _sentinelClient;

        public MagnetoClient MagnetoClient => _magnetoClient;

        private Task postBatchAsync() => Task.CompletedTask;

        public void Dispose()
        {
            _sentinelClient = null;
            _magnetoClient = null;
        }
    }
}
