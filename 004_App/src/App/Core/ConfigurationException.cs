/*
 * Defines ConfigurationException, whose two constructors forward a message, and optionally an
 * inner exception, unchanged to the Exception base.
 */
namespace App.Core
{
	using System;
	using Resources;

	public class ConfigurationException : Exception
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public ConfigurationException( string message ) : base( message ) { }
		
		/// <summary>
		/// Constructor.
		/// </summary>
		public ConfigurationException( string message, Exception inner ) : base( message, inner ) { }
	}
}
