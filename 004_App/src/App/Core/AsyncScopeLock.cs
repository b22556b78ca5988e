namespace App.Core
{
	using System;
	using System.Threading;
	using System.Threading.Tasks;
	using Utils;
	using System.Diagnostics;
	using Nito.AsyncEx;
	using System.Runtime.Versioning;
	using Resources;

	internal class InstanceToken
	{
		static long counter;
		/// <summary>
		/// Interlocked gives every instance its own id, starting at 1, even when instances are
		/// created concurrently.
		/// </summary>
		public long Id = Interlocked.Increment( ref counter );
	}

	/// <summary>
	/// Activity Constraint:
	///     Lock in outer method, potentially calling into inner method,
	///     which is lazy but multi-threaded singleton indirectly utilizing
	///     same async lock
	///     
	/// Best practice is to never let Task stop returning via WhenAny or WhenAll.
	/// In case of WhenAny against taking the lock with timeout, a deadlock can occur
	/// across task thread, if outer loop keeps breaking on timeout while inner one
	/// continues waiting for a lock.
	/// </summary>
	public class AsyncScopeLock
	{
		private InstanceToken? owner;
		readonly string name;
		readonly AsyncLocal<InstanceToken?> currentToken = new AsyncLocal<InstanceToken?>();
		readonly AsyncLock asyncLock = new AsyncLock();

		public AsyncScopeLock( string name ) { this.name = name; }

		public void EnsureToken()
		{
			if( currentToken.Value is null )
			{
				currentToken.Value = new InstanceToken();
			}
		}

		/// <summary>
		/// EnsureToken runs in this non-async frame so the AsyncLocal value stays with the caller
		/// and its child tasks. A value set inside an async method does not flow back out to the
		/// caller.
		/// </summary>
		public Task<System.IDisposable> AcquireAsync( System.TimeSpan timeout = default ) { EnsureToken(); return AcquireCoreAsync( timeout ); }

		/// <summary>
		/// https://stackoverflow.com/questions/10051544/safely-using-cancellationtokensource
		/// </summary>
		static readonly CancellationTokenSource CancelledSource = new CancellationTokenSource();

		class NoOpDisposable : System.IDisposable
		{ public void Dispose() { } }

		class ActionDisposable : System.IDisposable
		{
			readonly System.Action action;
			public ActionDisposable( System.Action action ) { this.action = action; }
			public void Dispose() { action(); }
		}

		async Task<System.IDisposable> AcquireCoreAsync( System.TimeSpan timeout = default )
		{
			InstanceToken? token = currentToken.Value;
			// The same logical flow already holds the lock, so it gets a no-op handle instead of
			// waiting on itself.
			if( owner is not null && owner == token ) // recursive lock
				return new NoOpDisposable();
			System.IDisposable result, handle;

			try
			{
				// With a token that is already cancelled, Nito's LockAsync takes the lock at once
				// if it is free and throws otherwise. This gives a quick try before the timed
				// wait.
				if( !CancelledSource.Token.IsCancellationRequested ) CancelledSource.Cancel();

				try
				{
					handle = await asyncLock.LockAsync( CancelledSource.Token );
				}
				catch( OperationCanceledException )
				{
					// A default timeout means a wait of five minutes.
					TimeSpan wait = timeout != default ? timeout : TimeSpan.FromMinutes( 5 );
					CancellationTokenSource? source = new CancellationTokenSource( wait );

					try
					{
						handle = await asyncLock.LockAsync( source.Token );
					}
					finally
					{
						if( source is not null )
							source.Dispose();
					}
				}

				owner = token;
				// The owner is cleared before the lock is released, so a waiter that takes the
				// lock next does not have its owner value overwritten.
				result = new ActionDisposable( () => { owner = null; handle.Dispose(); } );
			}
			catch( OperationCanceledException )
			{
				// Task cancelled - wait expired
				var message = AppConstants.Text50() + name + AppConstants.Text51();
				// Raised when the timed wait expires. The stack trace at that moment is stored in
				// Data.
				var error = new StoreException( message );
				error.Data[ AppConstants.Text52() ] = Environment.StackTrace;
				throw error;
			}

			return result;
		}
	}
}
