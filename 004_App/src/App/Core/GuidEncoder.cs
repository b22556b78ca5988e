namespace App.Core
{
	using System;
	using Utils;
	using Resources;

	public static class GuidEncoder
	{
		/// <summary>
		/// Takes Base32 string and returns GUID.
		/// GUID can be represented as Base32 string and then recovered back
		/// into original GUID with the help of this method.
		/// </summary>
		public static string ToGuidString( string value )
		{
			byte[] bytes = Base32.Decode( value );
			// Guid(byte[]) needs exactly 16 bytes. Any other length returns a fixed text instead
			// of throwing.
			if( bytes.Length == 16 ) return new Guid( bytes ).ToString();
			return AppConstants.Text11();
		}

		/// <summary>
		/// Takes GUID, which can be recovered to original Base32 string
		/// with the help of this method.
		/// </summary>
		public static string FromGuidString( string value )
		{
			// A parse failure is rethrown with the input placed before the message, and the
			// original error kept as the inner exception.
			try
			{ return Base32.Encode( Guid.Parse( value ).ToByteArray() ); }
			catch( Exception e ) { throw new Exception( value + AppConstants.Text43(), e ); }
		}

		/// <summary>
		/// Aliases for the two methods above.
		/// </summary>
		public static string ToGuidText( string value ) { return ToGuidString( value ); }
		public static string FromGuidText( string value ) { return FromGuidString( value ); }
	}
}
