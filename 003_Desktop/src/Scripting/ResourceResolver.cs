using System;

namespace Scripting
{
	/// <summary>Where the page finds a resource it names: the host's resource lookup.</summary>
	public class ResourceResolver
	{
		private readonly Func<string, string> resolve;

		public ResourceResolver (Func<string, string> resolve)
		{
			this.resolve = resolve;
		}
	}
}
