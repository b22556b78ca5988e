namespace Seldevel.Utils
{
    /// <summary>The cloud link's texts, from the engine's hidden table.</summary>
    public class LangText
    {
        public static LangText Current { get; } = new LangText();

        public string MagHubServiceHandleMaghubSentinelMessageCouldNotParseServerUrl() => HubSettings.HubConstants.CouldNotParseServerUrl();
        public string MagHubServiceHandleMaghubSentinelMessageIsNotTheCorrectProtocol() => HubSettings.HubConstants.IsNotTheCorrectProtocol();
        public string MagHubServiceHandleMaghubSentinelMessageSwitchingUrlNow() => HubSettings.HubConstants.SwitchingUrlNow();
        public string MagHubServiceHandleCreateSessionMessageAsyncMessage() => HubSettings.HubConstants.CreateSessionMessage();
        public string MagHubServiceHandleCreateSessionMessageAsyncCouldNotBeResolved() => HubSettings.HubConstants.CouldNotBeResolved();
    }

    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this System.Collections.Generic.IEnumerable<T> items, System.Action<T> action)
        {
            foreach (var item in items)
                action(item);
        }
    }
}
