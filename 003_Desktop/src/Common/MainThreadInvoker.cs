using System;

namespace Common
{
	/// <summary>Runs page work on the main thread through the call it is given.</summary>
	public class MainThreadInvoker
	{
		private readonly Action<Action> invokeOnMainThread;

		public MainThreadInvoker (Action<Action> invokeOnMainThread)
		{
			this.invokeOnMainThread = invokeOnMainThread;
		}

		public void Invoke (Action action)
		{
			invokeOnMainThread (action);
		}
	}
}
