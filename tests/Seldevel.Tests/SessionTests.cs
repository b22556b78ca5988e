using System;
using System.Collections.Generic;
using System.IO;
using C;
using Seldevel.Persistence;
using Xunit;

namespace Seldevel.Tests
{
    public class SessionTests
    {
        [Fact]
        public void SessionFileReadsBackWhatWasWrittenAndRefusesDamage()
        {
            var file = new SessionFile { Name = "lab", Target = "127.0.0.1" };
            file.Hosts.Add(new SessionFileHost { HostID = 1, IPAddress = "127.0.0.1", HostName = "localhost" });
            file.SampleSets.Add(new SessionFileSampleSet { Ticks = 42, HostIDs = new[] { 1 }, Latencies = new[] { 0.5f } });
            var bytes = file.ToBytes();

            var read = SessionFile.Read(new MemoryStream(bytes));
            Assert.Equal("lab", read.Name);
            Assert.Equal("localhost", read.Hosts[0].HostName);
            Assert.Equal(0.5f, read.SampleSets[0].Latencies[0]);

            var damaged = (byte[])bytes.Clone();
            damaged[damaged.Length - 10] ^= 0x20;
            Assert.True(Assert.Throws<CrcValidationFailedException>(() => SessionFile.Read(new MemoryStream(damaged))).IsCrcError);
            Assert.Throws<CrcValidationFailedException>(() => SessionFile.Read(new MemoryStream(bytes, 0, bytes.Length - 3)));
        }
    }
}
