namespace TraceTargets
{
    /// <summary>A web statistics ID: "collector" or "collector/host".</summary>
    public class WebStatId
    {
        private readonly string collectorId;
        private readonly int? hostId;

        private WebStatId(string collectorId, int? hostId)
        {
            this.collectorId = collectorId;
            this.hostId = hostId;
        }

        public static WebStatId Parse(string id)
        {
            var parts = id.Split('/');
            return new WebStatId(parts[0], parts.Length > 1 && int.TryParse(parts[1], out var host) ? host : (int?)null);
        }

        /// <summary>The collector ID.</summary>
        public string GetCollectorId() => collectorId;

        /// <summary>The host ID, when the ID names one.</summary>
        public int? GetHostId() => hostId;
    }
}
