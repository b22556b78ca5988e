using LocalizationResources;

namespace Charts
{
    /// <summary>The texts of the Cloud Connect configuration prompts.</summary>
    public static class ConfigConstants
    {
        public static class Prompts
        {
            /// <summary>Shown when a prompt is given no message of its own.</summary>
            public static string ConfigInUseMessage => Strings.CloudConnectConfigInUseMessage;

            /// <summary>Asks before an existing configuration is replaced by a new link.</summary>
            public static string ReplaceConfigMessage => Strings.CloudConnectReplaceConfigMessage;
        }
    }
}
