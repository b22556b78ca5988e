using System;
using System.IO;
using System.Threading.Tasks;
using App.Remoting;
using Seldevel.Licensing;
using Seldevel.Settings;
using Xunit;

namespace Seldevel.Tests
{
    /// <summary>A ping server as the program creates it, with its settings in a temporary folder.</summary>
    public abstract class PingServerTest : IDisposable
    {
        protected static readonly TimeSpan Patience = TimeSpan.FromSeconds(60);
        protected readonly string folder = Path.Combine(Path.GetTempPath(), "seldevel-" + Guid.NewGuid().ToString("N"));
        protected readonly SettingStorage settings;
        protected readonly MagHubRemoteService server;

        protected PingServerTest()
        {
            Environment.SetEnvironmentVariable(SettingStorage.SettingsFolderVariable, folder);
            settings = new SettingStorage();
            Configure(settings);
            server = new MagHubRemoteService(settings, new LicenseService());
        }

        protected virtual void Configure(SettingStorage storage) { }

        public virtual void Dispose()
        {
            server.Dispose();
            Environment.SetEnvironmentVariable(SettingStorage.SettingsFolderVariable, null);
            Directory.Delete(folder, true);
        }

        protected static async Task WaitUntilAsync(Func<Task<bool>> condition)
        {
            var until = DateTime.UtcNow + Patience;
            while (!await condition())
            {
                Assert.True(DateTime.UtcNow < until, "condition not met in time");
                await Task.Delay(200);
            }
        }
    }
}
