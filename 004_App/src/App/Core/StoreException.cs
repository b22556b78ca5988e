namespace App.Core
{
	using System;
	using Resources;

	/// <summary>
	/// Exception thrown if waiting for a lock expired.
	/// Most likely cause of this exception is either a deadlock
	/// or excessive load.
	/// </summary>
	public class StoreException : Exception
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public StoreException() : base( AppConstants.Text44() )
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public StoreException( string message ) : base( AppConstants.Text45() + message )
		{
		}
	}
}
