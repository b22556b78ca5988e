using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using App.Core;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using Seldevel.Utils;
using Utils;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Seldevel.Tests
{
    static class TestSetup
    {
        /// <summary>Whatever a test leaves running keeps its settings in a temporary folder, not the user's.</summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void KeepSettingsInTemp() =>
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "seldevel-tests-" + Guid.NewGuid().ToString("N")));
    }

    public class AppCoreTests
    {
        [Fact]
        public void GuidEncoder_RoundTripsGuidThroughBase32()
        {
            var guid = Guid.NewGuid();
            string base32 = GuidEncoder.FromGuidString(guid.ToString());
            Assert.Equal(26, base32.Length);
            Assert.Matches("^[A-Z2-7]+$", base32);
            Assert.Equal(guid.ToString(), GuidEncoder.ToGuidString(base32));
            Assert.Equal(guid.ToString(), GuidEncoder.ToGuidText(base32.ToLowerInvariant()));
        }

        [Fact]
        public void GuidEncoder_RejectsWrongLengthAndBadGuid()
        {
            Assert.Equal(Resources.AppConstants.Text11(), GuidEncoder.ToGuidString("MZXW6"));
            var error = Assert.Throws<Exception>(() => GuidEncoder.FromGuidString("not-a-guid"));
            Assert.StartsWith("not-a-guid", error.Message);
            Assert.IsType<FormatException>(error.InnerException);
        }

        [Fact]
        public void ThreadSafeList_ReadsWritesAndSortsStably()
        {
            var list = new ThreadSafeList<(int Key, string Tag)>();
            list.Apply(items => items.AddRange(new[] { (3, "a"), (1, "b"), (3, "c"), (2, "d") }));
            var added = list.GetOrAdd(x => x.Key == 9, () => new[] { (9, "e") }).ToList();
            Assert.Single(added);
            Assert.Single(list.GetOrAdd(x => x.Key == 9, () => new[] { (9, "f") }));
            var byKey = Comparer<(int Key, string Tag)>.Create((x, y) => x.Key.CompareTo(y.Key));
            Assert.True(list.Sort(byKey));
            Assert.Equal("bdace", string.Concat(list.ToList().Select(x => x.Tag)));
            Assert.False(list.Sort(byKey));
            list.RemoveAll(x => x.Key == 3);
            Assert.Equal(9f, list.Max(x => x.Key));
            Assert.True(list.TryRead(items => items.Count, out int count));
            Assert.Equal(3, count);
            Assert.True(float.IsNaN(new ThreadSafeList<int>().Max(x => x)));
            Assert.Throws<System.Threading.LockRecursionException>(() => list.Read(_ => list.ToList()));
        }

        [Fact]
        public void SpinLockList_FindsAndTakes()
        {
            var list = new SpinLockList<string>();
            list.Add("one");
            list.Add("two");
            Assert.True(list.TryFind(x => x == "two", out var found));
            Assert.Equal("two", found);
            Assert.True(list.TryTake(x => x.StartsWith("o"), out var taken));
            Assert.Equal("one", taken);
            Assert.Equal(1, list.Count());
            Assert.False(list.TryTake(x => x == "one", out taken));
            Assert.Null(taken);
        }

        [Fact]
        public void SortedListFactory_SortsKeysWithTheirValues()
        {
            var sorted = SortedListFactory.CreateSortedList(new List<int> { 3, 1, 2 }, new List<string> { "c", "a", "b" });
            Assert.Equal(new[] { 1, 2, 3 }, sorted.Keys);
            Assert.Equal(new[] { "a", "b", "c" }, sorted.Values);
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        struct Header { public int Id; public short Flags; public byte Kind; }

        [Fact]
        public void StructMarshaller_RoundTripsBytes()
        {
            byte[] bytes = StructMarshaller.ToBytes(new Header { Id = 0x01020304, Flags = 5, Kind = 7 });
            Assert.Equal(7, bytes.Length);
            Assert.Equal(BitConverter.GetBytes(0x01020304), bytes.Take(4));
            var back = StructMarshaller.FromBytes<Header>(bytes);
            Assert.Equal((0x01020304, (short)5, (byte)7), (back.Id, back.Flags, back.Kind));
        }

        [Fact]
        public void TextHelpers_ParseNormalizeAndRound()
        {
            var values = KeyValueParser.ParseKeyValues("a=1\nnoseparator\n=skipped\nb=x=y\r\n");
            Assert.Equal(2, values.Count);
            Assert.Equal("x=y", values["b"]);
            Assert.Equal(" a b c ", WhitespaceNormalizer.NormalizeWhitespace("\t a\r\n\u00A0b\u3000c  "));
            Assert.Equal(1200d, MathRounding.RoundSignificant(1234.5, 2), 6);
            Assert.Equal(-0.0012d, MathRounding.RoundSignificant(-0.0012345, 2), 9);
            Assert.Equal(0d, MathRounding.RoundSignificant(0, 3));
        }

        [Fact]
        public void HashFactory_GivesSha256()
        {
            using var hash = HashFactory.Create();
            Assert.Equal("BA7816BF8F01CFEA414140DE5DAE2223B00361A396177A9CB410FF61F20015AD", Convert.ToHexString(hash.ComputeHash(Encoding.ASCII.GetBytes("abc"))));
        }

        [Fact]
        public async Task BroadcastAsync_AwaitsEverySubscriber()
        {
            var done = new List<string>();
            var gate = new TaskCompletionSource();
            AsyncNotifier<string> handler = async (s, m) => { await gate.Task; lock (done) done.Add("first " + m); };
            handler += (s, m) => { lock (done) done.Add("second " + m); return Task.CompletedTask; };
            Task all = handler.BroadcastAsync(this, "x");
            Assert.False(all.IsCompleted);
            gate.SetResult();
            await all;
            Assert.Equal(new[] { "first x", "second x" }, done.OrderBy(x => x));
            int calls = 0;
            AsyncNotifier plain = s => { calls++; return Task.CompletedTask; };
            plain += s => { calls++; return Task.FromException(new InvalidOperationException()); };
            await Assert.ThrowsAsync<InvalidOperationException>(() => EventExtensions.Broadcast(plain, this));
            Assert.Equal(2, calls);
            await ((AsyncNotifier)null).BroadcastAsync(this);
        }

        class NamedClientFactory : IClientFactory
        {
            public readonly List<string> Names = new List<string>();
            public HttpClient CreateClient(string name) { Names.Add(name); return new HttpClient(); }
        }

        [Fact]
        public void ClientFactoryHost_UsesTheInstalledFactory()
        {
            using (var client = ClientFactoryHost.CreateClient("default")) Assert.NotNull(client);
            var factory = new NamedClientFactory();
            ClientFactoryHost.UseFactory(factory);
            try { ClientFactoryHost.CreateClient("hub").Dispose(); }
            finally { ClientFactoryHost.UseFactory(new DefaultClientFactory()); }
            Assert.Equal(new[] { "hub" }, factory.Names);
        }

        [Fact]
        public async Task AsyncScopeLock_ReentrantInFlowExclusiveAcrossFlows()
        {
            var scopeLock = new AsyncScopeLock("store");
            var held = new TaskCompletionSource();
            var release = new TaskCompletionSource();
            Task holder = Task.Run(async () =>
            {
                using (await scopeLock.AcquireAsync())
                using (await scopeLock.AcquireAsync(TimeSpan.FromMilliseconds(50)))
                {
                    held.SetResult();
                    await release.Task;
                }
            });
            await held.Task;
            var error = await Assert.ThrowsAsync<StoreException>(() => Task.Run(() => scopeLock.AcquireAsync(TimeSpan.FromMilliseconds(100))));
            Assert.Contains("store", error.Message);
            Assert.True(error.Data.Contains(Resources.AppConstants.Text52()));
            release.SetResult();
            await holder;
            using (await Task.Run(() => scopeLock.AcquireAsync(TimeSpan.FromSeconds(30)))) { }
        }

        [Fact]
        public void StoreException_AddsItsText()
        {
            Assert.Equal(Resources.AppConstants.Text45() + "m", new StoreException("m").Message);
            Assert.Equal(Resources.AppConstants.Text44(), new StoreException().Message);
        }

        [Fact]
        public void Clock_SetAndReset()
        {
            var fixedTime = new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            Clock.Set(() => fixedTime);
            try
            {
                Assert.Equal(fixedTime, Clock.UtcNow);
                Assert.Equal(fixedTime.ToLocalTime(), Clock.Now);
            }
            finally { Clock.Reset(); }
            Assert.True((DateTime.UtcNow - Clock.UtcNow).Duration() < TimeSpan.FromMinutes(1));
        }

        [Fact]
        public void RSAPublicKeyUtil_SignsAndVerifies()
        {
            var generator = new RsaKeyPairGenerator();
            generator.Init(new Org.BouncyCastle.Crypto.KeyGenerationParameters(new SecureRandom(), 1024));
            var pair = generator.GenerateKeyPair();
            string Pem(object key) { var text = new StringWriter(); var writer = new PemWriter(text); writer.WriteObject(key); writer.Writer.Flush(); return text.ToString(); }
            byte[] data = Encoding.UTF8.GetBytes("trace data");
            string signature = RSAPublicKeyUtil.Sign(data, Pem(pair), "SHA256withRSA");
            byte[] raw = Convert.FromBase64String(signature);
            Assert.True(RSAPublicKeyUtil.Verify(data, raw, Pem(pair.Public), "SHA256withRSA"));
            raw[0] ^= 1;
            Assert.False(RSAPublicKeyUtil.Verify(data, raw, Pem(pair.Public), "SHA256withRSA"));
        }
    }
}
