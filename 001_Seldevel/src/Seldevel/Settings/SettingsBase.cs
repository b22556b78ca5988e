using Newtonsoft.Json;

namespace Seldevel.Settings
{
    public static class SettingsBase
    {
        /// <summary>Fills the settings object from its JSON; members the text lacks keep their values.</summary>
        public static void DeserializeInto(string json, object settings) => JsonConvert.PopulateObject(json, settings);
    }
}
