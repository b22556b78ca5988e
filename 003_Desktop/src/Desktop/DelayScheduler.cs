using System;
using System.Threading.Tasks;

namespace Desktop
{
	public static class DelayScheduler
	{
		/// <summary>
		/// Completes once the delay has passed.
		/// </summary>
		public static Task DelayAsync(TimeSpan delay)
		{
			return Task.Delay(delay);
		}
	}
}
