/*
 * Defines CacheException, whose two constructors pass a message, and optionally an inner
 * exception, straight to Exception.
 */
namespace App.Core
{
	using System;
	using Resources;

	public class CacheException : Exception
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public CacheException( string message ) : base( message ) { }

		/// <summary>
		/// Constructor.
		/// </summary>
		public CacheException( string message, Exception inner ) : base( message, inner ) { }
	}
}
