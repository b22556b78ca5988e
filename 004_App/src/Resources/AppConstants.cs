/*
 * Serves a fixed set of texts from one embedded byte table. The static constructor allocates the
 * 54-slot cache and rewrites the table in place by XOR with each byte's position and 170. After
 * that, every accessor returns its cached string or, on its first call, has Decode turn its own
 * fixed slice of the table into a UTF-8 string and store it in the accessor's slot. Each accessor
 * owns one slot index, one offset and one length, and the slices follow each other with no gaps.
 * The accessors, the cache size and the table must therefore change together.
 */
namespace Resources
{
	using System.Runtime.InteropServices;
	using System.Text;
	using Utils;

	[StructLayout( LayoutKind.Auto, CharSet = CharSet.Auto )]
	internal class AppConstants
	{
		/// <summary>
		/// The static constructor rewrites this array in place, and Decode only ever reads it
		/// afterwards. Applying the same XOR loop a second time would bring back the stored form,
		/// because XOR with identical values cancels out.
		/// </summary>
		internal static byte[] encodedData;

		/// <summary>
		/// One slot per accessor, Text00 to Text52 and Q, so the array holds 54 entries. A null slot
		/// means the text has not been decoded yet.
		/// </summary>
		internal static string[] stringCache;

		/// <summary>
		/// Converts length bytes starting at offset with Encoding.UTF8, stores the text in
		/// stringCache[index] and returns it, since the assignment expression itself is the return
		/// value. offset + length must not pass the end of encodedData, or GetString throws
		/// ArgumentOutOfRangeException. Length counts bytes, so a slice holding multi-byte
		/// sequences yields fewer characters than its length.
		/// </summary>
		static string Decode( int index, int offset, int length ) { var text = Encoding.UTF8.GetString( encodedData, offset, length ); return stringCache[ index ] = text; }

		/// <summary>
		/// ?? tests only for null, so once a slot is filled, later calls return the stored string
		/// without reading encodedData again. Two callers that find the same slot empty at once may
		/// both decode, and each stores a string built from the same bytes.
		/// </summary>
		public static string Text00() { return stringCache[ 0 ] ?? Decode( 0, 0, 53 ); }
		/// <summary>
		/// Slices are packed end to end. Text00 covers bytes 0 to 52 (offset 0, length 53), so
		/// Text01 starts at 0 + 53 = 53 and ends before 53 + 2 = 55, where Text02 begins. Changing
		/// one length means shifting every later offset by the same amount.
		/// </summary>
		public static string Text01() { return stringCache[ 1 ] ?? Decode( 1, 53, 2 ); }
		public static string Text02() { return stringCache[ 2 ] ?? Decode( 2, 55, 6 ); }
		public static string Text03() { return stringCache[ 3 ] ?? Decode( 3, 61, 42 ); }
		public static string Text04() { return stringCache[ 4 ] ?? Decode( 4, 103, 1 ); }
		public static string Text05() { return stringCache[ 5 ] ?? Decode( 5, 104, 6 ); }
		public static string Text06() { return stringCache[ 6 ] ?? Decode( 6, 110, 2 ); }
		public static string Text07() { return stringCache[ 7 ] ?? Decode( 7, 112, 28 ); }
		public static string Text08() { return stringCache[ 8 ] ?? Decode( 8, 140, 34 ); }
		public static string Text09() { return stringCache[ 9 ] ?? Decode( 9, 174, 62 ); }
		public static string Text10() { return stringCache[ 10 ] ?? Decode( 10, 236, 1 ); }
		/// <summary>
		/// A length of 0 makes Decode return an empty string. That string is non-null, so it is
		/// cached like any other. Text12 starts at the same offset, 237, because this slice takes
		/// no bytes.
		/// </summary>
		public static string Text11() { return stringCache[ 11 ] ?? Decode( 11, 237, 0 ); }
		public static string Text12() { return stringCache[ 12 ] ?? Decode( 12, 237, 32 ); }
		public static string Text13() { return stringCache[ 13 ] ?? Decode( 13, 269, 5 ); }
		public static string Text14() { return stringCache[ 14 ] ?? Decode( 14, 274, 12 ); }
		public static string Text15() { return stringCache[ 15 ] ?? Decode( 15, 286, 31 ); }
		public static string Text16() { return stringCache[ 16 ] ?? Decode( 16, 317, 4 ); }
		public static string Text17() { return stringCache[ 17 ] ?? Decode( 17, 321, 16 ); }
		public static string Text18() { return stringCache[ 18 ] ?? Decode( 18, 337, 16 ); }
		public static string Text19() { return stringCache[ 19 ] ?? Decode( 19, 353, 62 ); }
		public static string Text20() { return stringCache[ 20 ] ?? Decode( 20, 415, 36 ); }
		public static string Text21() { return stringCache[ 21 ] ?? Decode( 21, 451, 46 ); }
		public static string Text22() { return stringCache[ 22 ] ?? Decode( 22, 497, 3 ); }
		public static string Text23() { return stringCache[ 23 ] ?? Decode( 23, 500, 1 ); }
		public static string Text24() { return stringCache[ 24 ] ?? Decode( 24, 501, 3 ); }
		public static string Text25() { return stringCache[ 25 ] ?? Decode( 25, 504, 1 ); }
		public static string Text26() { return stringCache[ 26 ] ?? Decode( 26, 505, 1 ); }
		public static string Text27() { return stringCache[ 27 ] ?? Decode( 27, 506, 2 ); }
		public static string Text28() { return stringCache[ 28 ] ?? Decode( 28, 508, 2 ); }
		public static string Text29() { return stringCache[ 29 ] ?? Decode( 29, 510, 2 ); }
		public static string Text30() { return stringCache[ 30 ] ?? Decode( 30, 512, 2 ); }
		public static string Text31() { return stringCache[ 31 ] ?? Decode( 31, 514, 4 ); }
		public static string Text32() { return stringCache[ 32 ] ?? Decode( 32, 518, 23 ); }
		public static string Text33() { return stringCache[ 33 ] ?? Decode( 33, 541, 4 ); }
		public static string Text34() { return stringCache[ 34 ] ?? Decode( 34, 545, 3 ); }
		public static string Text35() { return stringCache[ 35 ] ?? Decode( 35, 548, 4 ); }
		public static string Text36() { return stringCache[ 36 ] ?? Decode( 36, 552, 6 ); }
		public static string Text37() { return stringCache[ 37 ] ?? Decode( 37, 558, 6 ); }
		public static string Text38() { return stringCache[ 38 ] ?? Decode( 38, 564, 1 ); }
		public static string Text39() { return stringCache[ 39 ] ?? Decode( 39, 565, 18 ); }
		public static string Text40() { return stringCache[ 40 ] ?? Decode( 40, 583, 31 ); }
		public static string Text41() { return stringCache[ 41 ] ?? Decode( 41, 614, 30 ); }
		public static string Text42() { return stringCache[ 42 ] ?? Decode( 42, 644, 36 ); }
		public static string Text43() { return stringCache[ 43 ] ?? Decode( 43, 680, 25 ); }
		public static string Text44() { return stringCache[ 44 ] ?? Decode( 44, 705, 24 ); }
		public static string Text45() { return stringCache[ 45 ] ?? Decode( 45, 729, 26 ); }
		public static string Text46() { return stringCache[ 46 ] ?? Decode( 46, 755, 28 ); }
		public static string Text47() { return stringCache[ 47 ] ?? Decode( 47, 783, 52 ); }
		public static string Text48() { return stringCache[ 48 ] ?? Decode( 48, 835, 6 ); }
		public static string Text49() { return stringCache[ 49 ] ?? Decode( 49, 841, 4 ); }
		public static string Text50() { return stringCache[ 50 ] ?? Decode( 50, 845, 25 ); }
		public static string Text51() { return stringCache[ 51 ] ?? Decode( 51, 870, 2 ); }
		/// <summary>
		/// Ends at 872 + 14 = 886, the highest end offset of any slice, so encodedData needs at
		/// least 886 bytes.
		/// </summary>
		public static string Text52() { return stringCache[ 52 ] ?? Decode( 52, 872, 14 ); }
		/// <summary>
		/// Uses slot 53, the last of the 54 cache slots, with a zero-length slice at 886. A new
		/// accessor after it would need slot 54 and a larger cache.
		/// </summary>
		public static string Q() { return stringCache[ 53 ] ?? Decode( 53, 886, 0 ); }

		/// <summary>
		/// The runtime runs this constructor once, before the first use of any static member.
		/// Decode therefore always sees an allocated cache and already-converted bytes.
		/// </summary>
		static AppConstants()
		{
			// The size must match the number of accessors. An index past 53 throws
			// IndexOutOfRangeException.
			stringCache = new string[ 54 ];
			// The collection expression builds a fresh array, and this constructor runs only once,
			// so the loop below never converts bytes that were already converted.
			encodedData = [ 239, 217, 218, 198, 220, 143, 197, 195, 212, 204, 203, 200, 200, 192, 132, 201, 213, 220, 152, 216, 221, 203, 213, 210, 220, 147, 217, 223, 150, 243, 209, 215, 229, 254, 230, 234, 235, 195, 227, 234, 229, 234, 238, 230, 213, 243, 246, 228, 238, 254, 255, 224, 190, 179, 188, 255, 231, 245, 246, 244, 228, 212, 245, 251, 132, 132, 156, 201, 139, 129, 159, 152, 144, 134, 192, 148, 136, 148, 148, 128, 153, 146, 158, 144, 155, 155, 220, 150, 155, 157, 148, 209, 153, 145, 212, 177, 171, 191, 173, 157, 167, 162, 169, 237, 226, 183, 175, 174, 173, 231, 169, 182, 187, 181, 248, 188, 166, 171, 174, 188, 242, 176, 184, 176, 164, 182, 183, 161, 79, 89, 8, 94, 79, 92, 12, 75, 77, 86, 78, 69, 79, 73, 82, 68, 86, 82, 92, 25, 91, 81, 88, 84, 92, 84, 16, 82, 94, 86, 70, 84, 105, 127, 109, 123, 46, 120, 109, 126, 34, 101, 111, 116, 104, 99, 52, 52, 40, 40, 44, 44, 40, 40, 36, 36, 83, 81, 83, 85, 83, 81, 83, 93, 35, 33, 35, 37, 35, 33, 35, 61, 51, 49, 51, 53, 51, 49, 51, 61, 35, 33, 25, 27, 29, 27, 25, 27, 21, 27, 25, 27, 29, 27, 25, 27, 37, 59, 57, 59, 61, 59, 57, 59, 53, 59, 57, 59, 107, 15, 125, 125, 11, 104, 28, 108, 111, 26, 106, 27, 21, 9, 6, 27, 29, 25, 4, 7, 235, 248, 154, 253, 251, 248, 244, 238, 251, 238, 148, 227, 145, 209, 197, 201, 207, 222, 220, 208, 205, 207, 208, 220, 203, 147, 222, 208, 219, 210, 147, 206, 186, 246, 175, 169, 231, 252, 172, 227, 237, 247, 160, 224, 166, 241, 229, 233, 243, 255, 184, 226, 175, 226, 188, 244, 252, 179, 235, 163, 235, 196, 220, 212, 219, 138, 155, 140, 130, 157, 133, 140, 145, 208, 216, 213, 223, 215, 133, 214, 200, 195, 193, 205, 201, 158, 134, 206, 198, 146, 135, 157, 197, 195, 159, 159, 187, 251, 249, 251, 253, 251, 249, 251, 245, 251, 249, 160, 164, 164, 160, 160, 188, 188, 176, 176, 180, 180, 176, 176, 188, 188, 160, 160, 164, 164, 160, 160, 92, 92, 80, 80, 84, 110, 110, 110, 102, 102, 102, 102, 110, 110, 110, 110, 118, 118, 118, 118, 110, 110, 110, 110, 102, 102, 102, 102, 110, 110, 110, 124, 100, 123, 125, 125, 46, 108, 109, 99, 108, 108, 116, 33, 100, 98, 36, 117, 123, 105, 107, 124, 122, 63, 125, 110, 50, 114, 126, 49, 95, 71, 52, 120, 11, 24, 3, 42, 15, 1, 76, 3, 13, 23, 64, 4, 30, 23, 5, 11, 30, 91, 15, 16, 10, 23, 92, 25, 27, 21, 22, 20, 4, 18, 26, 1, 106, 2, 24, 105, 47, 43, 40, 63, 39, 48, 51, 97, 50, 62, 52, 32, 41, 26, 20, 21, 113, 62, 48, 49, 98, 17, 27, 19, 27, 21, 19, 23, 254, 233, 230, 210, 158, 210, 255, 229, 227, 150, 145, 147, 241, 206, 208, 205, 232, 232, 249, 252, 208, 220, 206, 196, 194, 199, 217, 222, 216, 133, 141, 133, 186, 239, 233, 240, 230, 224, 249, 255, 239, 234, 238, 244, 242, 226, 247, 224, 249, 244, 246, 253, 237, 202, 242, 246, 252, 252, 231, 255, 182, 195, 237, 229, 143, 168, 135, 141, 139, 213, 204, 174, 131, 141, 142, 142, 146, 199, 147, 151, 147, 143, 157, 217, 139, 145, 143, 136, 130, 131, 159, 131, 130, 146, 144, 213, 190, 178, 184, 172, 244, 239, 143, 172, 172, 173, 175, 181, 230, 181, 161, 164, 190, 251, 173, 183, 173, 170, 172, 173, 189, 161, 164, 180, 178, 247, 160, 172, 90, 78, 18, 9, 30, 30, 30, 30, 22, 22, 22, 22, 30, 30, 69, 71, 89, 95, 93, 95, 89, 87, 85, 87, 89, 95, 93, 95, 89, 71, 69, 71, 121, 127, 125, 127, 121, 119, 117, 119, 34, 106, 115, 111, 33, 115, 36, 100, 58, 109, 121, 117, 119, 123, 60, 110, 119, 96, 99, 120, 121, 121, 52, 92, 46, 63, 1, 4, 11, 0, 25, 25, 66, 20, 1, 8, 18, 14, 10, 2, 90, 29, 23, 11, 94, 19, 19, 30, 25, 39, 25, 28, 19, 24, 1, 1, 106, 60, 41, 32, 58, 38, 34, 42, 98, 37, 47, 51, 102, 43, 43, 38, 49, 97, 120, 13, 54, 58, 124, 50, 34, 54, 34, 48, 34, 62, 59, 59, 138, 195, 201, 218, 142, 219, 197, 192, 199, 199, 128, 206, 211, 211, 138, 236, 212, 205, 217, 213, 215, 219, 156, 233, 211, 192, 219, 226, 194, 214, 192, 192, 249, 171, 233, 239, 250, 234, 254, 173, 193, 236, 238, 245, 239, 233, 241, 224, 205, 242, 236, 241, 190, 249, 243, 239, 178, 209, 249, 255, 242, 195, 251, 193, 137, 152, 200, 187, 139, 156, 153, 129, 150, 151, 129, 146, 141, 179, 141, 136, 159, 148, 141, 141, 222, 136, 157, 148, 134, 154, 158, 150, 214, 145, 155, 135, 234, 167, 167, 170, 165, 239, 226, 237, 150, 171, 169, 178, 149, 179, 165, 166, 177, 143, 170, 184, 189, 186 ];

			// Each byte is XORed with its position and with 170, and the cast to byte keeps only
			// the low eight bits of the int result. For example, position 256 gives 256 ^ 170 =
			// 426, whose low eight bits are 170, the same mask as position 0, so the mask pattern
			// repeats every 256 bytes.
			for( var x = 0; x < encodedData.Length; x++ ) encodedData[ x ] = ( byte )( encodedData[ x ] ^ x ^ 170 );
		}
	}
}
