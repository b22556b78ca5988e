namespace D
{
    /// <summary>A web statistics ID: "collector" or "collector/host".</summary>
    public class Dg
    {
        private readonly string collectorId;
        private readonly int? hostId;

        private Dg(string collectorId, int? hostId)
        {
            this.collectorId = collectorId;
            this.hostId = hostId;
        }

        public static Dg A(string id)
        {
            var parts = id.Split('/');
            return new Dg(parts[0], parts.Length > 1 && int.TryParse(parts[1], out var host) ? host : (int?)null);
        }

        /// <summary>The collector ID.</summary>
        public string A() => collectorId;

        /// <summary>The host ID, when the ID names one.</summary>
        public int? a() => hostId;
    }
}
