using System.Net;

namespace Seldevel.Model
{
    /// <summary>A host on a traced route, as callers of a collector see it.</summary>
    public interface IHost
    {
        int HostID { get; }
        string HostKey { get; }
        IPAddress IPAddress { get; }
        string HostName { get; }
        string AliasName { get; set; }
        string PreferredName { get; }
        /// <summary>The preferred name with the address beside it, when they differ.</summary>
        string FullDisplayName { get; }
        string GetProperty(string name);
    }
}
