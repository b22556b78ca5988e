namespace App.Core
{
	/// <summary>
	/// Helpers that call each subscriber of an async multicast delegate on its own and combine the
	/// tasks the subscribers return.
	/// </summary>
	public static class EventExtensions
	{
		/// <summary>
		/// Invokes every handler and returns a task that completes when all of them have completed.
		/// </summary>
		public static System.Threading.Tasks.Task Broadcast<TMessage>( AsyncNotifier<TMessage>? handler, object sender, TMessage message ) { return handler.BroadcastAsync<TMessage>( sender, message ); }

		/// <summary>
		/// Invokes every handler and returns a task that completes when all of them have completed.
		/// </summary>
		public static System.Threading.Tasks.Task Broadcast ( AsyncNotifier? handler, object sender ) { return handler.BroadcastAsync( sender ); }

		/// <summary>
		/// Invokes every handler and returns a task that completes when all of them have completed.
		/// </summary>
		public static System.Threading.Tasks.Task BroadcastAsync<TMessage>( this AsyncNotifier<TMessage>? handler, object sender, TMessage message )
		{
			if( handler != null )
			{
				var tasks = new System.Collections.Generic.List<System.Threading.Tasks.Task>();

				// Calling the multicast delegate directly would return only the last subscriber's
				// task, so the invocation list is walked to collect every task.
				foreach( System.Delegate entry in handler.GetInvocationList() )
				{
					AsyncNotifier<TMessage>? single = entry as AsyncNotifier<TMessage>;
					if( single != null )
					{
						// A handler that throws before returning a task ends the loop here, and
						// the handlers after it are not called.
						tasks.Add( single( sender, message ) );
					}
				}

				// With no tasks, WhenAll completes at once. If any handler faults, the combined
				// task faults after all of them have finished.
				return System.Threading.Tasks.Task.WhenAll( tasks.ToArray() );
			}

			// A null delegate means there are no subscribers.
			return System.Threading.Tasks.Task.CompletedTask;
		}

		/// <summary>
		/// Invokes every handler and returns a task that completes when all of them have completed.
		/// </summary>
		public static System.Threading.Tasks.Task BroadcastAsync( this AsyncNotifier? handler, object sender )
		{
			if( handler != null )
			{
				var tasks = new System.Collections.Generic.List<System.Threading.Tasks.Task>();

				foreach( System.Delegate entry in handler.GetInvocationList() )
				{
					AsyncNotifier? single = entry as AsyncNotifier;
					if( single != null )
					{
						tasks.Add( single( sender ) );
					}
				}

				return System.Threading.Tasks.Task.WhenAll( tasks.ToArray() );
			}

			return System.Threading.Tasks.Task.CompletedTask;
		}
	}
}
