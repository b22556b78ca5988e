using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using App.Events;
using App.Remoting;
using Seldevel.Controller;
using Seldevel.Licensing;
using Seldevel.Persistence;
using Seldevel.Settings;
using Xunit;

namespace Seldevel.Tests
{
    /// <summary>The ping server's settings and Cloud Connect side, as the program creates the server.</summary>
    public class CloudEngineTests : PingServerTest
    {
        [Fact]
        public async Task ApplySettingsTakesTheNewDefaultIntoServerAndCollectors()
        {
            var id = await server.CreateNewTraceAsync("127.0.0.1", IPAddress.Loopback, "", null, TimeSpan.FromSeconds(1), null, false);
            var collector = server.FindCollector(id);
            var changed = false;
            server.AddSettingsApplied(args => { changed = true; return Task.CompletedTask; });
            var serverSettings = settings.GetServerSettings();
            serverSettings.DefaultConfigurationID = "final-hop";
            settings.SaveServerSettings(serverSettings);

            await server.ApplySettingsAsync();

            Assert.Equal("final-hop", server.GetAppliedConfigID());
            Assert.Equal("final-hop", server.GetDefaultConfigID());
            Assert.True(changed);
            Assert.Equal(SessionPersistenceMode.PersistLocally, await collector.GetPersistenceModeAsync());
        }

        [Fact]
        public async Task SentinelConfigLinkJoinsTheHubAndClearingLeavesIt()
        {
            Assert.False(await server.IsSentinelEnabledAsync());
            await Assert.ThrowsAsync<CloudConnectException>(() => server.UseMagHubConfigUrlAsync("http://127.0.0.1:9/magneto/m-1", false));

            await server.UseMagHubConfigUrlAsync("http://127.0.0.1:9/sentinel/agent-1?key=k", false);

            Assert.True(await server.IsSentinelEnabledAsync());
            Assert.Equal("agent-1", server.GetHubService().SentinelClient.SentinelUniqueID);
            Assert.Equal("Connection OK!", await server.TestSentinelServerConnection());
            Assert.Equal(MagHubClient.MagHubClientConnectionState.AUTHORIZED, (await server.GetSentinelConnectionInfo()).ConnectionState);
            // No Magneto account: the account's sentinels can't be managed.
            Assert.Null(await server.GetSentinels());
            await Assert.ThrowsAsync<Exception>(() => server.DeleteSentinel("1"));

            await server.ClearCloudConnectConfig();

            Assert.False(await server.IsSentinelEnabledAsync());
            Assert.False(server.GetHubService().SentinelClient.IsConnected);
        }

        [Fact]
        public async Task RemoteTraceIsRefusedInFreeMode()
        {
            await Assert.ThrowsAsync<Exception>(() => server.RunTrace("session-1", "account", "127.0.0.1", TimeSpan.FromSeconds(1), null, 1, 1, "request"));
            Assert.Empty(server.ListActiveCollectors());
        }

        [Fact]
        public async Task AgentConfigurationTestChecksItsIDsAndTheHubLink()
        {
            Assert.Contains("Not a valid Sentinel client configuration", await server.TestSentinelConfiguration());
            await server.UseMagHubConfigUrlAsync("http://127.0.0.1:9/sentinel/agent-2", false);
            var config = new CloudConnectAgentConfig { ConfigLinkID = "link-1", AgentName = "agent", CloudId = Seldevel.Utils.GuidExtensions.NewBase32Guid(), ApiKey = "not a key" };

            // The agent's config download needs the licence server's address, a hidden text.
            await Assert.ThrowsAsync<UriFormatException>(() => server.UpdateAgentFromConfig(config));

            Assert.Equal("\r\nInvalid format for Authorization API Key - double check your API key", await server.TestSentinelConfiguration());
            config.ApiKey = Guid.NewGuid().ToString();
            Assert.Equal("", await server.TestSentinelConfiguration());
        }
    }
}
