using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Seldevel.Settings
{
    /// <summary>
    /// The program's settings, kept as JSON files in the settings folder: the user's application
    /// data folder, unless the SELDEVEL_SETTINGS_FOLDER environment variable or the caller names
    /// another.
    /// </summary>
    public class SettingStorage
    {
        public const string SettingsFolderVariable = "SELDEVEL_SETTINGS_FOLDER";
        private const string ServerSettingsFile = "ServerSettings.json";
        private const string ConfigurationsFile = "Configurations.json";
        private const string MagHubClientSettingsFile = "MagHubClientSettings.json";

        /// <summary>The configurations a new settings folder starts with; the first is the default.</summary>
        public static ServerConfiguration[] DefaultConfigurations()
        {
            return new[]
            {
                new ServerConfiguration { ID = "default", Name = "Default", Engine = new EngineSettings { ConfigurationID = "default" } },
                new ServerConfiguration { ID = "final-hop", Name = "Final hop only", Engine = new EngineSettings { ConfigurationID = "final-hop", FinalHopOnly = true } }
            };
        }

        private readonly object sync = new object();
        private ServerSettings serverSettings;
        private List<ServerConfiguration> configurations;
        private Seldevel.Controller.MagHubClientSettings magHubClientSettings;

        public SettingStorage(string folder = null)
        {
            Folder = folder ?? DefaultFolder();
            Directory.CreateDirectory(Folder);
        }

        public string Folder { get; }

        public static string DefaultFolder()
        {
            var configured = Environment.GetEnvironmentVariable(SettingsFolderVariable);
            if (!string.IsNullOrEmpty(configured))
                return configured;
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Seldevel");
        }

        public ServerSettings GetServerSettings()
        {
            lock (sync)
                return serverSettings ?? (serverSettings = Load<ServerSettings>(ServerSettingsFile) ?? new ServerSettings());
        }

        public void SaveServerSettings(ServerSettings settings)
        {
            lock (sync)
            {
                serverSettings = settings;
                Save(ServerSettingsFile, settings);
            }
        }

        /// <summary>Keeps the Sentinel config link; the Sentinel client takes it on its next connection.</summary>
        public Task UseMagHubConfigUrlAsync(string configUrl)
        {
            var settings = GetServerSettings();
            settings.CloudServerSettings.SentinelConfigUrl = configUrl;
            SaveServerSettings(settings);
            return Task.CompletedTask;
        }

        /// <summary>A cloud link switch; off until it is set.</summary>
        public bool GetSettingBool(MagneticsSettingsKey key) => GetServerSettings().CloudSwitches.TryGetValue(key, out var on) && on;

        public bool ExceptionLoggingEnabled => GetServerSettings().ExceptionLoggingEnabled;

        /// <summary>The program's folders: captured data in the settings folder's Captures folder.</summary>
        public PathsSettings GetPathsSettings() => new PathsSettings { CapturedDataPath = Path.Combine(Folder, "Captures") };

        public IBaseConfiguration[] GetServerConfigurations()
        {
            lock (sync)
                return Configurations().Cast<IBaseConfiguration>().ToArray();
        }

        /// <summary>The configuration with this ID; an empty or unknown ID gives the default one.</summary>
        public ServerConfiguration GetServerConfiguration(string id)
        {
            lock (sync)
            {
                var all = Configurations();
                return all.FirstOrDefault(c => c.ID == id)
                    ?? all.FirstOrDefault(c => c.ID == GetServerSettings().DefaultConfigurationID)
                    ?? all[0];
            }
        }

        public void SaveServerConfiguration(ServerConfiguration configuration)
        {
            lock (sync)
            {
                var all = Configurations();
                all.RemoveAll(c => c.ID == configuration.ID);
                all.Add(configuration);
                Save(ConfigurationsFile, all);
            }
        }

        /// <summary>The cloud link's settings: one object, which callers lock while they change it.</summary>
        public Seldevel.Controller.MagHubClientSettings GetMagHubClientSettings()
        {
            lock (sync)
                return magHubClientSettings ?? (magHubClientSettings = Load<Seldevel.Controller.MagHubClientSettings>(MagHubClientSettingsFile) ?? new Seldevel.Controller.MagHubClientSettings());
        }

        public void SaveMagHubClientSettings(Seldevel.Controller.MagHubClientSettings settings)
        {
            lock (sync)
            {
                magHubClientSettings = settings;
                Save(MagHubClientSettingsFile, settings);
            }
        }

        /// <summary>Forgets the cloud link: its client settings and the Sentinel config link.</summary>
        public void ClearMaghubClientSettings()
        {
            lock (sync)
            {
                var cloud = GetServerSettings().CloudServerSettings;
                cloud.IsSentinelClient = false;
                cloud.SentinelConfigUrl = null;
                SaveServerSettings(GetServerSettings());
                magHubClientSettings = null;
                File.Delete(Path.Combine(Folder, MagHubClientSettingsFile));
            }
        }

        /// <summary>Forgets what was read, so the files are read again.</summary>
        public void Reload()
        {
            lock (sync)
            {
                serverSettings = null;
                configurations = null;
                magHubClientSettings = null;
            }
        }

        private List<ServerConfiguration> Configurations()
        {
            if (configurations == null)
            {
                configurations = Load<List<ServerConfiguration>>(ConfigurationsFile);
                if (configurations == null || configurations.Count == 0)
                    configurations = DefaultConfigurations().ToList();
            }
            return configurations;
        }

        private T Load<T>(string file) where T : class
        {
            var path = Path.Combine(Folder, file);
            return File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path)) : null;
        }

        private void Save(string file, object value)
        {
            File.WriteAllText(Path.Combine(Folder, file), JsonConvert.SerializeObject(value, Formatting.Indented));
        }
    }
}
