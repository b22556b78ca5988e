using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Seldevel.Persistence;

namespace SessionFiles
{
    /// <summary>
    /// The session file: a four-byte mark, the format version, the length of a UTF-8 JSON body,
    /// the body, and the CRC-32 of the body. A file whose mark, length or CRC does not match is
    /// refused with CrcValidationFailedException.
    /// </summary>
    public class SessionFile
    {
        private static readonly byte[] Mark = { (byte)'S', (byte)'L', (byte)'D', (byte)'S' };
        private const int Version = 1;

        public string Name { get; set; }
        public string Owner { get; set; }
        public string Target { get; set; }
        public string TargetAddress { get; set; }
        /// <summary>The host IDs of the route, first hop first.</summary>
        public int[] Route { get; set; } = new int[0];
        public List<SessionFileHost> Hosts { get; set; } = new List<SessionFileHost>();
        public List<SessionFileSampleSet> SampleSets { get; set; } = new List<SessionFileSampleSet>();

        public void Write(Stream output)
        {
            var body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(this));
            var writer = new BinaryWriter(output, Encoding.UTF8, true);
            writer.Write(Mark);
            writer.Write(Version);
            writer.Write(body.Length);
            writer.Write(body);
            writer.Write(Crc32(body));
            writer.Flush();
        }

        public byte[] ToBytes()
        {
            using (var ms = new MemoryStream())
            {
                Write(ms);
                return ms.ToArray();
            }
        }

        public static SessionFile Read(Stream input)
        {
            try
            {
                var reader = new BinaryReader(input, Encoding.UTF8, true);
                var mark = reader.ReadBytes(Mark.Length);
                if (mark.Length != Mark.Length || mark[0] != Mark[0] || mark[1] != Mark[1] || mark[2] != Mark[2] || mark[3] != Mark[3] || reader.ReadInt32() > Version)
                    throw new CrcValidationFailedException(true);
                var length = reader.ReadInt32();
                var body = reader.ReadBytes(length);
                if (length < 0 || body.Length != length || reader.ReadUInt32() != Crc32(body))
                    throw new CrcValidationFailedException(true);
                return JsonConvert.DeserializeObject<SessionFile>(Encoding.UTF8.GetString(body));
            }
            catch (EndOfStreamException)
            {
                throw new CrcValidationFailedException(true);
            }
        }

        public static uint Crc32(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (var b in data)
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return ~crc;
        }
    }

    public class SessionFileHost
    {
        public int HostID { get; set; }
        public string IPAddress { get; set; }
        public string HostName { get; set; }
        public string AliasName { get; set; }
    }

    /// <summary>One round of pings: its time and each hop's latency in ms, -1 for a lost ping.</summary>
    public class SessionFileSampleSet
    {
        public long Ticks { get; set; }
        public int[] HostIDs { get; set; }
        public float[] Latencies { get; set; }
    }
}
