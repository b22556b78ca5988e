using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using App.Remoting;
using MagHubShared.Messaging.Messages.HubMessages;
using Seldevel.Licensing;
using Seldevel.Settings;
using Xunit;

namespace Seldevel.Tests
{
    /// <summary>Cloud Connect through the ping server and its hub link, as the program creates them.</summary>
    public class CloudConnectTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "seldevel-cc-" + Guid.NewGuid().ToString("N"));
        private readonly SettingStorage settings;
        private readonly MagHubRemoteService server;

        public CloudConnectTests()
        {
            Environment.SetEnvironmentVariable(SettingStorage.SettingsFolderVariable, folder);
            settings = new SettingStorage();
            server = new MagHubRemoteService(settings, new LicenseService());
        }

        public void Dispose()
        {
            server.Dispose();
            Environment.SetEnvironmentVariable(SettingStorage.SettingsFolderVariable, null);
            Directory.Delete(folder, true);
        }

        [Fact]
        public async Task TargetLookupFindsTheLoopbackDeviceAndDiscoveryListsLocalDevices()
        {
            var result = await server.GetIPFromTarget(new SidekickTargetLookupMessage { SpecialName = "127.0.0.1" });

            Assert.Equal("127.0.0.1", result.SpecialName);
            Assert.Equal("127.0.0.1", Assert.Single(result.LndDevices).IPAddress);
            Assert.All(await server.GetDeviceIdsAsync(), id => Assert.False(string.IsNullOrEmpty(id)));
        }
    }
}
