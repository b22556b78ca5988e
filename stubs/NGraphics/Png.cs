// Writes a blank (fully transparent) PNG of a given size: the one image the renderer stand-ins
// make. Shared by stubs/NGraphics and stubs/Xamarin.Mac.
using System.IO;
using System.IO.Compression;
using System.Text;

namespace NGraphics
{
	public static class BlankPng
	{
		public static byte[] Encode (int width, int height)
		{
			width = System.Math.Max (width, 1);
			height = System.Math.Max (height, 1);
			var output = new MemoryStream ();
			output.Write (new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			var header = new MemoryStream ();
			WriteInt (header, width);
			WriteInt (header, height);
			header.Write (new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
			Chunk (output, "IHDR", header.ToArray ());
			var pixels = new MemoryStream ();
			using (var zlib = new ZLibStream (pixels, CompressionLevel.Fastest, true)) {
				var row = new byte[1 + width * 4];
				for (int y = 0; y < height; y++) {
					zlib.Write (row, 0, row.Length);
				}
			}
			Chunk (output, "IDAT", pixels.ToArray ());
			Chunk (output, "IEND", new byte[0]);
			return output.ToArray ();
		}

		static void WriteInt (Stream s, int v)
		{
			s.WriteByte ((byte)(v >> 24)); s.WriteByte ((byte)(v >> 16)); s.WriteByte ((byte)(v >> 8)); s.WriteByte ((byte)v);
		}

		static void Chunk (Stream s, string type, byte[] data)
		{
			byte[] typeBytes = Encoding.ASCII.GetBytes (type);
			WriteInt (s, data.Length);
			s.Write (typeBytes, 0, 4);
			s.Write (data, 0, data.Length);
			uint crc = 0xFFFFFFFF;
			foreach (byte[] part in new[] { typeBytes, data }) {
				foreach (byte b in part) {
					crc ^= b;
					for (int k = 0; k < 8; k++) {
						crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
					}
				}
			}
			WriteInt (s, (int)~crc);
		}
	}
}
