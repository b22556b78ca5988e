namespace Utils
{
	using System;
	using System.Text;

	/// <summary>
	/// Base32 codec (RFC 4648 alphabet, no padding), used by GuidEncoder to carry a GUID's bytes as text.
	/// </summary>
	public static class Base32
	{
		const string Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";

		/// <summary>
		/// Decodes Base32 text to bytes. Case and trailing '=' padding are ignored; a character
		/// outside the alphabet throws FormatException.
		/// </summary>
		public static byte[] Decode( string text )
		{
			text = text.TrimEnd( '=' ).ToUpperInvariant();
			var bytes = new byte[ text.Length * 5 / 8 ];
			int buffer = 0, bits = 0, index = 0;
			foreach( var c in text )
			{
				int value = Alphabet.IndexOf( c );
				if( value < 0 ) throw new FormatException( c.ToString() );
				buffer = ( buffer << 5 ) | value;
				bits += 5;
				if( bits < 8 ) continue;
				bits -= 8;
				bytes[ index++ ] = ( byte )( buffer >> bits );
			}
			return bytes;
		}

		/// <summary>
		/// Encodes bytes as Base32 text with no padding.
		/// </summary>
		public static string Encode( byte[] data )
		{
			var text = new StringBuilder( ( data.Length * 8 + 4 ) / 5 );
			int buffer = 0, bits = 0;
			foreach( var b in data )
			{
				buffer = ( buffer << 8 ) | b;
				bits += 8;
				while( bits >= 5 )
				{
					bits -= 5;
					text.Append( Alphabet[ ( buffer >> bits ) & 31 ] );
				}
			}
			if( bits > 0 ) text.Append( Alphabet[ ( buffer << ( 5 - bits ) ) & 31 ] );
			return text.ToString();
		}
	}
}
