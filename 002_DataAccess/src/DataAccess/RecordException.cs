/*
 * Declares an exception type whose three constructors pass an optional message and inner exception
 * to Exception.
 */
using System;
using System.Collections.Concurrent;

namespace DataAccess
{
	public class RecordException : Exception
	{
		public RecordException() { }
		public RecordException(string message) : base(message) { }
		public RecordException(string message, Exception innerException) : base(message, innerException) { }
	}
}
