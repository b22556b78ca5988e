/*
 * Defines StorageException, whose two constructors forward a message, and optionally an inner
 * exception, unchanged to the Exception base.
 */
namespace App.Core
{
	using System;
	using Resources;

	public class StorageException : Exception
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public StorageException( string message ) : base( message ) { }

		/// <summary>
		/// Constructor.
		/// </summary>
		public StorageException( string message, Exception inner ) : base( message, inner ) { }
	}
}
