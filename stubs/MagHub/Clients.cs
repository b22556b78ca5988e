// Stand-in for the maker's MagHubClient library: the hub clients the cloud link holds. No hub is
// reachable from these machines, so a client is never connected and has no unique ID until one
// is assigned.
using System.Threading.Tasks;

namespace MagHubClient
{
    public enum StreamConnectionResult
    {
        Accepted = 0,
        Rejected
    }

    public class SentinelClient
    {
        public string SentinelUniqueID { get; set; }
    }

    public class MagnetoClient
    {
        public string MagnetoUniqueID { get; set; }
    }
}

namespace MagHubShared
{
    public static class SidekickSpecialNameLookupOptions
    {
        /// <summary>Special target names ask the hub's network discovery for a device; they are bracketed, as "[router]".</summary>
        public static bool IsSidekickTarget(string targetName)
        {
            return !string.IsNullOrEmpty(targetName) && targetName.StartsWith("[") && targetName.EndsWith("]");
        }
    }
}

namespace MagHubShared.Data_Transfer_Objects
{
    public class SentinelInfo
    {
        public string SentinelID { get; set; }
    }
}
