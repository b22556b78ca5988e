using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using App.Remoting;
using MagHubClient;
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

        internal static async Task WaitUntilAsync(Func<Task<bool>> condition)
        {
            var until = DateTime.UtcNow + Patience;
            while (!await condition())
            {
                Assert.True(DateTime.UtcNow < until, "condition not met in time");
                await Task.Delay(200);
            }
        }

        internal static Task WaitUntilAsync(Func<bool> condition) => WaitUntilAsync(() => Task.FromResult(condition()));

        /// <summary>The first message of type T the hub holds that matches, once it is there.</summary>
        internal static async Task<T> WaitForAsync<T>(LocalHub hub, Func<T, bool> match)
        {
            T found = default;
            await WaitUntilAsync(() => (found = hub.Messages.OfType<T>().FirstOrDefault(match)) != null);
            return found;
        }

        /// <summary>What the program wrote to the console while the action ran.</summary>
        internal static async Task<string> ConsoleOfAsync(Func<StringWriter, Task> action)
        {
            var console = new StringWriter();
            var output = Console.Out;
            Console.SetOut(console);
            try
            {
                await action(console);
                return console.ToString();
            }
            finally
            {
                Console.SetOut(output);
            }
        }
    }
}
