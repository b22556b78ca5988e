/*
 * Declares an exception type whose constructors forward an optional message and inner exception to
 * Exception's constructors.
 */
using System;
using System.Collections.Concurrent;

namespace DataAccess
{
	public class StorageException : Exception
	{
		public StorageException() { }
		public StorageException(string message) : base(message) { }
		public StorageException(string message, Exception innerException) : base(message, innerException) { }
	}
}
