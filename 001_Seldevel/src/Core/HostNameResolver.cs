using Progress;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace Core
{
	public static class HostNameResolver
	{
		private static readonly ConcurrentDictionary<IPAddress, Task<string>> pendingLookups = new ConcurrentDictionary<IPAddress, Task<string>>();

		public static async Task<string> ResolveHostNameAsync(DnsClient dnsClient, IPAddress ipAddress)
		{
			// Concurrent calls for one address share a single lookup task; GetOrAdd may still run
			// the factory more than once under a race.
			Task<string> alreadyWorking = pendingLookups.GetOrAdd(ipAddress, async delegate(IPAddress address)
			{
				// Null when the lookup returns no names.
				return (await dnsClient.GetHostNamesAsync(address, false)).FirstOrDefault();
			});
			try
			{
				return await alreadyWorking;
			}
			finally
			{
				// The entry is removed once the stored lookup finishes, even one that finished
				// before GetOrAdd stored it, so results are not cached and a later call queries again.
				pendingLookups.TryRemove(new KeyValuePair<IPAddress, Task<string>>(ipAddress, alreadyWorking));
			}
		}
	}
}
