using System;
using System.Collections.Generic;
using Seldevel.Licensing;
using Seldevel.Settings;

namespace Desktop
{
    /// <summary>The program's edition, as its licence decides: free mode until a licence is activated.</summary>
    public class Edition
    {
        private readonly ILicenseService licenseService;

        public Edition(ILicenseService licenseService)
        {
            this.licenseService = licenseService;
        }

        public ILicense GetLicense() => licenseService.GetCurrent();

        public bool IsFreeMode() => GetLicense().IsFreeMode();

        public bool IsProMode() => GetLicense().EffectiveMode == LicenseStatusMode.Professional;

        /// <summary>Every edition traces; free mode limits which hosts and files.</summary>
        public bool CanStartTrace() => true;
    }

    public class EditionProvider
    {
        private readonly Edition edition;

        public EditionProvider(Edition edition)
        {
            this.edition = edition;
        }

        public Edition GetCurrent() => edition;
    }

    /// <summary>What the free mode holds back.</summary>
    public static class FeatureGate
    {
        public static bool IsRestricted(ILicense license) => license.IsFreeMode();
    }

    public static class FreeModeInfo
    {
        /// <summary>The licence mode a free-mode load is made under.</summary>
        public static string J() => LicenseStatusMode.Free.ToString();
    }

    /// <summary>The program's own settings for new trace windows.</summary>
    public class ClientSettings
    {
        public ClientSettings(SettingStorage storage)
        {
            DefaultTraceInterval = storage.GetServerConfiguration(null).Engine.TraceInterval;
        }

        public TimeSpan DefaultTraceInterval { get; set; }
    }

    /// <summary>A server configuration as a window shows it, with its display settings.</summary>
    public class ClientConfiguration
    {
        public ClientConfiguration(IBaseConfiguration configuration, DisplaySettings displaySettings)
        {
            ID = configuration.ID;
            Name = configuration.Name;
            DisplaySettings = displaySettings;
        }

        public string ID { get; }
        public string Name { get; }
        public DisplaySettings DisplaySettings { get; }
        public bool IncludeSettingsNameInTargetDesc { get; set; }
    }

    /// <summary>The configurations windows use: the server's, each with its own display settings.</summary>
    public class ConfigurationStore
    {
        private readonly SettingStorage storage;
        private readonly Dictionary<string, DisplaySettings> displaySettings = new Dictionary<string, DisplaySettings>();

        public ConfigurationStore(SettingStorage storage)
        {
            this.storage = storage;
        }

        /// <summary>Null for an ID the server has no configuration for.</summary>
        public ClientConfiguration GetClientConfiguration(string id)
        {
            IBaseConfiguration configuration = Array.Find(storage.GetServerConfigurations(), c => c.ID == id);
            if (configuration == null)
                return null;
            lock (displaySettings)
            {
                if (!displaySettings.TryGetValue(id, out DisplaySettings settings))
                    displaySettings[id] = settings = DisplaySettings.GetDefaults();
                return new ClientConfiguration(configuration, settings);
            }
        }
    }
}
