using System;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using App.Remoting;
using Core;
using Import;
using Progress;
using Xunit;

namespace Seldevel.Tests
{
    public class CoreTests
    {
        static DateRange Range(long start, long end)
        {
            var range = new DateRange();
            range.SetStartTicks(start);
            range.SetEndTicks(end);
            return range;
        }

        [Fact]
        public void DateRangeContainsEnclosesAndComparesByValue()
        {
            var range = Range(100, 200);
            Assert.True(range.ContainsTicks(100));
            Assert.True(range.ContainsTicks(200));
            Assert.False(range.ContainsTicks(201));
            Assert.True(range.Encloses(Range(100, 200)));
            Assert.False(range.Encloses(Range(99, 150)));
            Assert.False(range.IsOpenEnded());
            Assert.True(DateRange.CreateEmpty().IsOpenEnded());
            Assert.False(DateRange.CreateEmpty().ContainsTicks(0));

            Assert.True(range.Equals(Range(100, 200)));
            Assert.True(range == Range(100, 200));
            Assert.True(range != Range(100, 201));
            Assert.False(range.Equals(null));
            Assert.False(range == null);
            Assert.True((DateRange)null == null);
            Assert.Equal(range.GetHashCode(), Range(100, 200).GetHashCode());
        }

        [Fact]
        public void DateRangeWithAnUnsetBoundFormats()
        {
            Assert.NotNull(DateRange.CreateEmpty().ToString());
            Assert.NotNull(Range(100, -1).ToLocalString());
        }

        [Fact]
        public void ConversionsGiveDefaultForDbNullAndFillNullables()
        {
            Assert.Equal(7, ValueConverter.ConvertValue(DBNull.Value, 7));
            Assert.Equal(5, ValueConverter.ConvertValue<int>(null, 5));
            Assert.Equal(42, ValueConverter.ConvertValue<int?>(42L));
            Assert.Null(ValueConverter.ConvertValue<int?>(DBNull.Value));
            Assert.Equal(12, "12".ConvertTo<int>());
            Assert.Throws<FormatException>(() => "x".ConvertTo<int>());

            var table = new DataTable();
            table.Columns.Add("id", typeof(long));
            table.Columns.Add("name", typeof(string));
            table.Rows.Add(3L, DBNull.Value);
            using (var reader = table.CreateDataReader())
            {
                Assert.True(reader.Read());
                Assert.Equal(3, reader.GetByName<int>("id"));
                Assert.Equal("none", reader.GetByName("name", "none"));
                Assert.Equal((long?)3, reader.GetByOrdinal<long?>(0));
                Assert.Throws<ArgumentException>(() => reader.GetByName<int>("missing"));
            }
        }

        [Fact]
        public void LockScopesHoldTheirModeUntilDisposed()
        {
            var theLock = new ReaderWriterLockSlim();
            using (theLock.ReadLock())
                Assert.True(theLock.IsReadLockHeld);
            Assert.False(theLock.IsReadLockHeld);
            using (theLock.UpgradeableReadLock())
            {
                Assert.True(theLock.IsUpgradeableReadLockHeld);
                using (theLock.WriteLock())
                    Assert.True(theLock.IsWriteLockHeld);
                Assert.False(theLock.IsWriteLockHeld);
            }
            Assert.False(theLock.IsUpgradeableReadLockHeld);

            var scope = theLock.WriteLock();
            scope.Dispose();
            Assert.Throws<SynchronizationLockException>(() => scope.Dispose());
        }

        [Fact]
        public void LineBuilderWritesLinesToAStreamAndClosesIt()
        {
            var builder = new LineBuilder();
            builder.EndLine();
            builder.Write("first");
            builder.EndLine("second");
            builder.EndLine();
            builder.EndLine();
            Assert.Equal(2, builder.GetLineCount());

            var stream = new MemoryStream();
            builder.WriteTo(stream);
            var text = Encoding.UTF8.GetString(stream.ToArray()).TrimStart('\uFEFF');
            Assert.Equal("first" + Environment.NewLine + "second" + Environment.NewLine, text);
            Assert.False(stream.CanWrite);
        }

        [Fact]
        public void QueryStringHelperParsesAndBuilds()
        {
            var query = QueryStringHelper.ParseQuery("http://localhost/page?a=1&b=x%20y&a=2&flag&c=d=e");
            Assert.Equal(new[] { "1", "2" }, query.GetValues("a"));
            Assert.Equal("x y", query["b"]);
            Assert.Equal(string.Empty, query["flag"]);
            Assert.Equal("d=e", query["c"]);
            Assert.Equal("YWI=", QueryStringHelper.ParseQuery("?data=YWI=")["data"]);
            Assert.Equal("/page?a=1", QueryStringHelper.ParseQuery("http://localhost/login?next=/page?a=1")["next"]);
            Assert.Equal("k", QueryStringHelper.ParseQuery("k=v").AllKeys[0]);

            var collection = new NameValueCollection { { "a b", "x&y" }, { "a b", "z" } };
            var built = QueryStringHelper.BuildQuery(collection);
            Assert.True(built.IndexOf("x%26y") < built.IndexOf("z"));
            Assert.StartsWith("a+b", built);

            Assert.Throws<ArgumentException>(() => QueryStringHelper.ResolveLastSegment("page.unknown"));
        }

        [Fact]
        public void FnvHashIsFnv1a()
        {
            Assert.Equal(0U, FnvHash.ComputeHash(null));
            Assert.Equal(2166136261U, FnvHash.ComputeHash(""));
            Assert.Equal(0xE40C292CU, FnvHash.ComputeHash("a"));
            Assert.Equal(0xBF9CF968U, FnvHash.ComputeHash("foobar"));
        }

        [Fact]
        public void ReadingsCompareWholeExactlyAndFractionWithinTolerance()
        {
            Assert.True(Reading.AreNearlyEqual(null, null, 0f));
            Assert.False(Reading.AreNearlyEqual(new Reading(1, 0f), null, 1f));
            Assert.True(Reading.AreNearlyEqual(new Reading(3, 0.5f), new Reading(3, 0.52f), 0.05f));
            Assert.False(Reading.AreNearlyEqual(new Reading(3, 0.5f), new Reading(3, 0.6f), 0.05f));
            Assert.False(Reading.AreNearlyEqual(new Reading(3, 0.99f), new Reading(4, 0f), 1f));
        }

        [Fact]
        public void StyleSettingsNeedBothSheetsNonBlank()
        {
            var settings = new StyleSettings { Css = "body{}", SecondaryStylesheet = " \n" };
            Assert.False(settings.HasBothStylesheets());
            settings.SecondaryStylesheet = "p{}";
            Assert.True(settings.HasBothStylesheets());
        }

        [Fact]
        public void ServicesHandOutTheInstalledAppInfo()
        {
            var original = Services.GetAppInfo();
            Assert.IsType<DefaultAppInfo>(original);
            Assert.Same(original.GetInfo(), Services.GetInfo());
            Assert.NotNull(Services.GetOptions());

            var installed = new DefaultAppInfo();
            try
            {
                Services.InstallAppInfo(installed);
                Assert.Same(installed, Services.GetAppInfo());
                Assert.Same(installed.GetInfo(), Services.GetInfo());
            }
            finally
            {
                Services.InstallAppInfo(original);
            }
        }

        [Fact]
        public async Task HostNameResolverFindsTheLoopbackName()
        {
            var client = new DnsClient();
            var first = HostNameResolver.ResolveHostNameAsync(client, IPAddress.Loopback);
            var second = HostNameResolver.ResolveHostNameAsync(client, IPAddress.Loopback);
            var name = await first;
            Assert.False(string.IsNullOrEmpty(name));
            Assert.Equal(name, await second);
        }

        [Fact]
        public async Task HostNameResolverLooksUpAgainAfterAFailure()
        {
            var client = new DnsClient();
            var first = await Assert.ThrowsAsync<ArgumentException>(() => HostNameResolver.ResolveHostNameAsync(client, IPAddress.Any));
            var second = await Assert.ThrowsAsync<ArgumentException>(() => HostNameResolver.ResolveHostNameAsync(client, IPAddress.Any));
            Assert.NotSame(first, second);
        }

        [Fact]
        public async Task ReferenceTrackerCallsLivePagesAndReportsErrors()
        {
            var errors = new TaskCompletionSource<Exception>(TaskCreationOptions.RunContinuationsAsynchronously);
            var called = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            int failures = 0;
            var failing = new Page(() => Interlocked.Increment(ref failures) == 1 ? throw new InvalidOperationException("once") : Task.CompletedTask);
            var page = new Page(() => { called.TrySetResult(true); return Task.CompletedTask; });
            Action<Exception> handler = ex => errors.TrySetResult(ex);
            var tracker = ReferenceTracker.GetInstance();
            tracker.AddErrorHandler(handler);
            try
            {
                await tracker.TrackAsync(failing);
                await tracker.TrackAsync(page);
                var timeout = Task.Delay(TimeSpan.FromSeconds(60));
                Assert.Same(errors.Task, await Task.WhenAny(errors.Task, timeout));
                Assert.Equal("once", (await errors.Task).Message);
                Assert.Same(called.Task, await Task.WhenAny(called.Task, timeout));
            }
            finally
            {
                tracker.RemoveErrorHandler(handler);
                GC.KeepAlive(failing);
                GC.KeepAlive(page);
            }
        }

        [Fact]
        public async Task ReferenceTrackerCallsPagesAfterOneThatAlwaysThrows()
        {
            bool called = false, stop = false;
            var failing = new Page(() => stop ? Task.CompletedTask : throw new InvalidOperationException("always"));
            var page = new Page(() => { called = true; return Task.CompletedTask; });
            var tracker = ReferenceTracker.GetInstance();
            try
            {
                await tracker.TrackAsync(failing);
                await tracker.TrackAsync(page);
                await PingServerTest.WaitUntilAsync(() => called);
            }
            finally
            {
                stop = true;
                GC.KeepAlive(failing);
                GC.KeepAlive(page);
            }
        }
    }
}
