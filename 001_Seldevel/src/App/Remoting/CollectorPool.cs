using Seldevel.Settings;

namespace App.Remoting
{
    /// <summary>The configurations the server's collectors share, read from the settings.</summary>
    public class CollectorPool
    {
        private readonly SettingStorage settings;

        public CollectorPool(SettingStorage settings)
        {
            this.settings = settings;
        }

        /// <summary>Drops the configurations read so far; the next use reads them again.</summary>
        public void Clear() => settings.Reload();
    }
}
