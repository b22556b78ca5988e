using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using App.Remoting;
using Newtonsoft.Json.Linq;
using Seldevel.Alerts;
using Seldevel.Alerts.Actions;
using Seldevel.Licensing;
using Seldevel.Settings;
using Seldevel.Utils;
using Xunit;

namespace Seldevel.Tests
{
    public class AlertTests : PingServerTest
    {
        private readonly SmtpListener smtp = new SmtpListener();

        protected override void Configure(SettingStorage storage)
        {
            var serverSettings = storage.GetServerSettings();
            serverSettings.EmailSettings.SmtpServer = "127.0.0.1";
            serverSettings.EmailSettings.SmtpPort = smtp.Port;
            serverSettings.EmailSettings.FromAddress = "seldevel@localhost";
            storage.SaveServerSettings(serverSettings);
        }

        public override void Dispose()
        {
            smtp.Dispose();
            base.Dispose();
        }

        private async Task<SendEmail> TracedActionAsync()
        {
            var id = await server.CreateNewTraceAsync("127.0.0.1", IPAddress.Loopback, "", null, TimeSpan.FromSeconds(1), null, true);
            var collector = await server.GetCollectorByIDAsync(id);
            await WaitUntilAsync(async () => { var range = await collector.GetDataTemporalsAsync(); return range.End > range.Start; });
            return new SendEmail
            {
                PingServer = server,
                LicenseService = new LicenseService(),
                AlertSystem = new AlertSystem(settings),
                Alert = new Alert { Name = "loopback watch" },
                Collector = collector,
                Host = collector.TargetHost,
                SendEmailTo = "ops@localhost",
                CreatePlatformCanvas = size => NGraphics.Platforms.Current.CreateImageCanvas(size),
                PP2ExportPlatformInfo = (out string machine, out global::Core.AppKind platform, out string os, out string build) => { machine = "test"; platform = default; os = "linux"; build = "1"; }
            };
        }

        private async Task<string> NextMailAsync(int count = 1)
        {
            await WaitUntilAsync(() => Task.FromResult(smtp.Messages.Count >= count));
            // The text body is quoted-printable: its soft line breaks are joined back.
            return smtp.Messages.ToArray()[count - 1].Replace("=" + Environment.NewLine, "");
        }

        [Fact]
        public async Task AlertMailGoesOutFromItsTemplatesWithItsAttachments()
        {
            var action = await TracedActionAsync();
            await action.PerformActionAsync(null, true, null);

            var mail = await NextMailAsync();
            var id = action.Collector.CollectorID;
            Assert.Contains("Subject: " + action.Host.PreferredName + " Down!", mail);
            Assert.Contains("ops@localhost", mail);
            Assert.Contains("data-" + id + ".pp2", mail);
            Assert.Contains("Content-ID: <timegraph-" + id + ".png>", mail);
            Assert.Contains("image/png", mail);
            Assert.DoesNotContain("failed", mail);
            // The data tag, attached as a file, leaves nothing in the HTML body; the image is shown inline.
            var html = HtmlBody(smtp.Messages.Single());
            Assert.Equal("cid:timegraph-" + id + ".png", Regex.Match(html, "cid:[^\"]*").Value);
            Assert.Single(Regex.Matches(html, "cid:"));
            // The text body ends with the target's statistics over the trace's history, by name.
            var history = JObject.Parse(Regex.Match(mail, "\\{\"[^\\r\\n]*\\}").Value);
            Assert.True((int)history["Count"] >= 1);
        }

        /// <summary>The HTML body of a mail as it was received: it goes out base64-encoded.</summary>
        private static string HtmlBody(string mail)
        {
            var base64 = Regex.Match(mail, "text/html.*\\s+Content-Transfer-Encoding: base64\\s+([A-Za-z0-9+/=\\s]+?)\\s+--").Groups[1].Value;
            return Encoding.UTF8.GetString(Convert.FromBase64String(Regex.Replace(base64, "\\s", "")));
        }

        [Fact]
        public async Task TestMailGoesOutAndReportsCompletion()
        {
            var action = await TracedActionAsync();
            action.EmailBodyTemplate = "<p>{{AlertName}} test</p>";
            var result = JObject.Parse(await action.PerformTestAlertAsync());

            Assert.Single(result.Properties());
            var mail = await NextMailAsync();
            Assert.Contains("loopback watch test", mail);
        }

        [Fact]
        public async Task AttachTagsLeaveContentReferencesAndAttachOnceForBothBodies()
        {
            var action = await TracedActionAsync();
            var sessionId = ((HostCollector)action.Collector).Session.SessionID;
            var rendered = await action.RenderTemplateAsync("{{Host.PreferredName}} <img src=\"{{#attach_timegraph ''}}\">", sessionId, action.Host.HostID, true, false);
            Assert.Equal("{{Host.FullDisplayName}}", (string)JObject.Parse(action.GetTemplateVariables())["Host.FullDisplayName"]);
            Assert.Equal(action.Host.PreferredName + " <img src=\"cid:timegraph-" + action.Collector.CollectorID + ".png\">", rendered);

            action.EmailBodyTemplate = "{{#attach_data '{samples:5}'}}";
            action.EmailTextBodyTemplate = "{{#attach_data '{samples:5}'}}";
            await action.SendEmailAsync();
            var mail = await NextMailAsync();
            Assert.Single(Regex.Matches(mail, "application/octet-stream"));
        }

        [Fact]
        public async Task DefaultHtmlBodyShowsTheGraphInlineAndLeavesNoTextForTheData()
        {
            var action = await TracedActionAsync();
            var sessionId = ((HostCollector)action.Collector).Session.SessionID;
            var body = await action.RenderTemplateAsync(action.EmailBodyTemplate, sessionId, action.Host.HostID, true, false);
            Assert.EndsWith("</h2>\n\n<img src=\"cid:timegraph-" + action.Collector.CollectorID + ".png\" /> ", body);
        }

        [Fact]
        public async Task OfferedDataSnippetKeepsTheTimeWindowTheUserSets()
        {
            var action = await TracedActionAsync();
            await WaitUntilAsync(() => Task.FromResult(((HostCollector)action.Collector).DataRegistry.CachedSamples.Count >= 3));
            var snippet = (string)JObject.Parse(action.GetTemplateVariables())["attach_data"];
            action.EmailBodyTemplate = snippet.Replace("60 minutes", "0.5 seconds");
            await action.SendEmailAsync();

            await NextMailAsync();
            // The attachment as it was received, base64-encoded.
            var data = Regex.Match(smtp.Messages.Single(), "name=data-.*?\\n\\s*\\n([A-Za-z0-9+/=\\s]+?)\\s+--", RegexOptions.Singleline).Groups[1].Value;
            Assert.Single(SessionFiles.SessionFile.Read(new MemoryStream(Convert.FromBase64String(Regex.Replace(data, "\\s", "")))).SampleSets);
        }

        [Fact]
        public async Task FailedAttachmentIsReportedInTheMailThatStillGoesOut()
        {
            var action = await TracedActionAsync();
            action.PP2ExportPlatformInfo = null;
            await action.SendEmailAsync();

            var mail = await NextMailAsync();
            Assert.Contains("Attachment data failed", mail);
            Assert.Contains("timegraph-", mail);
        }

        [Fact]
        public async Task MailsWithinTheMaximumFrequencyAreHeldBackAndCountedOnTheNextMail()
        {
            var action = await TracedActionAsync();
            action.MaxEmailFrequency = 3600;
            action.EmailBodyTemplate = "failed {{ConditionFailedCount}}";
            await action.SendEmailAsync();
            await action.SendEmailAsync();
            await action.SendEmailAsync();
            Assert.Contains("failed 0", await NextMailAsync());

            // A window that has passed by the next send: that mail goes out and reports the two held back.
            action.MaxEmailFrequency = 1e-6;
            await action.SendEmailAsync();
            Assert.Contains("failed 2", await NextMailAsync(2));
            await action.SendEmailAsync();
            Assert.Contains("failed 0", await NextMailAsync(3));
        }

        [Fact]
        public async Task HeldBackMailsAreStillCountedWhenTheMailReportingThemIsRefused()
        {
            var action = await TracedActionAsync();
            action.MaxEmailFrequency = 3600;
            action.EmailBodyTemplate = "failed {{ConditionFailedCount}}";
            await action.SendEmailAsync();
            await action.SendEmailAsync();

            action.MaxEmailFrequency = 1e-6;
            smtp.RefuseNext = 1;
            await Assert.ThrowsAnyAsync<System.Net.Mail.SmtpException>(action.SendEmailAsync);
            await action.SendEmailAsync();
            Assert.Contains("failed 1", await NextMailAsync(2));
        }

        [Fact]
        public async Task RefusedMailIsRetriedAfterTheRetryInterval()
        {
            var action = await TracedActionAsync();
            action.RetrySeconds = 1;
            action.EmailBodyTemplate = "{{AlertName}}";
            smtp.RefuseNext = 1;
            await action.PerformActionAsync(null, true, null);

            await NextMailAsync();
            Assert.True(action._nextRetry > DateTime.MinValue);
            Assert.Equal(2, smtp.Sessions);
        }

        [Fact]
        public void OfLastTimesReadUnitsAndPlainTimeSpans()
        {
            Assert.Equal(TimeSpan.FromSeconds(60), TimeSpanParser.TimeSpanFromString("60 seconds"));
            Assert.Equal(TimeSpan.FromHours(2), TimeSpanParser.TimeSpanFromString("2 hours"));
            Assert.Equal(TimeSpan.FromMinutes(10), TimeSpanParser.TimeSpanFromString("00:10:00"));
        }

        /// <summary>A bare SMTP server on 127.0.0.1 that keeps each message it is given.</summary>
        private sealed class SmtpListener : IDisposable
        {
            private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            private readonly CancellationTokenSource stop = new CancellationTokenSource();
            public readonly ConcurrentQueue<string> Messages = new ConcurrentQueue<string>();
            public int RefuseNext;
            public int Sessions;

            public SmtpListener()
            {
                listener.Start();
                Task.Run(AcceptAsync);
            }

            public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

            private async Task AcceptAsync()
            {
                while (!stop.IsCancellationRequested)
                {
                    TcpClient client;
                    try { client = await listener.AcceptTcpClientAsync(stop.Token); }
                    catch (Exception) { return; }
                    Interlocked.Increment(ref Sessions);
                    _ = Task.Run(() => ServeAsync(client));
                }
            }

            private async Task ServeAsync(TcpClient client)
            {
                using (client)
                using (var reader = new StreamReader(client.GetStream(), Encoding.ASCII))
                using (var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" })
                {
                    await writer.WriteLineAsync("220 localhost");
                    string line;
                    while ((line = await reader.ReadLineAsync()) != null)
                    {
                        var verb = line.Split(' ')[0].ToUpperInvariant();
                        if (verb == "QUIT") { await writer.WriteLineAsync("221 bye"); return; }
                        if (verb == "MAIL" && RefuseNext > 0) { RefuseNext--; await writer.WriteLineAsync("554 refused"); continue; }
                        if (verb != "DATA") { await writer.WriteLineAsync("250 OK"); continue; }
                        await writer.WriteLineAsync("354 go on");
                        var message = new StringBuilder();
                        while ((line = await reader.ReadLineAsync()) != null && line != ".")
                            message.AppendLine(line);
                        Messages.Enqueue(message.ToString());
                        await writer.WriteLineAsync("250 queued");
                    }
                }
            }

            public void Dispose()
            {
                stop.Cancel();
                listener.Stop();
            }
        }
    }
}
